/*
 * Tests of the record API: each test logs in with the platform's tree, takes the entity
 * "av/gate/1", and queries, plays, downloads or pages logs through objects made by name from
 * Platform.Assembly. Login sets the inherited _server, and files go to the inherited _dir. Span
 * builds the record info every playback and download takes. WaitLong stretches Hosts.WaitFor for
 * the slower end of a download or playback.
 */
using System;
using System.IO;
using System.Threading;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    // Record query, playback control, download and its cancel, local records and server log paging:
    // the 013 view models that join them don't load under Mono, so these run from the 011 calls those
    // view models make, with the values they pass, against the platform stand-in and its recordings.
    public class RecordTests : PlatformSession
    {
        public RecordTests() : base("record") { }

        /// <summary>
        /// Each call makes a new video window, so every playback in a test gets its own; the cast
        /// throws InvalidCastException if the created object is not an MIVideoWin.
        /// </summary>
        private static MIVideoWin VideoWin() => (MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin");

        /// <summary>
        /// Play and date bounds are set equal. The level picks where the span is played from: the
        /// first test shows a front-device span opened at level 0 gives null.
        /// </summary>
        private static MManageServerRecordInfo Span(int level, DateTime begin, DateTime end) => new MManageServerRecordInfo
        {
            RelationEncoder = Platform.Entity("av/gate/1"), LevelID = level,
            BeginPlayTime = begin, EndPlayTime = end, BeginDateTime = begin, EndDateTime = end
        };

        [Fact]
        public void AQueryAtTheShippedLevelsFindsThePlatformsRecordingsAndTheFrontDevicesApart()
        {
            _server = Platform.LoginWithTree();
            var records = Platform.Entity("av/gate/1").ServerRecordA;
            // As ServerRecordOperator.QueryRecordThread reads the levels (GlobalVMData) and walks a front
            // device's from level 1.
            var query = new MQueryServerRecordInfo
            {
                LevelID = short.Parse(GlobalManager.ConfigM["ServerDeviceLevel", ""]),
                BeginDateTime = new DateTime(2026, 12, 1), EndDateTime = new DateTime(2026, 12, 2)
            };
            // The configured server and front levels must differ, or the two queries below would
            // not look apart; short.Parse throws if either setting is empty or not a number.
            Assert.NotEqual(query.LevelID, short.Parse(GlobalManager.ConfigM["FrontDeviceLevel", ""]));

            Assert.True(records.QueryServerRecord(query));
            Assert.Equal(2, records.ServerRocordList.Count);
            // The same query is reused at level 1, and afterwards the list holds only the front
            // device's one recording, not the two found before.
            query.LevelID = 1;
            Assert.True(records.QueryServerRecord(query));
            var front = Assert.Single(records.ServerRocordList);
            Assert.Equal(new DateTime(2026, 12, 1, 11, 0, 0), front.BeginDateTime);
            Assert.Equal(1, front.LevelID);

            var playback = VideoWin().OpenServerRecord(Span(front.LevelID, front.BeginDateTime, front.EndDateTime));
            Assert.NotNull(playback);
            Assert.True(playback.StopPlay());
            // Level 0 with the front recording's own times gives no playback.
            Assert.Null(VideoWin().OpenServerRecord(Span(0, front.BeginDateTime, front.EndDateTime)));
        }

        /// <summary>The time line's seek (PlayTime), reverse (PlayBackwardCmd) and step (PlayFrameCmd).</summary>
        [Fact]
        public void APlaybackSeeksPastItsFirstMinutesPlaysBackwardsFromThereAndSteps()
        {
            _server = Platform.LoginWithTree();
            var playback = VideoWin().OpenServerRecord(Span(0, new DateTime(2026, 12, 1, 8, 0, 0), new DateTime(2026, 12, 1, 9, 0, 0)));
            var time = playback.TimePlayCtrl;
            var seekTo = new DateTime(2026, 12, 1, 8, 30, 0);

            // Setting CurrentPlayTime seeks. Waiting for the time to pass 08:30 and then finding
            // it within a minute of it shows play went on from the seek point, not from 08:00.
            time.CurrentPlayTime = seekTo;
            Assert.True(Hosts.WaitFor(() => time.CurrentPlayTime > seekTo));
            Assert.InRange(time.CurrentPlayTime, seekTo, seekTo.AddMinutes(1));

            // Both reverse flags are set before PlayBackward, which then reports speed -1.0.
            time.IsReverse = true;
            time.ReversePlayMode = true;
            Assert.True(time.PlayBackward());
            Assert.Equal(-1.0, time.PlaySpeed);
            var reversedAt = time.CurrentPlayTime;
            // The time must drop more than two seconds below where reverse began, so it is running
            // backwards, not just paused.
            Assert.True(Hosts.WaitFor(() => time.CurrentPlayTime < reversedAt.AddSeconds(-2)));
            Assert.True(time.PlayFrame());
            Assert.True(playback.StopPlay());
        }

        /// <summary>A playback run to its end stops at once; its time line goes back to the start later.</summary>
        [Fact]
        public void APlaybackRunToItsEndStopsAtOnceAndItsTimeLineThenEnds()
        {
            _server = Platform.LoginWithTree();
            // A five-second span (08:59:55 to 09:00:00) reaches its end quickly.
            var span = Span(0, new DateTime(2026, 12, 1, 8, 59, 55), new DateTime(2026, 12, 1, 9, 0, 0));
            var playback = VideoWin().OpenServerRecord(span);
            var time = playback.TimePlayCtrl;
            Assert.True(Hosts.WaitFor(() => time.CurrentPlayTime == span.EndPlayTime));
            // This lets the playback sit at its end before it is stopped.
            Thread.Sleep(500);

            var watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(playback.StopPlay());
            // Stopping at the end must return within three seconds.
            Assert.InRange(watch.Elapsed, TimeSpan.Zero, TimeSpan.FromSeconds(3));
            // IsEnd can come later than the stop, so this uses the longer wait.
            Assert.True(WaitLong(() => time.IsEnd));
        }

        [Fact]
        public void ADownloadedSpanReadsBackAsTheTimeRecordedAndPlaysBackOnIt()
        {
            _server = Platform.LoginWithTree();
            var span = Span(0, new DateTime(2026, 12, 1, 8, 50, 0), new DateTime(2026, 12, 1, 9, 0, 0));
            string file = Path.Combine(_dir, "span.mbf");

            var download = Platform.Entity("av/gate/1").ServerRecordA.DownloadRecord(span, file);
            Assert.True(WaitLong(() => download.IsEnd));
            // A download is stopped even after it has ended.
            Assert.True(download.StopRecord());

            // As LocalRecord reads a file of the local records.
            var record = new MRecord { FileUrl = file, LevelID = -1, BeginDateTime = span.BeginPlayTime };
            Assert.True(((MILocalRecordControl)CreatorCom.CreateObject(Platform.Assembly, "MLocalRecordControl")).GetSetRecordInfo(record));
            // Ten minutes were downloaded (08:50:00 to 09:00:00, 600 s), and the file reads back
            // as one second short: 599 s.
            Assert.Equal(TimeSpan.FromMinutes(10) - TimeSpan.FromSeconds(1), record.EndDateTime - record.BeginDateTime);

            var playback = VideoWin().OpenLocalRecord(record);
            // Once the player has had a slice (a snapshot needs one), it plays on the file's time.
            Assert.True(Hosts.WaitFor(() => playback.Capture(Path.Combine(_dir, "span.bmp"))));
            // The play time lies inside the file's own span, not at some other base.
            Assert.InRange(playback.TimePlayCtrl.CurrentPlayTime, record.BeginDateTime, record.EndDateTime);
            Assert.True(playback.StopPlay());
        }

        /// <summary>A download split into files of at most MaxFileSize MB (IsMultipleDownload) stays in one file below that size.</summary>
        [Fact]
        public void AFrontDevicesDownloadSplitAt2048MBStaysInOneFile()
        {
            _server = Platform.LoginWithTree();
            // The two settings are kept so the finally block can restore them for the other tests.
            string[] settings = { GlobalManager.ParamM["IsMultipleDownload"], GlobalManager.ParamM["MaxFileSize"] };
            GlobalManager.ParamM["IsMultipleDownload"] = "True";
            GlobalManager.ParamM["MaxFileSize"] = "2048";
            try
            {
                var front = new DateTime(2026, 12, 1, 11, 0, 0);
                // One minute at the front level is far below 2048 MB, so splitting must leave only
                // this file in _dir.
                var download = Platform.Entity("av/gate/1").ServerRecordA.DownloadRecord(Span(1, front, front.AddMinutes(1)), Path.Combine(_dir, "front(0).mbf"));
                Assert.True(WaitLong(() => download.IsEnd));
                Assert.True(download.StopRecord());
                Assert.Single(Directory.GetFiles(_dir));
            }
            finally
            {
                GlobalManager.ParamM["IsMultipleDownload"] = settings[0];
                GlobalManager.ParamM["MaxFileSize"] = settings[1];
            }
        }

        /// <summary>DownloadControl's cancel suspends the download where it is.</summary>
        [Fact]
        public void ACancelledDownloadStopsWritingBeforeItsEnd()
        {
            _server = Platform.LoginWithTree();
            string file = Path.Combine(_dir, "cancelled.mbf");
            var download = Platform.Entity("av/gate/1").ServerRecordA.DownloadRecord(Span(0, new DateTime(2026, 12, 1, 8, 0, 0), new DateTime(2026, 12, 1, 9, 0, 0)), file);
            // The wait lasts until more than 25,600 bytes (50 × 512) are written, so the download
            // is caught partway.
            Assert.True(Hosts.WaitFor(() => new FileInfo(file).Length > 50 * 512));

            Assert.True(download.SuspendDownload());
            // The length read right after suspending must stay the same 200 ms later, showing
            // writing has stopped.
            long length = new FileInfo(file).Length;
            Thread.Sleep(200);
            Assert.Equal(length, new FileInfo(file).Length);
            Assert.False(download.IsEnd);
            // Its result is not checked here; it only closes the download.
            download.StopRecord();
        }

        /// <summary>As ServerLogOperator asks for a user's logs of a type, a page (50 rows) at a time.</summary>
        [Fact]
        public void AServerLogQueryByUserAndTypeGivesThatUsersLogsOfTheTypePageByPage()
        {
            _server = Platform.LoginWithTree();
            var logs = GlobalSDKData.ServerLogA;
            // A user name made from six hex digits of a new GUID keeps logs from earlier runs out
            // of the counts.
            string user = "pager" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Seventy rows: i 0–59 are type 701, i 60–69 are type 315.
            for (int i = 0; i < 70; i++)
            {
                var written = new MAInsertServerOperatorLogInfo { type = i < 60 ? 701 : 315, time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), server = "127.0.0.1", userName = user, opt1 = "av/gate/1", clientType = "5", client = "127.0.0.1" };
                Assert.True(logs.AddServerLog(ServerLogType.Operator, SerializeCom.JsonSerialize(written, typeof(MAInsertServerOperatorLogInfo))));
            }
            var query = new MQueryServerOperatorLogInfo
            {
                userName = user, types = "701", count = 50,
                beginTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"), endTime = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss")
            };

            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out bool isEnd));
            Assert.Equal(50, logs.OperatorLogList.Count);
            Assert.All(logs.OperatorLogList, l => Assert.Equal(user, l.UserName));
            // Fifty of the sixty 701 rows come back, so more remain.
            Assert.False(isEnd);
            // The next page starts at 50 and returns the last 10, with isEnd set.
            query.startPos = logs.OperatorLogList.Count;
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out isEnd));
            Assert.Equal(10, logs.OperatorLogList.Count);
            Assert.True(isEnd);

            query.types = "315";
            query.startPos = 0;
            // Only the ten 315 rows match.
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out isEnd));
            Assert.Equal(10, logs.OperatorLogList.Count);
            // The view's client IP: logs written from another client are not that user's from this one.
            query.client = "127.0.0.2";
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out isEnd));
            Assert.Empty(logs.OperatorLogList);
            query.client = null;
            // Querying "admin" for type 315 in this two-minute window finds none of the rows
            // written here.
            query.userName = "admin";
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out isEnd));
            Assert.Empty(logs.OperatorLogList);
        }

        /// <summary>
        /// Calls Hosts.WaitFor up to four times while the condition is false, then returns one last
        /// check of it.
        /// </summary>
        private static bool WaitLong(Func<bool> condition)
        {
            for (int i = 0; i < 4 && !condition(); i++)
                Hosts.WaitFor(condition);
            return condition();
        }
    }
}
