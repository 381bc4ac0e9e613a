/*
 * Exercises the UDP signalling between video-share nodes on loopback. MSignalingControl listens on
 * the port held in GlobalManager.ParamM["LocalPort"] and passes each accepted message, with the
 * node it matched, to ReceiveAction. Each test takes a free port by binding a probe UdpClient to
 * port 0 and releasing it, then writes that port into the global setting. The finally block puts
 * back the old value, since the setting is shared by the whole process. Delivery runs on another
 * thread, so the received list is locked on both sides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.VideoShare;
using Xunit;

namespace BELLETO.Tests
{
    public class VideoShareTests
    {
        [Fact]
        public void ASignalOnTheLocalPortReachesEveryCheckedLowerNodeWhoseTimeHolds()
        {
            int port;
            // Port 0 lets the OS pick a free port; disposing the probe frees it for the listener.
            using (var probe = new UdpClient(0))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            string oldPort = GlobalManager.ParamM["LocalPort"];
            GlobalManager.ParamM["LocalPort"] = port.ToString();
            var always = new MNodeInfo { Name = "always", Type = NodeType.Lower, IsCheck = true };
            var otherDay = new MNodeInfo { Name = "other day", Type = NodeType.Lower, IsCheck = true };
            // This node's time condition is a single day two days ago, so the current time fails
            // it.
            otherDay.DateTimeA.DateUnitType = DateUnitTypes.ByOneDay;
            otherDay.DateTimeA.OneDayA.OneDay = DateTime.Now.AddDays(-2);
            // Only the first node is checked, of the lower type and without a time limit. The
            // others each fail one condition: the day, the check, or the type.
            var nodes = new List<MNodeInfo>
            {
                always, otherDay,
                new MNodeInfo { Name = "unchecked", Type = NodeType.Lower, IsCheck = false },
                new MNodeInfo { Name = "superior", Type = NodeType.Superior, IsCheck = true }
            };
            var received = new List<Tuple<string, MNodeInfo>>();
            var signalling = new MSignalingControl();
            signalling.ReceiveAction += (xml, node) => { lock (received) received.Add(Tuple.Create(xml, node)); };
            try
            {
                signalling.StartReceive(nodes);
                const string xml = "<Message><Command>VIDEOSHARE_REQ</Command></Message>";
                // The packet is 16 header bytes followed by the UTF-8 XML. The header starts with
                // the ASCII text HBS$, and its other 12 bytes stay zero.
                var packet = new byte[16].Concat(Encoding.UTF8.GetBytes(xml)).ToArray();
                Encoding.ASCII.GetBytes("HBS$").CopyTo(packet, 0);
                using (var sender = new UdpClient())
                {
                    // Sends until something arrives, up to 50 tries 100 ms apart. This covers a
                    // listener that is not yet bound, or a dropped datagram.
                    for (int i = 0; i < 50 && received.Count == 0; i++)
                    {
                        sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));
                        Thread.Sleep(100);
                    }
                }
                // Gives late deliveries time to arrive, so the checks below see every node
                // reached.
                Thread.Sleep(200);

                lock (received)
                {
                    Assert.NotEmpty(received);
                    // Assert.Same compares by reference: every delivery names the first node
                    // object and no excluded node.
                    Assert.All(received, r => Assert.Same(always, r.Item2));
                    Assert.Equal(xml, received[0].Item1);
                }
            }
            finally
            {
                signalling.Dispose();
                GlobalManager.ParamM["LocalPort"] = oldPort;
            }
        }
    

        [Fact]
        public void ACameraSharedByOneNodeIsSignalledToItsSuperiorNodeOnLoopback()
        {
            int port;
            using (var probe = new UdpClient(0))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // Each node's settings: the superior's address for the sending node, the lower node for the receiving one.
            string path = Path.Combine(Path.GetTempPath(), "nodes-" + Guid.NewGuid().ToString("N") + ".xml");
            // The nodes are saved through MNodeInfoAssist and read back from the file, so the list
            // used below has been through its save and load.
            var written = new MNodeInfoAssist(path);
            // The superior's address carries the test port, so the lower side sends to the local
            // listener.
            written.NodeInfoList.Add(new MNodeInfo { Name = "superior", Ip = "127.0.0.1:" + port, Type = NodeType.Superior, IsCheck = true });
            written.NodeInfoList.Add(new MNodeInfo { Name = "lower", Ip = "127.0.0.1", Type = NodeType.Lower, IsCheck = true });
            Assert.True(written.SaveData());
            var nodes = new MNodeInfoAssist(path).NodeInfoList;
            File.Delete(path);
            string oldPort = GlobalManager.ParamM["LocalPort"];
            GlobalManager.ParamM["LocalPort"] = port.ToString();
            // Entities need a logged-in session; it is logged out in finally.
            var server = Platform.LoginWithTree();
            var received = new List<Tuple<string, MNodeInfo>>();
            var superior = new MSignalingControl();
            var lower = new MSignalingControl();
            superior.ReceiveAction += (xml, node) => { lock (received) received.Add(Tuple.Create(xml, node)); };
            try
            {
                superior.StartReceive(nodes);
                // Gives the listener time to start before the first send.
                Thread.Sleep(200);
                // The gate camera is sent once before the loop; the checks below expect
                // received[0] to be the shared camera's message.
                lower.SendMessage(Platform.Entity("av/gate/1"), nodes);
                for (int i = 0; i < 50 && received.Count == 0; i++)
                {
                    lower.SendMessage(Platform.Entity("av/share/13010000001310000003"), nodes);
                    Thread.Sleep(100);
                }

                lock (received)
                {
                    Assert.NotEmpty(received);
                    // Every received message is paired with the node named "lower".
                    Assert.All(received, r => Assert.Equal("lower", r.Item2.Name));
                    var message = new XmlDocument();
                    message.LoadXml(received[0].Item1);
                    Assert.Equal("VIDEOSHARE_REQ", message.SelectSingleNode("/Message/Command").InnerText);
                    // The request carries the camera's ID, its name and the logged-in user's name.
                    Assert.Equal("13010000001310000003", message.SelectSingleNode("/Message/Params/DeviceID").InnerText);
                    Assert.Equal("Shared camera", message.SelectSingleNode("/Message/Params/Name").InnerText);
                    Assert.Equal("admin", message.SelectSingleNode("/Message/Params/LocalUserName").InnerText);
                }
            }
            finally
            {
                superior.Dispose();
                lower.Dispose();
                server.ServerLogout();
                GlobalManager.ParamM["LocalPort"] = oldPort;
            }
        }
    }
}
