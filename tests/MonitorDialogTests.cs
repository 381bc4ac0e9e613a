using System;
using System.IO;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    // The monitor module's dialogs (presets, OSD text settings, favorites) against the platform's stand-in
    // (stubs/PVGSDK). Their view models (013 PTZPreset, OSDTextInfoOperator, FavoritesOperator) are ControlData
    // and don't load under Mono: each test takes the calls they make, in their order, at the layers below.
    public class MonitorDialogTests : PlatformSession
    {
        public MonitorDialogTests() : base("monitor") { }

        [Fact]
        public void APresetIsSetWithItsSnapshotGoneToAndCleared_TheClearIsNotTheSetCommand()
        {
            _server = Platform.LoginWithTree();
            var camera = Platform.Entity("av/gate/1");
            var video = ((MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin")).OpenEncoder(camera);
            var presets = new MPTZPresetDataAssist(Path.Combine(_dir, "PresentInfo.xml"));
            var preset = new MPTZPresetData { PreIndex = 5, Name = "door" };
            presets.PTZPresetDataList.Add(preset);
            string snapshot = Path.Combine(_dir, "door.bmp");

            // 设置 (PTZPreset.ExAddCommand): the window's snapshot, the set command, the thumbnail saved.
            Assert.True(Hosts.WaitFor(() => video.StreamInfoCtrl.StreamValue > 0));
            Assert.True(video.Capture(snapshot));
            Assert.True(camera.EncoderCtrl.PTZCtrl.PTZPresetSet(PTZPresetTypes.SET_PRESET, preset.PreIndex));
            Assert.Equal(Tuple.Create(14, 5), PlatformTests.LastPtz("av/gate/1"));
            preset.ImagePath = snapshot;
            Assert.True(presets.SaveData());
            Assert.True(File.Exists(new MPTZPresetDataAssist(Path.Combine(_dir, "PresentInfo.xml")).PTZPresetDataList[0].ImagePath));

            Assert.True(camera.EncoderCtrl.PTZCtrl.PTZPresetSet(PTZPresetTypes.GOTO_PRESET, preset.PreIndex));
            Assert.Equal(Tuple.Create(13, 5), PlatformTests.LastPtz("av/gate/1"));

            // 清除预置位 (PTZPreset.ExDelCommand): the clear command, the thumbnail dropped from the saved entry.
            Assert.True(camera.EncoderCtrl.PTZCtrl.PTZPresetSet(PTZPresetTypes.CLE_PRESET, preset.PreIndex));
            Assert.Equal(Tuple.Create(20, 5), PlatformTests.LastPtz("av/gate/1"));
            preset.ImagePath = string.Empty;
            Assert.True(presets.SaveData());
            Assert.Equal("", new MPTZPresetDataAssist(Path.Combine(_dir, "PresentInfo.xml")).PTZPresetDataList[0].ImagePath);
            Assert.True(video.StopPlay());

            Assert.False(Platform.Entity("av/gate/2").EncoderCtrl.PTZCtrl.PTZPresetSet(PTZPresetTypes.CLE_PRESET, 5));
        }

        [Fact]
        public void AnOSDTextAddedFromItsSourceAndPlacedIsSavedInItsPageAndDrawnOnTheVideo()
        {
            string file = Path.Combine(_dir, "OSDConfigInfo.xml");
            var settings = new MOSDTextDataAssist(file);
            var realTime = settings.OSDTextDataM.RealTimeTypeA;
            Assert.Equal(Enum.GetNames(typeof(RealTimeOSDTextTypes)).Length, realTime.OSDTextDataSourceList.Count);
            Assert.Equal("标题", realTime.OSDTextDataSourceList[1].TypeDescription);

            // A double-click on a source (OSDTextInfoOperator) adds a copy; the design box places it as parts of its size.
            var title = CloneCom.DeepCopy(realTime.OSDTextDataSourceList[1]);
            title.PointX = 120 / 640.0;
            title.PointY = 100 / 400.0;
            realTime.OSDTextDataList.Add(title);
            Assert.True(settings.SaveData());

            var back = new MOSDTextDataAssist(file).OSDTextDataM;
            var saved = Assert.Single(back.RealTimeTypeA.OSDTextDataList);
            Assert.Equal((int)RealTimeOSDTextTypes.Title, saved.OSDTextType);
            Assert.Equal(Tuple.Create(0.1875, 0.25), Tuple.Create(saved.PointX, saved.PointY));
            Assert.Empty(back.PlaybackTypeA.OSDTextDataList);
            Assert.Equal(Enum.GetNames(typeof(PlaybackOSDTextTypes)).Length, back.PlaybackTypeA.OSDTextDataSourceList.Count);

            // OSDTextOperator draws it on a live window at that place, with the camera's name.
            _server = Platform.LoginWithTree();
            var camera = Platform.Entity("av/gate/1");
            var video = ((MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin")).OpenEncoder(camera);
            var text = new MOSDText { PointX = saved.PointX, PointY = saved.PointY, Text = camera.Name };
            Assert.NotNull(video.OSD.DrawOSD(text, OSDTypes.Text));
            Assert.True(video.StopPlay());
        }

        [Fact]
        public void AFavoriteGroupIsAddedFilledRenamedAndEmptiedAndAnotherDeleted_TheNextLoginReadsItBackAndOpensItsCamera()
        {
            // The favorites are the user's data on the platform: the guard's, so that the administrator's stay as they are.
            _server = LoginGuardWithTree();
            GlobalSDKData.UserDataA.InitUserData();
            var favorites = GlobalSDKData.UserDataA.UserData.Favorister;
            var root = favorites.RootFavorites;

            // As FavoritesOperator.BuildNewGroup, EditGroup and ExDelCommand call them, then AddUserData.
            var group = favorites.AddGroupNotRefresh("Doors", favorites.RootEntity, root);
            var gate1 = favorites.AddEncoderNotRefresh(Platform.Entity("av/gate/1"), group.Entity, group);
            var gate2 = favorites.AddEncoderNotRefresh(Platform.Entity("av/gate/2"), group.Entity, group);
            var other = favorites.AddGroupNotRefresh("Lobby", favorites.RootEntity, root);
            favorites.ModifyGroupNotRefresh("Front doors", group.Entity, group);
            favorites.DeleteEncoderNotRefresh(gate2.Entity, group.Entity, gate2);
            favorites.DeleteGroupNotRefresh(favorites.RootEntity, other.Entity, root, other);
            Assert.True(root.IsHasGroupChild);
            GlobalSDKData.UserDataA.AddUserData();
            Assert.True(_server.ServerLogout());

            _server = LoginGuardWithTree();
            GlobalSDKData.UserDataA.InitUserData();
            favorites = GlobalSDKData.UserDataA.UserData.Favorister;
            var saved = Assert.Single(favorites.RootFavorites.Child, g => g.Title == "Front doors");
            Assert.DoesNotContain(favorites.RootFavorites.Child, g => g.Title == "Lobby" || g.Title == "Doors");
            Assert.Equal(saved.Entity.HandleString, saved.HandleString);
            var camera = Assert.Single(saved.Child);
            Assert.Equal(gate1.HandleString, camera.HandleString);

            // A double-click opens it (FavoritesEncoderControl → VideoWin): the saved entry's camera plays.
            var video = ((MIVideoWin)CreatorCom.CreateObject(Platform.Assembly, "MVideoWin")).OpenEncoder(camera.Entity);
            Assert.NotNull(video);
            Assert.True(video.StopPlay());

            favorites.DeleteGroupNotRefresh(favorites.RootEntity, saved.Entity, favorites.RootFavorites, saved);
            GlobalSDKData.UserDataA.AddUserData();
        }

        private static MIServer LoginGuardWithTree()
        {
            var server = Platform.Login("guard", "guard123");
            Assert.True(GlobalSDKData.EntityA.InitEntitys(EntityTreeTypes.PVG));
            return server;
        }
    }
}
