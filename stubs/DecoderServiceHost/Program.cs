/*
 * Example host of 016 Calrolia.DecoderService, standing in for the decoder's own host program (the
 * program on the decoder that shows video on its screens; not part of this project). It starts
 * ServiceController, which serves TvWallControl over .NET Remoting on the port from this program's
 * settings (App.config: remotingPort) and TvWallControlEx over HTTP (system.serviceModel, on
 * CrossPlatformPort), and does the decoder's part plainly: it shows nothing, but
 * takes the commands the clients queue (TvManager) and keeps what they set in DecoderInfo -- each
 * screen's cell count and what plays in each cell -- which the clients read back. Its screens
 * (screenCount) start with one cell each. It prints what it does and stops when its standard input
 * closes.
 */
using System;
using System.Configuration;
using System.Threading;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;

namespace DecoderServiceHost
{
    public static class Program
    {
        private static volatile bool _stopped;

        /// <summary>What the service answers the clients, read here in process.</summary>
        private static readonly TvWallControl Wall = new TvWallControl();

        public static void Main()
        {
            var decoder = DecoderInfo.Instance;
            decoder.ScreenCount = int.Parse(ConfigurationManager.AppSettings["screenCount"]);
            for (int screen = 0; screen < decoder.ScreenCount; screen++)
                if (Wall.GetScreenCells(screen) == 0) decoder.SetCellCount(screen, 1);
            ServiceController.OnMessage += (message, level) => Console.WriteLine(message);
            ServiceController.Start();
            var commands = new Thread(TakeCommands);
            commands.Start();
            Console.In.ReadToEnd();
            _stopped = true;
            commands.Join();
            ServiceController.Stop();
        }

        private static void TakeCommands()
        {
            while (!_stopped)
            {
                object command = TvManager.DeQueueCmd();
                if (command is Screen screen) Take(screen);
                else if (command is VideoCell cell) Take(cell);
                else Thread.Sleep(50);
            }
        }

        private static void Take(Screen screen)
        {
            var decoder = DecoderInfo.Instance;
            if (screen.OperType == Screen.ScreenOperType.SetCellCount)
                decoder.SetCellCount(screen.ScreenIndex, screen.CellCount);
            else if (screen.OperType == Screen.ScreenOperType.StopAll)
                foreach (var cell in Wall.GetScreenObjectDataList(new[] { screen.ScreenIndex })[0].CellObjectDataList)
                    decoder.SetCellPlayData(screen.ScreenIndex, cell.CellIndex, CellObjectData.SourceServerType.Unknown, "", 0, "", "");
            Console.WriteLine("screen {0}: {1} {2}", screen.ScreenIndex, screen.OperType, screen.CellCount);
        }

        private static void Take(VideoCell cell)
        {
            var decoder = DecoderInfo.Instance;
            bool plays = cell.OperType == VideoCell.VideoOperType.Play || cell.OperType == VideoCell.VideoOperType.Playback;
            var source = plays && cell.AvObjectList != null && cell.AvObjectList.Count > 0 ? cell.AvObjectList[0] : null;
            if (source != null)
                decoder.SetCellPlayData(cell.DecodreIndex, cell.CellIndex, CellObjectData.SourceServerType.PvgServer,
                    source.PvgIpAddress, source.PvgPort, source.AvName, source.Description);
            else if (cell.OperType == VideoCell.VideoOperType.Stop || cell.OperType == VideoCell.VideoOperType.StopPlayback)
                decoder.SetCellPlayData(cell.DecodreIndex, cell.CellIndex, CellObjectData.SourceServerType.Unknown, "", 0, "", "");
            Console.WriteLine("screen {0} cell {1}: {2} {3}", cell.DecodreIndex, cell.CellIndex, cell.OperType, source == null ? "" : source.AvName);
        }
    }
}
