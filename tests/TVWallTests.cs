using System;
using System.IO;
using System.Windows.Threading;
using System.Xml;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.WELSANIX;
using Xunit;

namespace BELLETO.Tests
{
    // TV wall (jobs 55-57) on the decoders' stand-ins on 127.0.0.1: 016's decoder service in its
    // example host (stubs/DecoderServiceHost), driven by 009 over Remoting; the WELSANIX decoder's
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

        [Fact]
        public void AScreenOf016IsSplitGetsACameraAndIsClosedThrough009()
        {
            int port = Hosts.FreePort();
            foreach (string file in new[] { "DecoderServiceHost.exe", "Calrolia.DecoderService.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_hosts.Dir, file));
            var config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DecoderServiceHost.exe.config"));
            config.SelectSingleNode("//appSettings/add[@key='remotingPort']").Attributes["value"].Value = port.ToString();
            config.Save(Path.Combine(_hosts.Dir, "DecoderServiceHost.exe.config"));
            _hosts.Start("mono", "DecoderServiceHost.exe", port.ToString(), true);

            var decoder = Decoder(MDTypes.MD880, port);
            Assert.True(decoder.ConnectMultiDecoder());
            Assert.Equal(4, decoder.ChannelCount);
            var channel = decoder.CreateMDChannel(2);
            Assert.Equal(1, channel.ScreenCount);

            channel.ScreenCount = 4;
            Assert.True(Hosts.WaitFor(() => channel.ScreenCount == 4));
            Assert.Equal(1, decoder.CreateMDChannel(1).ScreenCount);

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
    

        [Fact]
        public void AScreenOfTheWELSANIXDecoderIsSplitAndClosedThrough008()
        {
            int port = Hosts.FreePort();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WELSANIX", "decoder.py");
            _hosts.Start("python3", string.Format("\"{0}\" {1} admin secret 2", script, port), "decoder stand-in");
            var decoder = (BELLETO.Model.WELSANIX.MMultiDecoder)Decoder(MDTypes.MDNew, port);

            // MMultiDecoder connects through ClientFactory.CreateClientAndConnect, which asks WPF's
            // Application first (Mono has none): its client is made here as it makes it, with the
            // decoder's user, and logs in through 008's own TestConnection.
            var client = ClientFactory.CreateClientNotConnect(decoder.IPAddress, decoder.Port, Dispatcher.CurrentDispatcher);
            typeof(MDClient).GetProperty("UserName").SetValue(client, decoder.UserName);
            typeof(MDClient).GetProperty("Password").SetValue(client, "wrong");
            ClientFactory.TestConnection(client);
            Assert.False(client.IsConnected);
            typeof(MDClient).GetProperty("Password").SetValue(client, decoder.Password);
            ClientFactory.TestConnection(client);
            Assert.True(client.IsConnected);

            var channel = new MMDChannel(1, client);
            Assert.Equal(1, channel.ScreenCount);
            channel.ScreenCount = 4;
            Assert.Equal(4, channel.ScreenCount);
            Assert.Equal(1, new MMDChannel(0, client).ScreenCount);
            Assert.Equal(16, channel.TotleCount);
            Assert.True(channel.CloseAllScreen());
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
