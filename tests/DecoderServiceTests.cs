/*
 * Tests of the decoder's TV-wall service and of its client. FreshDecoder resets the shared state,
 * the DecoderInfo singleton and TvManager's static command queue, so each test starts empty.
 * Commands the service queues are then taken off with DeQueueCmd in the order they were issued and
 * checked one by one. One test records cell play data and reads it through TvWallControl, one
 * drives a recording on a decoder screen over .NET Remoting inside this process, and one saves
 * DecoderInfo to the working directory and loads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;
using BELLETO.Model.MDSDK;
using BELLETO.Model.PVGSDK;
using Xunit;

namespace BELLETO.Tests
{
    // 016: the decoder's TV-wall service: commands queued for the decoder, and its screen/cell bookkeeping;
    // 009, its client, playing a recording on a decoder screen.
    public class DecoderServiceTests
    {
        private static TvWallControl FreshDecoder()
        {
            DecoderInfo.Instance = new DecoderInfo();
            // Drains commands left by earlier tests until DeQueueCmd returns null, its empty-queue
            // result.
            while (TvManager.DeQueueCmd() != null) { }
            return new TvWallControl();
        }

        [Fact]
        public void TheDecoderKnowsWhatPlaysInWhichCell()
        {
            var wall = FreshDecoder();
            var info = DecoderInfo.Instance;
            info.SetCellCount(0, 4);
            info.SetCellPlayData(0, 1, CellObjectData.SourceServerType.PvgServer, "127.0.0.1", 9000, "cam 1", "door");
            // A second call for the same screen and cell replaces the first, so cam 1 is no longer
            // found below.
            info.SetCellPlayData(0, 1, CellObjectData.SourceServerType.PvgServer, "127.0.0.1", 9000, "cam 2", "gate");
            info.SetCellPlayData(0, 2, CellObjectData.SourceServerType.RmpServer, "127.0.0.1", 9100, "lane", "");
            info.SetSingleCell(0, 1, true);

            Assert.Equal(4, wall.GetScreenCells(0));
            // Screen 5 was never given a cell count, so it reports 0.
            Assert.Equal(0, wall.GetScreenCells(5));
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 0, "127.0.0.1", 9000, "cam 2"));
            Assert.False(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 0, "127.0.0.1", 9000, "cam 1"));
            // With a screen index the lookup is limited to that screen: cam 2 plays on screen 0,
            // not 1.
            Assert.False(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 1, "127.0.0.1", 9000, "cam 2"));
            // The overloads without a screen index search every screen; an Unknown source type
            // counts as present whatever address and name it is given.
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.RmpServer, "127.0.0.1", 9100, "lane"));
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.Unknown, "x", 0, "y"));

            var screen = wall.GetScreenInfoList(new[] { 0 })[0];
            Assert.True(screen.IsSingleCell);
            Assert.Equal(1, screen.SingleCellIndex);
            var cell = Assert.Single(screen.CellInfoList);   // the checkpoint camera cell is left out
            Assert.Equal("cam 2", cell.AvName);
        }

        [Fact]
        public void ARecordingPlayedOnADecoderScreenIsPausedSpedUpMovedAndStopped()
        {
            FreshDecoder();
            // the service in this process, reached over Remoting as 009 reaches the decoder
            int port = Hosts.FreePort();
            // The channel name carries the port, because Remoting refuses a second channel with a
            // name already registered in the AppDomain.
            ChannelServices.RegisterChannel(new TcpChannel(new Hashtable { ["name"] = "decoder-" + port, ["port"] = port }, null, null), false);
            // Singleton mode: one TvWallControl serves every call, so its commands land in the
            // TvManager queue this test reads.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(TvWallControl), "TvWallControl", WellKnownObjectMode.Singleton);
            var decoder = new MMultiDecoder("127.0.0.1", port);
            Assert.True(decoder.ConnectMultiDecoder());
            // Channel 1 and screen 2 become the command's DecodreIndex 1 and CellIndex 2 checked
            // below.
            var screen = (MVideoScreen)decoder.CreateMDChannel(1).CreateVideoScreen(2);
            var server = new MServer { LoginInfo = new MLoginInfo { ServerIP = "127.0.0.1", ServerPort = 9000, UserName = "admin", UserPassword = "pw" } };
            var camera = new MEntity("Gate camera", NPNetObjectType.NPNET_TYPE_CAMERA, "av/gate/1", server);
            var begin = new DateTime(2020, 1, 1, 8, 0, 0);

            var playback = screen.OpenServerRecord(new MManageServerRecordInfo { RelationEncoder = camera, BeginPlayTime = begin, EndPlayTime = begin.AddHours(1) });
            // Opening a recording queues two commands: Playback, carrying the camera's object name
            // and the start time with milliseconds, then PLAY_Play.
            var cell = (VideoCell)TvManager.DeQueueCmd();
            Assert.Equal(VideoCell.VideoOperType.Playback, cell.OperType);
            Assert.Equal(1, cell.DecodreIndex);
            Assert.Equal(2, cell.CellIndex);
            Assert.Equal("av/gate/1", cell.AvObjectList[0].AvName);
            Assert.Equal("2020-01-01 08:00:00.000", cell.StartTime);
            Assert.Equal(VideoCell.VideoOperType.PLAY_Play, ((VideoCell)TvManager.DeQueueCmd()).OperType);

            playback.PausePlay(true);
            Assert.Equal(VideoCell.VideoOperType.PLAY_Pause, ((VideoCell)TvManager.DeQueueCmd()).OperType);
            playback.TimePlayCtrl.PlayFast();
            Assert.Equal(VideoCell.VideoOperType.PLAY_Fast, ((VideoCell)TvManager.DeQueueCmd()).OperType);
            playback.TimePlayCtrl.CurrentPlayTime = begin.AddSeconds(90);
            cell = (VideoCell)TvManager.DeQueueCmd();
            Assert.Equal(VideoCell.VideoOperType.PLAY_SetTime, cell.OperType);
            // The new play time is sent as an offset from the start in milliseconds: 90 s becomes
            // 90000.
            Assert.Equal(90000, cell.Play_SetTime);

            Assert.True(screen.StopPlay());
            // Stop carries no object list, and afterwards the screen reports its window as closed.
            cell = (VideoCell)TvManager.DeQueueCmd();
            Assert.Equal(VideoCell.VideoOperType.Stop, cell.OperType);
            Assert.Null(cell.AvObjectList);
            Assert.False(screen.IsOpenWin);
        }

        [Fact]
        public void TheDecoderStateIsSavedAndReadBack()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var old = Environment.CurrentDirectory;
            // Save writes into the current directory, so it is pointed at a temporary folder and
            // restored in finally.
            Environment.CurrentDirectory = dir;
            try
            {
                FreshDecoder();
                // Setting loop play for cells 0 and 1 of screen 3 creates that screen with two
                // cell entries.
                DecoderInfo.Instance.SetCellLoopPlay(3, new List<int> { 0, 1 }, true);
                DecoderInfo.Instance.Save();
                DecoderInfo.Instance = null;   // the next read loads the file

                var screen = DecoderInfo.Instance.ScreenList.Find(s => s.ScreenIndex == 3);
                Assert.Equal(2, screen.CellObjectDataList.Count);
                Assert.True(screen.CellObjectDataList[1].IsLoopPlay);
            }
            finally
            {
                Environment.CurrentDirectory = old;
            }
        }
    }
}
