/*
 * Exercises the shared model helpers. These are the INI-backed settings of GlobalManager and
 * ConfigManager, CreatorCom's creation of classes by name, pinyin initials, and the event
 * aggregator, including delivery through a captured synchronization context. The last is NPOI
 * export of attributed rows to an .xls sheet. The settings test writes to the shared settings
 * files, so it puts back what it changed in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ValroRio.Event;
using Xunit;

namespace BELLETO.Tests
{
    public class ModelCommonTests
    {
        [Fact]
        public void ASettingSetThroughGlobalManagerIsInTheFileAtOnceAndAMissingKeyYieldsItsDefault()
        {
            // The settings shipped beside the program are read.
            Assert.True(GlobalManager.IsCustVideoPlayCount);
            // DefaultM maps the configured PVGType followed by "AssemblyName" to an assembly name.
            Assert.Equal(4, GlobalManager.CustVideoPlayCount);
            Assert.Equal("BELLETO.Model.PVGSDK", GlobalManager.DefaultM[GlobalManager.ConfigM["PVGType"] + "AssemblyName"]);

            // Saved so that the shared ParamData.ini gets this value back however the test ends.
            string port = GlobalManager.ParamM["LocalPort"];
            try
            {
                // The indexer that takes a default can also be assigned, and the new value is read
                // back from the file below.
                GlobalManager.ParamM["LocalPort", "11119"] = "11120";
                GlobalManager.ConfigM["DefaultLogCount"] = "300";
                // New ConfigManagers read the files from disk, so these asserts show that the
                // writes above reached the files at once.
                var param = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "ConfigSave\\ParamData.ini");
                var config = new ConfigManager(AppDomain.CurrentDomain.BaseDirectory + "Configure\\ConfigData.ini");
                Assert.Equal("11120", param["LocalPort"]);
                Assert.Equal("300", config["DefaultLogCount", "200"]);
                Assert.Equal("True", config["IsTestAccess"]);
                // A missing key gives the default it was asked with, or null when no default is
                // given.
                Assert.Equal("20", param["NoSuchKey", "20"]);
                Assert.Null(param["NoSuchKey"]);
            }
            finally
            {
                GlobalManager.ParamM["LocalPort"] = port;
                GlobalManager.ConfigM["DefaultLogCount"] = "200";
            }

            // The path is in a directory that doesn't exist yet. A read gives the default, and a
            // value containing "=" comes back whole after it is set.
            var fresh = new ConfigManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "New.ini"));
            Assert.Equal("x", fresh["Key", "x"]);
            fresh["Key"] = "a=b";
            Assert.Equal("a=b", fresh["Key"]);
        }

        [Fact]
        public void TheSDKClassesAreCreatedByNameFromTheAssembliesTheSettingsMap()
        {
            string mdType = GlobalManager.ConfigM["MDType"];
            // CreateObjectByParam builds the named class from the given assembly and passes it the
            // remaining arguments: here an address and port, plus two more strings for the MDNew
            // assembly.
            var decoder = (MIMultiDecoder)CreatorCom.CreateObjectByParam(GlobalManager.DefaultM[mdType + "AssemblyName"], "MMultiDecoder", "127.0.0.1", 30001);
            Assert.Equal(mdType, decoder.MultiDecoderType);
            var welsanix = (MIMultiDecoder)CreatorCom.CreateObjectByParam(GlobalManager.DefaultM["MDNewAssemblyName"], "MMultiDecoder", "127.0.0.1", 8081, "admin", "admin");
            Assert.Equal("MDNew", welsanix.MultiDecoderType);

            Assert.IsType<MEAPTZPreset>(CreatorCom.CreateObject("BELLETO.Model.Data", "MEAPTZPreset"));
            // An unknown class name gives null.
            Assert.Null(CreatorCom.CreateObject("BELLETO.Model.Data", "NoSuchAction"));
        }

        [Fact]
        public void ADeviceNameGetsThePinyinInitialsOfItsChineseCharactersAndKeepsTheRest()
        {
            string quanPin, firstPin;
            // firstPin holds the upper-cased initial of each Chinese character and keeps the other
            // characters: "中国门A1" gives "ZGMA1".
            PinYinCom.GetPinYin("中国门A1", out quanPin, out firstPin);

            Assert.Equal("ZGMA1", firstPin);
            PinYinCom.GetPinYin("中国门A1", out quanPin, out firstPin);
            Assert.Equal("ZGMA1", firstPin);
            PinYinCom.GetPinYin("门b2", out quanPin, out firstPin);   // a lower-case letter, on the first call too
            Assert.Equal("MB2", firstPin);
        }

        /// <summary>
        /// An empty subclass that gives the aggregator a distinct event type to hand out through
        /// GetEvent.
        /// </summary>
        public class TextEvent : CompositePresentationEvent<string> { }

        [Fact]
        public void APublishedEventReachesItsSubscribersUntilTheyUnsubscribe()
        {
            IEventAggregator aggregator = new EventAggregator();
            var received = new List<string>();
            Action<string> subscriber = received.Add;

            // Contains and Unsubscribe, called through later GetEvent calls, see this
            // subscription, so each call returns the same event.
            aggregator.GetEvent<TextEvent>().Subscribe(subscriber);
            Assert.True(aggregator.GetEvent<TextEvent>().Contains(subscriber));
            aggregator.GetEvent<TextEvent>().Publish("one");
            aggregator.GetEvent<TextEvent>().Unsubscribe(subscriber);
            aggregator.GetEvent<TextEvent>().Publish("two");

            Assert.Equal(new[] { "one" }, received);
            Assert.False(aggregator.GetEvent<TextEvent>().Contains(subscriber));
        }

        /// <summary>
        /// Queues posted callbacks instead of running them, so the test decides when UI-thread
        /// delivery happens.
        /// </summary>
        private class QueueContext : SynchronizationContext
        {
            public readonly List<SendOrPostCallback> Posted = new List<SendOrPostCallback>();
            public override void Post(SendOrPostCallback d, object state) { Posted.Add(_ => d(state)); }
        }

        [Fact]
        public void AUIThreadSubscriberIsCalledThroughTheContextItSubscribedOn()
        {
            var textEvent = new TextEvent();
            var context = new QueueContext();
            string received = null;
            var old = SynchronizationContext.Current;
            // A UIThread subscription takes the SynchronizationContext that is current when it is
            // made; the previous context is put back straight after.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                textEvent.Subscribe(s => received = s, ThreadOption.UIThread);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }

            // The event is published from another thread, so the subscriber must not run there but
            // be posted to the captured context.
            var publisher = new Thread(() => textEvent.Publish("alarm"));
            publisher.Start();
            publisher.Join();

            Assert.Null(received);
            Assert.Single(context.Posted);
            context.Posted[0](null);
            Assert.Equal("alarm", received);
        }

        /// <summary>
        /// Columns are placed by Index and not by property order: No at 0, Message at 1, Time at 2.
        /// NotExported has no column attribute and is not written.
        /// </summary>
        [ExcelSheet("Logs")]
        public class LogRow
        {
            [ExcelColumn(CellType.String, ColumnName = "Time", Index = 2)]
            public string Time { get; set; }
            [ExcelColumn(CellType.String, ColumnName = "Message", Index = 1)]
            public string Message { get; set; }
            [ExcelColumn(CellType.Numeric, ColumnName = "No", Index = 0)]
            public int No { get; set; }
            public string NotExported { get; set; }
        }

        [Fact]
        public void ExcelExportWritesTheMarkedColumnsInTheirOrderUnderTheSheetName()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            // Fills the path with a megabyte of zeros first; the last assert checks that the
            // export leaves no old bytes behind.
            File.WriteAllBytes(file, new byte[1 << 20]);   // an older, longer export at that path
            NPOICom.ExportDataToExcelFile(file, new List<LogRow>
            {
                new LogRow { No = 1, Time = "10:00", Message = "alarm in", NotExported = "x" },
                new LogRow { No = 2, Time = "10:05", Message = null }
            });

            using (var stream = File.OpenRead(file))
            {
                var sheet = new HSSFWorkbook(stream).GetSheet("Logs");
                Assert.Equal(new[] { "No", "Message", "Time" }, new[] { 0, 1, 2 }.Select(i => sheet.GetRow(0).GetCell(i).StringCellValue));
                Assert.Equal(3, sheet.GetRow(0).LastCellNum);
                Assert.Equal("1", sheet.GetRow(1).GetCell(0).ToString());
                Assert.Equal("alarm in", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("10:05", sheet.GetRow(2).GetCell(2).StringCellValue);
                Assert.Equal("", sheet.GetRow(2).GetCell(1).ToString());
                // LastRowNum is zero-based: the header plus two rows gives 2.
                Assert.Equal(2, sheet.LastRowNum);
            }
            Assert.True(new FileInfo(file).Length < 1 << 20, "the older file's bytes are left behind");
        }
    }
}
