/*
 * Checks the XML log writer. Each AddLog adds a Log element under LogRoot: the log type and level
 * become its Type and Level attributes as enum names, and the message becomes its text. A log file
 * that can't be parsed is kept aside, and a new one is started at the same path.
 */
using System;
using System.IO;
using System.Xml;
using ValroRio.Log;
using Xunit;

namespace BELLETO.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogManagerWritesTypeLevelAndMessageToXml()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var manager = new LogManager(file);
            manager.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "check update");
            manager.AddLog(LogTypes.Operate, LogLevels.Fatal, DateTime.Now, "crash");

            var doc = new XmlDocument();
            doc.Load(file);
            var logs = doc.SelectNodes("/LogRoot/Log");
            // Two AddLog calls on one manager give two Log elements in call order, so index 0 is
            // the Trace/Info entry.
            Assert.Equal(2, logs.Count);
            Assert.Equal("Trace", logs[0].Attributes["Type"].Value);
            Assert.Equal("Info", logs[0].Attributes["Level"].Value);
            Assert.Equal("check update", logs[0].InnerText);
            Assert.Equal("Fatal", logs[1].Attributes["Level"].Value);
        }

        [Fact]
        public void AnUnreadableLogFileIsSetAsideAndANewOneStarted()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var file = Path.Combine(dir, "ExceptionLog.xml");
            File.WriteAllText(file, "not xml");
            new LogManager(file).AddLog(LogTypes.System, LogLevels.Error, DateTime.Now, "after");

            // Two files: the set-aside unreadable one and the new log.
            Assert.Equal(2, Directory.GetFiles(dir).Length);
            var doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("after", doc.SelectSingleNode("/LogRoot/Log").InnerText);
        }
    }
}
