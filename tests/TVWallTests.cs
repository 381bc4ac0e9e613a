using System;
using System.IO;
using System.Net;
using System.Windows.Threading;
using System.Xml;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.WELSANIX;
using Xunit;

namespace BELLETO.Tests
{
    // TV wall on the decoders' stand-ins on this machine: 016's decoder service in its
    // example host (stubs/DecoderServiceHost), driven by 009 over Remoting, and its cross-platform
    // service over HTTP; the WELSANIX decoder's
    // HTTP stand-in (stubs/WELSANIX/decoder.py), driven by 008; the platform's own monitors (011).
    public class TVWallTests : IDisposable
    {
        private readonly Hosts _hosts = new Hosts();

        public void Dispose() => _hosts.Dispose();

        /// <summary>The decoder as the client makes it: from the multi-decoder settings, through the SDK the settings name.</summary>
        private MIMultiDecoder Decoder(MDTypes type, int port)
        {
            string path = Path.Combine(_hosts.Dir, "TVWallMultiDecoderInfo.xml");
            var written = new MMultiDecoderDataAssist(path);
            written.MultiDecoderDataList.Add(new MMultiDecoderData { Name = "wall", IPAddress = "127.0.0.1", Port = port, MDType = type, UserName = "admin", Password = "secret" });
            Assert.True(written.SaveData());

            var data = new MMultiDecoderDataAssist(path).MultiDecoderDataList[0];
            object[] param = type == MDTypes.MD880 ? new object[] { data.IPAddress, data.Port } : new object[] { data.IPAddress, data.Port, data.UserName, data.Password };
            return (MIMultiDecoder)CreatorCom.CreateObjectByParam(GlobalManager.DefaultM[type + "AssemblyName"], "MMultiDecoder", param);
        }

