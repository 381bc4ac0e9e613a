using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.OtherSDK;
using Xunit;

namespace BELLETO.Tests
{
    // The serial PTZ keyboard (010): a pseudo-terminal pair from socat stands for its COM port;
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

        /// <summary>A pseudo-terminal pair: the keyboard's end and the COM port's end.</summary>
        private static void PtyPair(Hosts hosts, string name, out string keyboardEnd, out string comPort)
        {
            keyboardEnd = Path.Combine(hosts.Dir, name + "-keyboard");
            comPort = Path.Combine(hosts.Dir, name + "-com");
            hosts.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", keyboardEnd, comPort), null);
            string keyboard = keyboardEnd, com = comPort;
            Assert.True(Hosts.WaitFor(() => File.Exists(keyboard) && File.Exists(com)));
        }

        private static SerialPort Port(MIKeyboardControl keyboard)
        {
            return (SerialPort)typeof(MKeyboardControl).GetField("ser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
        }

        [Fact]
        public void FramesFromTheKeyboardTurnTheCameraOfTheSelectedWindow()
        {
            using var hosts = new Hosts();
            PtyPair(hosts, "a", out string keyboardEnd, out string comPort);
            var server = Platform.LoginWithTree();
            var keyboard = GlobalSDKData.KeyboardA;
            string oldPort = GlobalManager.ParamM["Keyboard_com"];
            GlobalManager.ParamM["Keyboard_com"] = comPort;
            try
            {
                // As the client does: the keyboard drives the camera of the selected video window.
                keyboard.RelationEncoder = Platform.Entity("av/gate/1");
                keyboard.StartControl();
                var port = Port(keyboard);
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

        /// <summary>
        /// The options dialog's OK saves the keyboard page (AdvancedOperator → KeyboardOperator.ExOKCommand: the port,
        /// the rate, the data bits, the parity as its index among COMParity's names, the stop bits) and starts the
        /// keyboard again: the port it had is closed, the saved one opened with the saved line settings.
        /// </summary>
        [Fact]
        public void KeyboardSettingsSavedInTheOptionsMoveTheKeyboardToTheirPort()
        {
            using var hosts = new Hosts();
            PtyPair(hosts, "old", out _, out string oldCom);
            PtyPair(hosts, "new", out string keyboardEnd, out string newCom);
            var server = Platform.LoginWithTree();
            var keyboard = GlobalSDKData.KeyboardA;
            var settings = new[] { "Keyboard_com", "Keyboard_rate", "Keyboard_databit", "Keyboard_parity", "Keyboard_stopbit" };
            var old = settings.Select(key => GlobalManager.ParamM[key]).ToArray();
            try
            {
                GlobalManager.ParamM["Keyboard_com"] = oldCom;
                keyboard.StartControl();
                var oldPort = Port(keyboard);
                Assert.True(oldPort.IsOpen);
                keyboard.RelationEncoder = Platform.Entity("av/gate/1");

                var saved = new[] { newCom, "19200", "8", "0", "2" };
                for (int i = 0; i < settings.Length; i++)
                    GlobalManager.ParamM[settings[i]] = saved[i];
                keyboard.StartControl();

                var port = Port(keyboard);
                Assert.False(oldPort.IsOpen);
                Assert.True(port.IsOpen);
                Assert.Equal(newCom, port.PortName);
                Assert.Equal(19200, port.BaudRate);
                Assert.Equal(8, port.DataBits);
                Assert.Equal(Parity.None, port.Parity);
                Assert.Equal(StopBits.Two, port.StopBits);
                using (var typing = new FileStream(keyboardEnd, FileMode.Open, FileAccess.Write))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes("K,99,004,00\r");
                    typing.Write(bytes, 0, bytes.Length);
                    typing.Flush();
                    Assert.True(Turned(port, 6, 12));
                }
            }
            finally
            {
                keyboard.StopControl();
                for (int i = 0; i < settings.Length; i++)
                    GlobalManager.ParamM[settings[i]] = old[i];
                server.ServerLogout();
            }
        }
    }
}
