using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using Xunit;

namespace BELLETO.Tests
{
    // 016: the decoder's TV-wall service: commands queued for the decoder, and its screen/cell bookkeeping.
    public class DecoderServiceTests
    {
        private static TvWallControl FreshDecoder()
        {
            DecoderInfo.Instance = new DecoderInfo();
            while (TvManager.DeQueueCmd() != null) { }
            return new TvWallControl();
        }

        [Fact]
        public void CommandsFromTheClientAreQueuedForTheDecoderInOrder()
        {
            var wall = FreshDecoder();
            var cell = new VideoCell { CellIndex = 2, OperType = VideoCell.VideoOperType.Play };
            var screen = new Screen { ScreenIndex = 1, CellCount = 4, OperType = Screen.ScreenOperType.SetCellCount };
            wall.ExecuteVideoCellCmd(cell);
            wall.ExecuteScreenCmd(screen);

            Assert.Same(cell, TvManager.DeQueueCmd());
            Assert.Same(screen, TvManager.DeQueueCmd());
            Assert.Null(TvManager.DeQueueCmd());
        }

        [Fact]
        public void CommandObjectsCrossTheRemotingChannel()
        {
            var cell = new VideoCell { DecodreIndex = 1, CellIndex = 3, OperType = VideoCell.VideoOperType.Playback, StartTime = "2020-01-01 08:00:00.000" };
            cell.AvObjectList.Add(new AvObject("127.0.0.1", 9000, "admin", "pw", "cam 1", 0, "door") { vodType = 2 });
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, cell);
            stream.Position = 0;

            var copy = (VideoCell)formatter.Deserialize(stream);
            Assert.Equal(VideoCell.VideoOperType.Playback, copy.OperType);
            Assert.Equal(3, copy.CellIndex);
            Assert.Equal("cam 1", copy.AvObjectList[0].AvName);
            Assert.Equal(2, copy.AvObjectList[0].vodType);
        }

        [Fact]
        public void TheDecoderKnowsWhatPlaysInWhichCell()
        {
            var wall = FreshDecoder();
            var info = DecoderInfo.Instance;
            info.SetCellCount(0, 4);
            info.SetCellPlayData(0, 1, CellObjectData.SourceServerType.PvgServer, "127.0.0.1", 9000, "cam 1", "door");
            info.SetCellPlayData(0, 1, CellObjectData.SourceServerType.PvgServer, "127.0.0.1", 9000, "cam 2", "gate");
            info.SetCellPlayData(0, 2, CellObjectData.SourceServerType.RmpServer, "127.0.0.1", 9100, "lane", "");
            info.SetSingleCell(0, 1, true);

            Assert.Equal(4, wall.GetScreenCells(0));
            Assert.Equal(0, wall.GetScreenCells(5));
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 0, "127.0.0.1", 9000, "cam 2"));
            Assert.False(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 0, "127.0.0.1", 9000, "cam 1"));
            Assert.False(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.PvgServer, 1, "127.0.0.1", 9000, "cam 2"));
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.RmpServer, "127.0.0.1", 9100, "lane"));
            Assert.True(wall.IsExistsByObjectChannel(CellObjectData.SourceServerType.Unknown, "x", 0, "y"));

            var screen = wall.GetScreenInfoList(new[] { 0 })[0];
            Assert.True(screen.IsSingleCell);
            Assert.Equal(1, screen.SingleCellIndex);
            var cell = Assert.Single(screen.CellInfoList);   // the checkpoint camera cell is left out
            Assert.Equal("cam 2", cell.AvName);
        }

        [Fact]
        public void TheDecoderStateIsSavedAndReadBack()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                FreshDecoder();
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
