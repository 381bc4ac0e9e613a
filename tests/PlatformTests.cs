/*
 * Each test drives the platform through the SDK objects that CreatorCom makes by name and that a
 * login sets in GlobalSDKData. Most tests start with Platform.LoginWithTree and keep the session
 * in _server, so PlatformSession.Dispose logs out when the test ends and deletes the test's
 * temporary folder. The platform library's test hooks, NP_STANDIN_LastPtz and
 * NP_STANDIN_RaiseEvent, show what reached a camera and push events in. The server-side state that
 * one test writes (favourites, logs, frame tags, recordings) is read back in a later login or
 * query to check that it was kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.PVGSDK;
using Xunit;

namespace BELLETO.Tests
{
    // 011 against the video platform's stand-in (stubs/PVGSDK): the jobs of the device tree, live video,
    // PTZ, recordings and user data, through the SDK classes the client creates by name.
    public class PlatformTests : PlatformSession
    {
        /// <summary>
        /// The folder name gives every test its own _dir under the temporary folder, which Dispose
        /// deletes.
        /// </summary>
        public PlatformTests() : base("platform") { }

        [Fact]
        public void ALoginWithTheRightPasswordGetsASessionAndLogsOut_AWrongOneIsRefused()
        {
            // A wrong password and an unknown user both make Login return null, before any SDK
            // object is made.
            Assert.Null(Platform.Login("admin", "wrong"));
            Assert.Null(Platform.Login("nobody", "admin123"));

            var server = Platform.Login("admin", "admin123");
            Assert.NotNull(server);
            Assert.True(server.IsConnected);
            // The handle string joins the login's address, port and user name with underscores.
            Assert.Equal("127.0.0.1_9000_admin", server.HandleString);
            Assert.NotNull(GlobalSDKData.EntityA);
            Assert.True(server.ServerLogout());
            // A second logout of the same session returns false. The session is not kept in
            // _server, so Dispose doesn't try a third.
            Assert.False(server.ServerLogout());
        }

        [Fact]
        public void TheDeviceTreeHoldsThePlatformsCamerasUnderTheirGroupsWithTheirStatus()
        {
            // Kept in _server so the session is logged out even when an assert below fails.
            _server = Platform.LoginWithTree();
            var root = GlobalSDKData.EntityA.RootEntity;
            var server = Assert.Single(root.ChildEntitys);
            Assert.Equal("Stand-in platform", server.Name);

            var gate = Platform.Entity("av/gate/1");
            var yard = Platform.Entity("av/gate/2");
            Assert.Equal("Gate camera", gate.Name);
            Assert.Equal("gate", gate.ParentEntity.Name);
            Assert.True(gate.IsPTZ);
            Assert.False(yard.IsPTZ);
            // IsOnLine is read only after GetSetState has fetched each camera's status; the
            // PTZ-capable camera is online and the other is not.
            gate.GetSetState();
            yard.GetSetState();
            Assert.True(gate.IsOnLine);
            Assert.False(yard.IsOnLine);
            // An object path the tree doesn't hold gives null rather than throwing.
            Assert.Null(Platform.Entity("av/gate/9"));
        }

        [Fact]
        public void ALiveStreamOpensIntoAVideoWindowIsSnappedAndCloses()
        {
            _server = Platform.LoginWithTree();
            var win = (MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin");

            var video = win.OpenEncoder(Platform.Entity("av/gate/1"));
            Assert.NotNull(video);
            // The snapshot is taken only once the stream reports data, and the test fails if it
            // never does.
            Assert.True(Hosts.WaitFor(() => video.StreamInfoCtrl.StreamValue > 0));
            string snapshot = Path.Combine(_dir, "gate.bmp");
            Assert.True(video.Capture(snapshot));
            Assert.True(new FileInfo(snapshot).Length > 0);
            Assert.True(video.StopPlay());
        }

        [Fact]
        public void PTZDirectionsAndPresetsReachTheCameraAndACameraWithoutPTZRefusesThem()
        {
            _server = Platform.LoginWithTree();
            var ptz = Platform.Entity("av/gate/1").EncoderCtrl.PTZCtrl;

            // Starting a direction sends its command with the control's PTZSpeed as parameter;
            // stopping sends the same command code with 0.
            Assert.True(ptz.PTZAdjustSet(PTZControlTypes.PAN_LEFT, true));
            Assert.Equal(4, LastPtz("av/gate/1").Item1);
            Assert.Equal(ptz.PTZSpeed, LastPtz("av/gate/1").Item2);
            Assert.True(ptz.PTZAdjustSet(PTZControlTypes.PAN_LEFT, false));
            Assert.Equal(Tuple.Create(4, 0), LastPtz("av/gate/1"));

            // Set and goto presets use different command codes, each with the preset index as
            // parameter.
            Assert.True(ptz.PTZPresetSet(PTZPresetTypes.SET_PRESET, 3));
            Assert.Equal(Tuple.Create(14, 3), LastPtz("av/gate/1"));
            Assert.True(ptz.PTZPresetSet(PTZPresetTypes.GOTO_PRESET, 3));
            Assert.Equal(Tuple.Create(13, 3), LastPtz("av/gate/1"));

            // The camera whose IsPTZ is false refuses the command and returns false.
            Assert.False(Platform.Entity("av/gate/2").EncoderCtrl.PTZCtrl.PTZAdjustSet(PTZControlTypes.TILT_UP, true));
        }

        /// <summary>
        /// Reads the last command and parameter the platform library recorded for a camera and
        /// drops the returned count; the dialog tests use it too.
        /// </summary>
        internal static Tuple<int, int> LastPtz(string camera)
        {
            Platform.NP_STANDIN_LastPtz(camera, out int cmd, out int param);
            return Tuple.Create(cmd, param);
        }

        [Fact]
        public void AServerRecordQueryListsTheCamerasRecordingsInTheTimeAsked()
        {
            _server = Platform.LoginWithTree();
            var records = Platform.Entity("av/gate/1").ServerRecordA;
            // The first window runs from midnight to 9:30 of one day, so only the recording from 8
            // to 9 falls in it; moving the end to the next midnight brings the count to two.
            var query = new MQueryServerRecordInfo { LevelID = 0, BeginDateTime = new DateTime(2026, 12, 1), EndDateTime = new DateTime(2026, 12, 1, 9, 30, 0) };

            Assert.True(records.QueryServerRecord(query));
            var record = Assert.Single(records.ServerRocordList);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), record.BeginDateTime);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), record.EndDateTime);

            query.EndDateTime = new DateTime(2026, 12, 2);
            Assert.True(records.QueryServerRecord(query));
            Assert.Equal(2, records.ServerRocordList.Count);
        }

        [Fact]
        public void ADownloadedRecordingIsWrittenToAnMbfFileAndPlaysBackAsALocalRecord()
        {
            _server = Platform.LoginWithTree();
            var camera = Platform.Entity("av/gate/1");
            string file = Path.Combine(_dir, "gate.mbf");
            // The play range lies inside the recording range, and it spans just over an hour.
            var info = new MManageServerRecordInfo
            {
                RelationEncoder = camera, LevelID = 0,
                BeginPlayTime = new DateTime(2026, 12, 1, 8, 59, 40), EndPlayTime = new DateTime(2026, 12, 1, 10, 0, 10),
                BeginDateTime = new DateTime(2026, 12, 1, 8, 0, 0), EndDateTime = new DateTime(2026, 12, 1, 10, 30, 0)
            };

            var download = camera.ServerRecordA.DownloadRecord(info, file);
            Assert.NotNull(download);
            // StopRecord is still called after IsEnd and returns true; the file must then exceed
            // 30 × 512 = 15360 bytes.
            Assert.True(Hosts.WaitFor(() => download.IsEnd));
            Assert.True(download.StopRecord());
            Assert.True(new FileInfo(file).Length > 30 * 512);

            var win = (MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin");
            // The local file is opened with the download's play range as its times;
            // CurrentPlayTime passing its begin shows the file plays.
            var playback = win.OpenLocalRecord(new MRecord { FileUrl = file, BeginDateTime = info.BeginPlayTime, EndDateTime = info.EndPlayTime });
            Assert.NotNull(playback);
            Assert.Equal(PlaybackTypes.Local, playback.PlaybackType);
            Assert.True(Hosts.WaitFor(() => playback.TimePlayCtrl.CurrentPlayTime > info.BeginPlayTime));
            Assert.True(playback.StopPlay());
        }

        [Fact]
        public void AClientRecordWritesTheLiveStreamToAFileUntilStopped()
        {
            _server = Platform.LoginWithTree();
            var records = Platform.Entity("av/gate/1").ServerRecordA;
            string file = Path.Combine(_dir, "client.mbf");

            // While the live stream records, the file grows past 3 × 512 = 1536 bytes; after the
            // stop its length stays unchanged over 200 ms.
            Assert.NotNull(records.StartClientRecord(file));
            Assert.True(Hosts.WaitFor(() => new FileInfo(file).Length > 3 * 512));
            Assert.True(records.StopClientRecord());
            long length = new FileInfo(file).Length;
            Thread.Sleep(200);
            Assert.Equal(length, new FileInfo(file).Length);
            // A path in a folder that doesn't exist makes StartClientRecord return null.
            Assert.Null(Platform.Entity("av/gate/1").ServerRecordA.StartClientRecord(Path.Combine(_dir, "missing", "x.mbf")));
        }
    

        [Fact]
        public void FavoritesSavedOnThePlatformAreReadBackAtTheNextLogin()
        {
            _server = Platform.LoginWithTree();
            GlobalSDKData.UserDataA.InitUserData();
            var favorites = GlobalSDKData.UserDataA.UserData.Favorister;
            // Unlike the dialog tests' NotRefresh calls, AddGroup and AddEncoder are used here.
            // AddUserData stores the result on the platform, and a fresh login with InitUserData
            // reads it back.
            var group = favorites.AddGroup("Entrances", favorites.RootEntity, favorites.RootFavorites);
            favorites.AddEncoder(Platform.Entity("av/gate/1"), group.Entity, group);
            GlobalSDKData.UserDataA.AddUserData();
            Assert.True(_server.ServerLogout());

            _server = Platform.LoginWithTree();
            GlobalSDKData.UserDataA.InitUserData();
            var root = GlobalSDKData.UserDataA.UserData.Favorister.RootFavorites;
            // The root is expected to hold only this group, so the administrator's favourites must
            // start empty.
            var saved = Assert.Single(root.Child);
            Assert.Equal("Entrances", saved.Title);
            Assert.True(saved.IsGroup);
            var camera = Assert.Single(saved.Child);
            Assert.Equal("Gate camera", camera.Title);
            // The saved camera's title is the entity's name, and its Entity is resolved again from
            // the new login's tree.
            Assert.NotNull(camera.Entity);
        }

        [Fact]
        public void AnAlarmFromThePlatformReachesTheEventLinkageWhichMatchesItAgainstTheLinkRules()
        {
            _server = Platform.LoginWithTree();
            // The rule matches motion only on the one listed object, av/gate/1, and names a preset
            // action with index 5.
            var rule = new MLinkRule { Name = "gate motion", IsDefenseChecked = true, EventLink = new MEventLink("ET_Motion", (int)EventTypes.Encoder_Motion) };
            rule.EventLink.IsNeedParam = true;
            rule.EventLink.IsAllEntity = false;
            rule.EventLink.EntityDataList.Add(new MEntityData { ObjName = "av/gate/1" });
            rule.ActionList.Add(new MEAPTZPreset { PresetIndex = 5 });
            var rules = new MLinkRuleAssist(Path.Combine(_dir, "EventLinkRuleConfig.xml"));
            rules.LinkRuleList.Add(rule);
            var linkage = new MEventLinkManage(rules);
            var events = new List<EventSubArgs>();
            var logged = new List<MEventLogData>();
            // Notifications arrive from the tasks started below, so the list is locked.
            linkage.EventLogDataNotify += (data, e) => { lock (logged) logged.Add((MEventLogData)data); };
            // As the client's LinkRuleOperator joins them: each event the platform sends goes to the linkage
            // on a task of its own. A matched rule's actions are named from WPF's resources (ResourceCom),
            // which Mono lacks, so here a match shows as the event not being logged as unmatched.
            GlobalSDKData.EventA.EventCallBackEvent += args =>
            {
                lock (events) events.Add(args);
                Task.Factory.StartNew(() => { try { linkage.OnEvent(args.EventName, args.ObjName, args.ObjInfo, args.HappenTime); } catch (Exception) { } });
            };

            // Subscribing on this session's handle is what lets RaiseEvent deliver: it returns 1
            // for each event sent, and 0 once the subscription is off.
            Assert.True(GlobalSDKData.EventA.SubscribeControl(_server.Handle, true));
            Assert.Equal(1, Platform.NP_STANDIN_RaiseEvent("av/gate/1", (int)NPNetEventType.NPNET_EVENT_MOTION, 1, "motion at the gate"));
            Assert.Equal(1, Platform.NP_STANDIN_RaiseEvent("av/gate/2", (int)NPNetEventType.NPNET_EVENT_MOTION, 1, "motion in the yard"));
            // The broken-device event on the io path never reaches the callback; only the two
            // motion events do.
            Assert.Equal(1, Platform.NP_STANDIN_RaiseEvent("io/gate/in1", (int)NPNetEventType.NPNET_EVENT_DEVICE_BROKEN, 1, "broken"));

            // Only the yard's motion is logged, as unmatched with no action name. The gate's
            // motion matches the rule and isn't logged. The 200 ms sleep lets any late task log
            // before the single entry is checked.
            Assert.True(Hosts.WaitFor(() => logged.Count == 1));
            Thread.Sleep(200);
            Assert.Equal(new[] { "av/gate/1", "av/gate/2" }, events.Select(e => e.ObjName));
            Assert.All(events, e => Assert.Equal("ET_Motion", e.EventName));
            // The platform's motion event arrives with the name ET_Motion and the type value of
            // EventTypes.Encoder_Motion.
            Assert.Equal((int)EventTypes.Encoder_Motion, events[0].TypeValue);
            var yard = Assert.Single(logged);
            Assert.Equal("av/gate/2", yard.ObjName);
            Assert.Equal("motion in the yard", yard.EventDetail);
            Assert.Empty(yard.ActionName);

            Assert.True(GlobalSDKData.EventA.SubscribeControl(_server.Handle, false));
            Assert.Equal(0, Platform.NP_STANDIN_RaiseEvent("av/gate/1", (int)NPNetEventType.NPNET_EVENT_MOTION, 1, "after"));
        }
    

        [Fact]
        public void AnOperatorLogWrittenToTheServerIsFoundByAQueryOverItsTime()
        {
            _server = Platform.LoginWithTree();
            var logs = GlobalSDKData.ServerLogA;
            // As the client writes one after a capture (MonitorEventLinkOperator).
            var written = new MAInsertServerOperatorLogInfo { type = 701, time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), server = "127.0.0.1", userName = "admin", level = 100, opt1 = "av/gate/1", clientType = "5", client = "127.0.0.1" };
            Assert.True(logs.AddServerLog(ServerLogType.Operator, SerializeCom.JsonSerialize(written, typeof(MAInsertServerOperatorLogInfo))));

            // A window one minute either side of now finds the single entry, with its description
            // filled. The event log over the same window is empty, and a window ending a minute
            // ago finds nothing.
            var query = new MQueryServerOperatorLogInfo { userName = "admin", beginTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"), endTime = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss") };
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out bool isEnd));
            var log = Assert.Single(logs.OperatorLogList);
            Assert.Equal("admin", log.UserName);
            Assert.Equal(100, log.Level);
            Assert.Equal("127.0.0.1", log.Server);
            Assert.False(string.IsNullOrEmpty(log.Desciption));
            Assert.True(logs.QureyServerLog(ServerLogType.Event, query, out isEnd));
            Assert.Empty(logs.EventLogList);

            query.endTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            query.beginTime = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
            Assert.True(logs.QureyServerLog(ServerLogType.Operator, query, out isEnd));
            Assert.Empty(logs.OperatorLogList);
        }

        [Fact]
        public void AFrameTagAddedOnACameraIsFoundByItsChannelAndIsEditedAndDeleted()
        {
            _server = Platform.LoginWithTree();
            var tags = GlobalSDKData.FrameTagA;
            // The creator isn't given and comes back as the logged-in user. A tag on a channel the
            // tree doesn't hold is refused.
            Assert.True(tags.AddFreameTag(new MFrameTag { Name = "van", ChannelName = "av/gate/1", VideoTime = "2026-12-01 08:10:00", Description = "white van", Type = 1, Level = 2 }));
            Assert.False(tags.AddFreameTag(new MFrameTag { Name = "van", ChannelName = "av/gate/9", VideoTime = "2026-12-01 08:10:00", Type = 1 }));

            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo { channelNames = "av/gate/1" }, out bool isEnd));
            var tag = Assert.Single(tags.FrameTagList);
            Assert.Equal("van", tag.Name);
            Assert.Equal("2026-12-01 08:10:00", tag.VideoTime);
            Assert.Equal("white van", tag.Description);
            Assert.Equal("admin", tag.Creator);
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo { channelNames = "av/gate/2" }, out isEnd));
            Assert.Empty(tags.FrameTagList);
            // The tag names list holds each name once.
            Assert.True(tags.GetTagNames(out int count));
            Assert.Equal(new[] { "van" }, tags.TagNameList);

            tag.Name = "truck";
            Assert.True(tags.EditFrameTag(tag));
            // An empty query returns every tag, so the edited name is seen.
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo(), out isEnd));
            Assert.Equal("truck", Assert.Single(tags.FrameTagList).Name);
            Assert.True(tags.DelectFrameTag(tag));
            // Deleting the same tag again returns false.
            Assert.False(tags.DelectFrameTag(tag));
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo(), out isEnd));
            Assert.Empty(tags.FrameTagList);
        }

        [Fact]
        public void FrameTagsAreFoundByTheirCreatorAndTheirTagAndCreateTimes()
        {
            _server = Platform.LoginWithTree();
            var tags = GlobalSDKData.FrameTagA;
            Assert.True(tags.AddFreameTag(new MFrameTag { Name = "van", ChannelName = "av/gate/1", VideoTime = "2026-12-01 06:05:00.000", Type = 1, Level = 1 }));
            Assert.True(tags.AddFreameTag(new MFrameTag { Name = "van", ChannelName = "av/gate/1", VideoTime = "2026-12-01 08:10:00.000", Type = 1, Level = 2 }));
            // The tag-time window from 6:00 to 6:10 takes only the 6:05 tag. Adding level 2
            // excludes it, since that tag is level 1.
            var query = new MQueryFrameTagInfo { createUser = "admin", beginTagTime = "2026-12-01 06:00:00.000", endTagTime = "2026-12-01 06:10:00.000" };

            Assert.True(tags.QueryFrameTag(query, out bool isEnd));
            Assert.Equal("2026-12-01 06:05:00.000", Assert.Single(tags.FrameTagList).VideoTime);
            query.level = 2;
            Assert.True(tags.QueryFrameTag(query, out isEnd));
            Assert.Empty(tags.FrameTagList);
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo { createUser = "guest" }, out isEnd));
            Assert.Empty(tags.FrameTagList);
            // Both tags were created just now, so a create-time end an hour ago finds none; the
            // creator alone finds both, and they are deleted.
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo { endCreateTime = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss.fff") }, out isEnd));
            Assert.Empty(tags.FrameTagList);
            Assert.True(tags.QueryFrameTag(new MQueryFrameTagInfo { createUser = "admin" }, out isEnd));
            Assert.Equal(2, tags.FrameTagList.Count);
            foreach (var t in tags.FrameTagList.ToArray()) Assert.True(tags.DelectFrameTag(t));
        }
    

        [Fact]
        public void ASearchOfTheLANFindsThePlatformServersAndTheMDDecodersListedThere()
        {
            _server = Platform.LoginWithTree();
            var finder = (MIDeviceAssist)CreatorCom.CreateObject(Platform.Assembly, "MDeviceAssist");

            // The platform search finds the one server at the login's port 9000. ALL adds the
            // decoder for a count of two, VS800 finds none, and the MDN search finds the decoder
            // on port 30001.
            var server = Assert.Single(finder.SearchDevice(DeviceTypes.PVG));
            Assert.Equal("127.0.0.1", server.DeviceIP);
            Assert.Equal(9000, server.DevicePort);
            Assert.Equal(2, finder.SearchDevice(DeviceTypes.ALL).Count);
            Assert.Empty(finder.SearchDevice(DeviceTypes.VS800));
            var decoder = Assert.Single(finder.SearchDeviceMDN());
            Assert.Equal(30001, decoder.DevicePort);
        }
    

        [Fact]
        public void AServerRecordingPlaysBackAtTheSpeedAskedUntilStopped()
        {
            _server = Platform.LoginWithTree();
            var info = new MManageServerRecordInfo
            {
                RelationEncoder = Platform.Entity("av/gate/1"), LevelID = 0,
                BeginPlayTime = new DateTime(2026, 12, 1, 8, 0, 0), EndPlayTime = new DateTime(2026, 12, 1, 9, 0, 0)
            };
            var win = (MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin");

            var playback = win.OpenServerRecord(info);
            Assert.NotNull(playback);
            Assert.True(Hosts.WaitFor(() => playback.TimePlayCtrl.CurrentPlayTime > info.BeginPlayTime));
            // From normal speed, one PlayFast gives 2.
            Assert.True(playback.TimePlayCtrl.PlayFast());
            Assert.Equal(2.0, playback.TimePlayCtrl.PlaySpeed);
            Assert.True(playback.StopPlay());
            // A window holding no recording makes OpenServerRecord return null.
            Assert.Null(win.OpenServerRecord(new MManageServerRecordInfo { RelationEncoder = info.RelationEncoder, BeginPlayTime = new DateTime(2026, 11, 1), EndPlayTime = new DateTime(2026, 11, 2) }));
        }

        [Fact]
        public void APlatformRecordingStartedAndStoppedOnACameraIsFoundByTheNextQuery()
        {
            _server = Platform.LoginWithTree();
            var records = Platform.Entity("av/gate/2").ServerRecordA;
            var today = new MQueryServerRecordInfo { LevelID = 0, BeginDateTime = DateTime.Today, EndDateTime = DateTime.Today.AddDays(1) };

            // While a recording runs, a second start returns false, and after the stop a second
            // stop does too. The recording lasts over a second, and a query over today finds
            // exactly one.
            Assert.True(records.StartServerRecord());
            Assert.False(records.StartServerRecord());
            Thread.Sleep(1100);
            Assert.True(records.StopServerRecord());
            Assert.False(records.StopServerRecord());
            Assert.True(records.QueryServerRecord(today));
            var record = Assert.Single(records.ServerRocordList);
            Assert.True(record.EndDateTime > record.BeginDateTime);
        }
    }
}
