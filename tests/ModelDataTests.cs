/*
 * Round-trip tests for the XML-backed assists. Each test builds objects in an assist bound to a
 * file in a fresh temp directory and saves them. It then opens the same file with a new assist of
 * the same type and checks the fields it set, the nested lists and the action subtypes. The tests
 * share nothing, because each file path gets its own directory.
 */
using System;
using System.IO;
using BELLETO.Model.Data;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// The XML configuration files that the jobs keep (saved by one assist, read by the next one that opens the file).
    /// </summary>
    public class ModelDataTests
    {
        /// <summary>
        /// Each call gives a new GUID directory, so no test reads another's file; the directory
        /// itself is not created here.
        /// </summary>
        private static string NewFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), name);
        }

        [Fact]
        public void LinkRulesKeepTheirEventTimeAndActionsOfEveryKind()
        {
            var file = NewFile("EventLinkRuleConfig.xml");
            // MEventLink takes a name and a type number, which come back as Name and Type.
            var rule = new MLinkRule { Name = "door", IsDefenseChecked = true, EventLink = new MEventLink("AlarmIn", 3) };
            rule.DateTimeA.DateUnitType = DateUnitTypes.ByWeekDay;
            // The action list holds different subclasses, and the reload has to rebuild each one
            // as its own type, as Assert.IsType checks below.
            rule.ActionList.Add(new MEAPTZPreset { PresetIndex = 7 });
            rule.ActionList.Add(new MEAPlaySound { IsDefaultSound = true });
            // The assist is bound to its file when it is constructed, and SaveData writes the
            // whole list.
            var assist = new MLinkRuleAssist(file);
            assist.LinkRuleList.Add(rule);
            Assert.True(assist.SaveData());

            var loaded = new MLinkRuleAssist(file).LinkRuleList;

            // Assert.Single fails on zero rules or on several, so the file must hold exactly the
            // one rule that was saved.
            var back = Assert.Single(loaded);
            Assert.Equal("door", back.Name);
            Assert.True(back.IsDefenseChecked);
            Assert.Equal("AlarmIn", back.EventLink.Name);
            Assert.Equal(3, back.EventLink.Type);
            Assert.Equal(DateUnitTypes.ByWeekDay, back.DateTimeA.DateUnitType);
            Assert.Equal(7, Assert.IsType<MEAPTZPreset>(back.ActionList[0]).PresetIndex);
            Assert.True(Assert.IsType<MEAPlaySound>(back.ActionList[1]).IsDefaultSound);
        }

        [Fact]
        public void TVWallLayoutsKeepTheirScreens()
        {
            var file = NewFile("TVWallLayout.xml");
            var layout = new MTVWallLayout { Name = "wall A" };
            // The screen's fields cover enum, int, string and double values, including a
            // fractional PointX.
            layout.TVWallScreenList.Add(new MTVWallScreen { ScreenType = TVWallScreenTypes.Decoder, ChannelID = 2, MDHandleString = "md1", LayoutIndex = 1, PointX = 10.5, Width = 320 });
            var assist = new MTVWallLayoutAssist(file);
            assist.TVWallLayoutList.Add(layout);
            // SaveData's result isn't checked here; the reload below shows whether the save
            // worked.
            assist.SaveData();

            var back = Assert.Single(new MTVWallLayoutAssist(file).TVWallLayoutList);
            // The test never sets ObjName, so this compares whatever value the layout holds, which
            // has to survive the reload.
            Assert.Equal(layout.ObjName, back.ObjName);
            var screen = Assert.Single(back.TVWallScreenList);
            Assert.Equal(TVWallScreenTypes.Decoder, screen.ScreenType);
            Assert.Equal("md1", screen.MDHandleString);
            Assert.Equal(2, screen.ChannelID);
            Assert.Equal(10.5, screen.PointX);
            Assert.Equal(320, screen.Width);
        }

        [Fact]
        public void PlansAndGroupsKeepTheirWindowsAndCameras()
        {
            var planFile = NewFile("PlanInfo.xml");
            var plan = new MPlan { Name = "night", PlanType = PlanTypes.TVWall, TVWallParam = "wall A" };
            // GroupName matches the group saved to the second file, but the two files are saved
            // and read separately.
            plan.PlanWinList.Add(new MPlanWin { HandleString = "cam1", GroupName = "gate" });
            var plans = new MPlanAssist(planFile);
            plans.PlanList.Add(plan);
            plans.SaveData();
            var groupFile = NewFile("GroupInfo.xml");
            var group = new MGroup { Name = "gate", IntervalTime = 30 };
            // IsPTZ is a bool that has to come back as true, next to the string fields.
            group.MEntityInfoList.Add(new MEntityData { ObjName = "cam1", EntityName = "Gate 1", IsPTZ = true });
            var groups = new MGroupAssist(groupFile);
            groups.GroupList.Add(group);
            groups.SaveData();

            var planBack = Assert.Single(new MPlanAssist(planFile).PlanList);
            Assert.Equal(PlanTypes.TVWall, planBack.PlanType);
            Assert.Equal("wall A", planBack.TVWallParam);
            Assert.Equal("cam1", Assert.Single(planBack.PlanWinList).HandleString);
            var groupBack = Assert.Single(new MGroupAssist(groupFile).GroupList);
            Assert.Equal(30, groupBack.IntervalTime);
            var camera = Assert.Single(groupBack.MEntityInfoList);
            Assert.Equal("Gate 1", camera.EntityName);
            Assert.True(camera.IsPTZ);
        }

        [Fact]
        public void GISMapSettingsKeepTheSourceLayersPlacedDevicesAndSavedViews()
        {
            var file = NewFile("GISMap.xml");
            var gis = new MGISMapAssist(file);
            var source = gis.GISMapM.GISMapSource;
            source.SourceType = GISMapSourceTypes.ArcGIS;
            source.ArcGISLayerList.Add(new MArcGISLayer { Name = "streets", LayerType = ArcGISLayerTypes.Dynamic, SourceUrl = "http://127.0.0.1/arcgis" });
            // Device groups nest: city holds north, which holds the device, so the reload has to
            // keep two levels.
            var layer = new MGISMapDataGroup { Name = "city" };
            var district = new MGISMapDataGroup { Name = "north" };
            district.MapDataList.Add(new MMapData { ObjName = "cam1", EntityObjectType = EntityDataTypes.Encoder, Longitude = 116.4, Latitude = 39.9, Angle = 45 });
            layer.ChildGroupList.Add(district);
            gis.GISMapM.MapEntityLayerList.Add(layer);
            // A saved view's name stays unset: its setter reaches WPF's Application, which Mono can't load.
            gis.GISMapM.MapFavoriteList.Add(new MGISMapFavorite { FavoriteType = MGISMapFavoriteTypes.Area, Extent = new System.Windows.Rect(1, 2, 3, 4), Resolution = 0.5 });
            Assert.True(gis.SaveData());

            var back = new MGISMapAssist(file).GISMapM;

            Assert.Equal(GISMapSourceTypes.ArcGIS, back.GISMapSource.SourceType);
            var arcLayer = Assert.Single(back.GISMapSource.ArcGISLayerList);
            Assert.Equal(ArcGISLayerTypes.Dynamic, arcLayer.LayerType);
            Assert.Equal("http://127.0.0.1/arcgis", arcLayer.SourceUrl);
            // The three Single calls walk the nesting: one layer, one child group, one device.
            var device = Assert.Single(Assert.Single(Assert.Single(back.MapEntityLayerList).ChildGroupList).MapDataList);
            Assert.Equal("cam1", device.ObjName);
            Assert.Equal(EntityDataTypes.Encoder, device.EntityObjectType);
            Assert.Equal(116.4, device.Longitude);
            Assert.Equal(45, device.Angle);
            var view = Assert.Single(back.MapFavoriteList);
            Assert.Equal(MGISMapFavoriteTypes.Area, view.FavoriteType);
            Assert.Equal(new System.Windows.Rect(1, 2, 3, 4), view.Extent);
            Assert.Equal(0.5, view.Resolution);
        }

        [Fact]
        public void PlanarMapsKeepTheirImageScaleChildMapsAndPlacedDevices()
        {
            var file = NewFile("PlanarMap.xml");
            var plans = new MPlanarMapAssist(file);
            // ImageName is a relative path with backslashes and comes back as written.
            var floor = new MPlanarMap { Name = "floor 1", ID = "f1", ImageName = "srv\\PlanarMapManage\\f1.png", Scale = 1.5 };
            floor.MapDataList.Add(new MMapData { ObjName = "cam1", EntityObjectType = EntityDataTypes.Encoder, Longitude = 120, Latitude = 80 });
            // A ChildMap entry refers through DataPath to the child map whose ID is "r1".
            floor.MapDataList.Add(new MMapData { ObjName = "room", EntityObjectType = EntityDataTypes.ChildMap, DataPath = "r1" });
            floor.ChildrenList.Add(new MPlanarMap { Name = "room", ID = "r1" });
            plans.PlanarMapList.Add(floor);
            Assert.True(plans.SaveData());

            var back = Assert.Single(new MPlanarMapAssist(file).PlanarMapList);

            Assert.Equal("srv\\PlanarMapManage\\f1.png", back.ImageName);
            Assert.Equal(1.5, back.Scale);
            Assert.Equal("r1", Assert.Single(back.ChildrenList).ID);
            // Positions are doubles, so the 120 and 80 set above come back as 120.0 and 80.0.
            Assert.Equal(new[] { 120.0, 80.0 }, new[] { back.MapDataList[0].Longitude, back.MapDataList[0].Latitude });
            Assert.Equal(EntityDataTypes.ChildMap, back.MapDataList[1].EntityObjectType);
            Assert.Equal("r1", back.MapDataList[1].DataPath);
        }

        [Fact]
        public void EventFiltersKeepWhichEventsAreShown()
        {
            var file = NewFile("EventFilterConfig.xml");
            var assist = new MEventFilterAssist(file);
            // The constructor takes the name and type; IsSub and GroupType are set afterwards.
            assist.EventFilterList.Add(new MEventFilter("VideoLoss", 5) { IsSub = true, GroupType = "Video" });
            assist.SaveData();

            var back = Assert.Single(new MEventFilterAssist(file).EventFilterList);
            Assert.Equal("VideoLoss", back.Name);
            Assert.Equal(5, back.Type);
            Assert.True(back.IsSub);
            Assert.Equal("Video", back.GroupType);
        }

        [Fact]
        public void PTZPresetsKeepTheirIndexAndThumbnail()
        {
            var file = NewFile("PresentInfo.xml");
            var assist = new MPTZPresetDataAssist(file);
            // PreIndex is compared as a number after the reload, and ImagePath only as text.
            assist.PTZPresetDataList.Add(new MPTZPresetData { Name = "door", PreIndex = 3, ImagePath = "door.bmp" });
            assist.SaveData();

            var back = Assert.Single(new MPTZPresetDataAssist(file).PTZPresetDataList);
            Assert.Equal("door", back.Name);
            Assert.Equal(3, back.PreIndex);
            Assert.Equal("door.bmp", back.ImagePath);
        }

        [Fact]
        public void LocalAndDownloadedRecordsKeepTheirFilesAndTimes()
        {
            // DateTime equality compares ticks but not Kind, so the saved form has to keep this
            // value to the second.
            var begin = new DateTime(2026, 12, 1, 8, 0, 0);
            var localFile = NewFile("LocalRecordData.xml");
            var local = new MLocalRecordAssist(localFile);
            local.LocalRecordList.Add(new MLocalRecord { FilePath = "c1.mbf", LocalReocrdType = LocalRecordTypes.Download, BeginDateTime = begin, FileSize = 1024 });
            local.SaveData();
            var downloadFile = NewFile("ServerRecordInfo.xml");
            var download = new MDownloadRecordAssist(downloadFile);
            // The same DateTime is used here as EndDateTime; the status enum and the length are
            // both read back by value.
            download.DownloadRecordList.Add(new MDownloadRecord { ObjName = "cam1", FilePath = "d1.mbf", EndDateTime = begin, DownloadStatusType = DownloadStatusTypes.Completed, DownloadLength = 99 });
            download.SaveData();

            var localBack = Assert.Single(new MLocalRecordAssist(localFile).LocalRecordList);
            Assert.Equal(LocalRecordTypes.Download, localBack.LocalReocrdType);
            Assert.Equal(begin, localBack.BeginDateTime);
            Assert.Equal(1024, localBack.FileSize);
            // The download records are in a file of their own, read back by their own assist type.
            var downloadBack = Assert.Single(new MDownloadRecordAssist(downloadFile).DownloadRecordList);
            Assert.Equal("cam1", downloadBack.ObjName);
            Assert.Equal(DownloadStatusTypes.Completed, downloadBack.DownloadStatusType);
            Assert.Equal(begin, downloadBack.EndDateTime);
            Assert.Equal(99, downloadBack.DownloadLength);
        }
    }
}
