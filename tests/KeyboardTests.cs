using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.OtherSDK;
using Xunit;

namespace BELLETO.Tests
{
    // The serial PTZ keyboard (job 82, 010): a pseudo-terminal pair from socat stands for its COM port;
    // the test types the keyboard's frames at the other end, and the PTZ commands they cause reach the
    // camera on the video platform's stand-in.
    public class KeyboardTests
    {
        /// <summary>Mono's SerialPort never raises DataReceived: it is raised here, as .NET's does, while bytes wait.</summary>
        private static void RaiseDataReceived(SerialPort port)
        {
            if (port.BytesToRead > 0)
                typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null)
                    .Invoke(port, new object[] { null });
        }

        private static bool Turned(SerialPort port, int cmd, int param)
        {
            return Hosts.WaitFor(() =>
            {
                RaiseDataReceived(port);
                Platform.NP_STANDIN_LastPtz("av/gate/1", out int lastCmd, out int lastParam);
                return lastCmd == cmd && lastParam == param;
            });
        }

        [Fact]
        public void FramesFromTheKeyboardTurnTheCameraOfTheSelectedWindow()
        {
            using var hosts = new Hosts();
            string keyboardEnd = Path.Combine(hosts.Dir, "keyboard"), comPort = Path.Combine(hosts.Dir, "com");
            hosts.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", keyboardEnd, comPort), null);
            Assert.True(Hosts.WaitFor(() => File.Exists(keyboardEnd) && File.Exists(comPort)));
            var server = Platform.LoginWithTree();
            var keyboard = GlobalSDKData.KeyboardA;
            string oldPort = GlobalManager.ParamM["Keyboard_com"];
            GlobalManager.ParamM["Keyboard_com"] = comPort;
            try
            {
                // As the client does: the keyboard drives the camera of the selected video window.
                keyboard.RelationEncoder = Platform.Entity("av/gate/1");
                keyboard.StartControl();
                var port = (SerialPort)typeof(MKeyboardControl).GetField("ser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
                Assert.True(port.IsOpen);

                using (var typing = new FileStream(keyboardEnd, FileMode.Open, FileAccess.Write))
                {
                    foreach (string frame in new[] { "K,97,002,00\r", "K,98,003,00\r" })
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(frame);
                        typing.Write(bytes, 0, bytes.Length);
                        typing.Flush();
                        Assert.True(frame.Contains(",97,") ? Turned(port, 4, 6) : Turned(port, 2, 9));
                    }
                }
            }
            finally
            {
                keyboard.StopControl();
                GlobalManager.ParamM["Keyboard_com"] = oldPort;
                server.ServerLogout();
            }
        }
    }
}
