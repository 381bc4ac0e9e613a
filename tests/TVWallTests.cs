using System;
using System.IO;
using System.Xml;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    // TV wall (jobs 55-57) on the decoders' stand-ins on 127.0.0.1: 016's decoder service in its
    // example host (stubs/DecoderServiceHost), driven by 009 over Remoting.
    public class TVWallTests : IDisposable
    {
        private readonly Hosts _hosts = new Hosts();

        public void Dispose() => _hosts.Dispose();

        /// <summary>The decoder as the client makes it: from the multi-decoder settings, through the SDK the settings name.</summary>
        private MIMultiDecoder Decoder(MDTypes type, int port)
        {
            string path = Path.Combine(_hosts.Dir, "TVWallMultiDecoderInfo.xml");
            var written = new MMultiDecoderDataAssist(path);
            written.MultiDecoderDataList.Add(new MMultiDecoderData { Name = "wall", IPAddress = "127.0.0.1", Port = port, MDType = type });
            Assert.True(written.SaveData());

            var data = new MMultiDecoderDataAssist(path).MultiDecoderDataList[0];
            return (MIMultiDecoder)CreatorCom.CreateObjectByParam(GlobalManager.DefaultM[type + "AssemblyName"], "MMultiDecoder", data.IPAddress, data.Port);
        }

        [Fact]
        public void AScreenOf016IsSplitAndClosedThrough009()
        {
            int port = Hosts.FreePort();
            foreach (string file in new[] { "DecoderServiceHost.exe", "Calrolia.DecoderService.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_hosts.Dir, file));
            var config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DecoderServiceHost.exe.config"));
            config.SelectSingleNode("//appSettings/add[@key='remotingPort']").Attributes["value"].Value = port.ToString();
            config.Save(Path.Combine(_hosts.Dir, "DecoderServiceHost.exe.config"));
            _hosts.Start("mono", "DecoderServiceHost.exe", port.ToString());

            var decoder = Decoder(MDTypes.MD880, port);
            Assert.True(decoder.ConnectMultiDecoder());
            Assert.Equal(4, decoder.ChannelCount);
            var channel = decoder.CreateMDChannel(2);
            Assert.Equal(1, channel.ScreenCount);

            channel.ScreenCount = 4;
            Assert.True(Hosts.WaitFor(() => channel.ScreenCount == 4));
            Assert.Equal(1, decoder.CreateMDChannel(1).ScreenCount);

            Assert.True(channel.CloseAllScreen());
        }
    }
}