        /// <summary>016's example host in a folder of its own, on the given Remoting and cross-platform ports (its settings).</summary>
        private XmlDocument StartDecoderService(int port, int wcfPort, string ready)
        {
            foreach (string file in new[] { "DecoderServiceHost.exe", "Calrolia.DecoderService.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_hosts.Dir, file));
            var config = new XmlDocument();
            string path = Path.Combine(_hosts.Dir, "DecoderServiceHost.exe.config");
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DecoderServiceHost.exe.config"));
            config.SelectSingleNode("//appSettings/add[@key='remotingPort']").Attributes["value"].Value = port.ToString();
            config.SelectSingleNode("//appSettings/add[@key='CrossPlatformPort']").Attributes["value"].Value = wcfPort.ToString();
            config.SelectSingleNode("//baseAddresses/add").Attributes["baseAddress"].Value = "http://localhost:" + wcfPort + "/TvWallControlEx";
            config.Save(path);
            _hosts.Start("mono", "DecoderServiceHost.exe", ready, true);
            config.Load(path);
            return config;
        }

        [Fact]
        public void AScreenOf016IsSplitGetsACameraAndIsClosedThrough009()
        {
            int port = Hosts.FreePort();
            StartDecoderService(port, Hosts.FreePort(), port.ToString());

            var decoder = Decoder(MDTypes.MD880, port);
            Assert.True(decoder.ConnectMultiDecoder());
            Assert.Equal(4, decoder.ChannelCount);
            var channel = decoder.CreateMDChannel(2);
            Assert.Equal(1, channel.ScreenCount);

            channel.ScreenCount = 4;
            Assert.True(Hosts.WaitFor(() => channel.ScreenCount == 4));
            Assert.Equal(1, decoder.CreateMDChannel(1).ScreenCount);
            // A split set on a screen not read before reaches the decoder too.
            decoder.CreateMDChannel(1).ScreenCount = 9;
            Assert.True(Hosts.WaitFor(() => decoder.CreateMDChannel(1).ScreenCount == 9));

            var server = Platform.LoginWithTree();
            try
            {
                var screen = channel.CreateVideoScreen(3);
                Assert.NotNull(screen.OpenEncoder(Platform.Entity("av/gate/1")));
                Assert.True(Hosts.WaitFor(() => { channel.GetVideoScreenInfo(); return screen.ScreenInfo.ChannelName == "av/gate/1"; }));
                Assert.True(string.IsNullOrEmpty(channel.CreateVideoScreen(2).ScreenInfo.ChannelName));

                Assert.True(channel.CloseAllScreen());
                Assert.True(Hosts.WaitFor(() => { channel.GetVideoScreenInfo(); return string.IsNullOrEmpty(screen.ScreenInfo.ChannelName); }));
            }
            finally
            {
                server.ServerLogout();
            }
        }
    

        /// <summary>
        /// 016's cross-platform service (TvWallControlEx, JSON over HTTP) opens at the base address of the host's
        /// settings, and 016 rewrites that to the machine's address and CrossPlatformPort. (Mono reads the settings
        /// once: the rewritten address is the next start's; this start's is the one the test wrote, on localhost.)
        /// </summary>
        [Fact]
        public void The016CrossPlatformServiceAnswersAtTheBaseAddressOfTheHostsSettings()
        {
            int wcfPort = Hosts.FreePort();
            var config = StartDecoderService(Hosts.FreePort(), wcfPort, ":" + wcfPort);
            string rewritten = config.SelectSingleNode("//baseAddresses/add").Attributes["baseAddress"].Value;
            Assert.Matches(@"^http://[0-9.]+:" + wcfPort + "/TvWallControlEx$", rewritten);

            using (var web = new WebClient())
            {
                string address = "http://localhost:" + wcfPort + "/TvWallControlEx/";
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                Assert.Equal("4", web.UploadString(address + "GetDecoderScreenCount", "{}"));
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                Assert.Equal("1", web.UploadString(address + "GetScreenCells", "{\"screenIndex\":2}"));
            }
        }

        /// <summary>The WELSANIX decoder's stand-in, two screens, and 008's multi-decoder for it.</summary>
        private BELLETO.Model.WELSANIX.MMultiDecoder WELSANIXDecoder()
        {
            int port = Hosts.FreePort();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WELSANIX", "decoder.py");
            _hosts.Start("python3", string.Format("\"{0}\" {1} admin secret 2", script, port), "decoder stand-in");
            return (BELLETO.Model.WELSANIX.MMultiDecoder)Decoder(MDTypes.MDNew, port);
        }

        /// <summary>
        /// MMultiDecoder connects through ClientFactory.CreateClientAndConnect, which asks WPF's
        /// Application first (Mono has none): its client is made here as it makes it, with the
        /// decoder's user, and logs in through 008's own TestConnection.
        /// </summary>
        private static MDClient Client(BELLETO.Model.WELSANIX.MMultiDecoder decoder, string password)
        {
            var client = ClientFactory.CreateClientNotConnect(decoder.IPAddress, decoder.Port, Dispatcher.CurrentDispatcher);
            typeof(MDClient).GetProperty("UserName").SetValue(client, decoder.UserName);
            typeof(MDClient).GetProperty("Password").SetValue(client, password);
            ClientFactory.TestConnection(client);
            return client;
        }

        [Fact]
        public void AScreenOfTheWELSANIXDecoderIsSplitAndClosedThrough008()
        {
            var decoder = WELSANIXDecoder();
            Assert.False(Client(decoder, "wrong").IsConnected);
            var client = Client(decoder, decoder.Password);
            Assert.True(client.IsConnected);

            var channel = new MMDChannel(1, client);
            Assert.Equal(1, channel.ScreenCount);
            channel.ScreenCount = 4;
            Assert.Equal(4, channel.ScreenCount);
            Assert.Equal(1, new MMDChannel(0, client).ScreenCount);
            // A split set on a screen not read before reaches the decoder too.
            new MMDChannel(0, client).ScreenCount = 9;
            Assert.Equal(9, new MMDChannel(0, client).ScreenCount);
            Assert.Equal(16, channel.TotleCount);
            Assert.True(channel.CloseAllScreen());
        }
    

        /// <summary>
        /// A camera or recording the decoder refuses (a window the screen's split doesn't have) is not taken
        /// as playing: 008 reads the reply's code and passes on the decoder's message.
        /// </summary>
        [Fact]
        public void ACameraOrRecordingTheWELSANIXDecoderRefusesIsNotTakenAsPlaying()
        {
            var decoder = WELSANIXDecoder();
            var channel = new MMDChannel(1, Client(decoder, decoder.Password));
            Assert.Equal(1, channel.ScreenCount);
            var server = Platform.LoginWithTree();
            try
            {
                var camera = Platform.Entity("av/gate/1");
                Assert.Null(channel.CreateVideoScreen(2).OpenEncoder(camera));
                Assert.Equal("'no window 2 on screen 1'", ErrorMsgCom.GetErrorResourceStr());
                Assert.Null(channel.CreateVideoScreen(3).OpenServerRecord(new MManageServerRecordInfo { RelationEncoder = camera, BeginPlayTime = DateTime.Now.AddHours(-1), EndPlayTime = DateTime.Now }));
            }
            finally
            {
                server.ServerLogout();
            }
        }

        [Fact]
        public void ACameraAndARecordingOfThePlatformPlayOnScreensOfTheWELSANIXDecoderThrough008()
        {
            var decoder = WELSANIXDecoder();
            var client = Client(decoder, decoder.Password);
            var channel = new MMDChannel(1, client);
            Assert.Equal(1, channel.ScreenCount);
            channel.ScreenCount = 4;
            var server = Platform.LoginWithTree();
            try
            {
                var camera = Platform.Entity("av/gate/1");
                var live = channel.CreateVideoScreen(2);
                var record = channel.CreateVideoScreen(3);
                var begin = new DateTime(2026, 12, 1, 8, 0, 0);
                Assert.NotNull(live.OpenEncoder(camera));
                var playback = record.OpenServerRecord(new MManageServerRecordInfo { RelationEncoder = camera, BeginPlayTime = begin, EndPlayTime = begin.AddHours(1) });
                Assert.NotNull(playback);

                // The decoder plays what it was given: the platform's address and user, the camera, the recording's span.
                var streams = client.Execute(new GetListStreamCommand()).GetChannelStream(1);
                var played = Assert.Single(streams, s => s.window == 3);
                Assert.Equal(new object[] { "127.0.0.1", 9000, "admin", "admin123", "av/gate/1", "Gate camera", "2026-12-01 08:00:00.000", "2026-12-01 09:00:00.000" },
                    new object[] { played.ip, played.port, played.username, played.password, played.channel, played.title, played.begintime, played.endtime });
                channel.GetVideoScreenInfo();
                Assert.Equal(StreamType.PVG6_7, live.ScreenInfo.StreamT);
                Assert.Equal("av/gate/1", live.ScreenInfo.ChannelName);
                Assert.Equal(StreamType.PVG6_7_RECORD, record.ScreenInfo.StreamT);
                Assert.InRange(playback.TimePlayCtrl.CurrentPlayTime, begin, begin.AddMinutes(1));
                playback.TimePlayCtrl.IsPlay = false;
                Assert.Equal(2, client.Execute(new GetRecordCommand("1", "3")).GetRecord.status);

                Assert.True(live.StopPlay());
                channel.GetVideoScreenInfo();
                Assert.True(string.IsNullOrEmpty(live.ScreenInfo.ChannelName));
                Assert.Equal("av/gate/1", record.ScreenInfo.ChannelName);

                // The screen's close-all, from a channel that handed out no screens yet, closes what plays on it.
                Assert.True(new MMDChannel(1, client).CloseAllScreen());
                Assert.Empty(client.Execute(new GetListStreamCommand()).GetChannelStream(1));
            }
            finally
            {
                server.ServerLogout();
            }
        }

        [Fact]
        public void ACameraSwitchedToAPlatformMonitorOccupiesItUntilStopped()
        {
            var server = Platform.LoginWithTree();
            try
            {
                // Found by its object name, as a wall screen (013 TVWallScreen) finds its monitor.
                var monitor = Platform.Entity("av/wall/1");
                var screen = (MIDecoderScreen)CreatorCom.CreateObject(Platform.Assembly, "MDecoderScreen");
                screen.Decoder = monitor;
                var video = screen.OpenEncoder(Platform.Entity("av/gate/1"));
                Assert.NotNull(video);
                Assert.Equal(new[] { "av/wall/1" }, GlobalSDKData.EntityA.PVGOccupyedChannel);
                Assert.Null(screen.OpenEncoder(monitor));

                Assert.True(video.StopPlay());
                Assert.Empty(GlobalSDKData.EntityA.PVGOccupyedChannel);
            }
            finally
            {
                server.ServerLogout();
            }
        }
    }
}
