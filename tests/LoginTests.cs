using System;
using System.IO;
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    // Finger-vein login. 013's LoginOperator (the 指静脉登录 check box's capture loop) and LoginInfo hold
    // WPF types, which Mono can't load: the job is followed here through what they call, the reader's
    // SDK class (011 FingerVeinImg, over the reader stand-in) and the login (011 MServer, against the
    // platform stand-in), with the finger placed on the reader as the file beside it.
    public class LoginTests : IDisposable
    {
        private readonly string _finger = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "finger.img");

        // The finger enrolled for "guard" in np_platform.txt.
        private static readonly byte[] GuardFinger = Enumerable.Range(0, 32)
            .Select(i => Convert.ToByte("5a3ce1077fb2904c18d6a35e0b71c9f2446e8d1a3b95f07c62e4a8101dcb5f93".Substring(2 * i, 2), 16)).ToArray();

        public void Dispose()
        {
            File.Delete(_finger);
            GlobalSDKData.LoginTypeIsZJM = false;
        }

        /// <summary>What LoginOperator's capture does once 指静脉登录 is checked: opens the reader, grabs, and
        /// takes an image whose quality check passes (else it grabs again).</summary>
        private static byte[] CaptureFinger(MIFingerVeinImg reader)
        {
            Assert.True(reader.OpenFingerDev(0, IntPtr.Zero));
            reader.SetLED(FingerColor.COLOR_GREEN, true);
            var img = new byte[524288];
            int length = img.Length;
            bool placed = reader.GrabFingerData(img, ref length) && reader.FingerDataQulity(img, length) <= 0;
            reader.CloseFingerDev();
            return placed ? img : null;
        }

        /// <summary>LoginInfo.LoginServer with the captured finger (TestInfoByZJM empties the name).</summary>
        private static MIServer Login(byte[] finger)
        {
            var server = (MIServer)CreatorCom.CreateObject(Platform.Assembly, "MServer");
            var info = new MLoginInfo { ServerIP = "127.0.0.1", ServerPort = 9000, UserName = "", UserPassword = "", UserFingerImg = finger };
            return server.ServerLogin(info) ? server : null;
        }

        [Fact]
        public void AFingerOnTheReaderLogsInTheUserItIsEnrolledFor_OneEnrolledForNobodyIsRefused()
        {
            var reader = (MIFingerVeinImg)CreatorCom.CreateObject(Platform.Assembly, "FingerVeinImg");
            GlobalSDKData.LoginTypeIsZJM = true;

            Assert.Null(CaptureFinger(reader));
            File.WriteAllBytes(_finger, new byte[32]);
            Assert.Null(CaptureFinger(reader));
            File.WriteAllBytes(_finger, GuardFinger);
            var server = Login(CaptureFinger(reader));
            Assert.NotNull(server);
            Assert.True(server.IsConnected);
            Assert.True(server.ServerLogout());

            File.WriteAllBytes(_finger, GuardFinger.Reverse().ToArray());
            Assert.Null(Login(CaptureFinger(reader)));
        }
    }
}
