using System;
using System.IO;
using System.Runtime.InteropServices;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// The video platform as the tests meet it: its stand-in (stubs/PVGSDK, loaded by 011 in process)
    /// and a login as the client makes one, to the address of the login settings the test writes.
    /// </summary>
    internal static class Platform
    {
        /// <summary>The SDK assembly the settings name (DefaultData.ini), as the client's GlobalVMData reads it.</summary>
        public static string Assembly => GlobalManager.DefaultM[GlobalManager.ConfigM["PVGType", "PVG6.7"] + "AssemblyName"];

        /// <summary>
        /// Writes the login settings (ConfigSave\LoginInfo.xml's form) for this machine's platform, reads them
        /// back and logs in with them as LoginInfo.LoginServer does; on success the SDK objects are made.
        /// </summary>
        public static MIServer Login(string user, string password)
        {
            string path = Path.Combine(Path.GetTempPath(), "login-" + Guid.NewGuid().ToString("N") + ".xml");
            var written = new MLoginDataAssist(path);
            written.LoginDataList.Add(new MLoginData { ServerIP = "127.0.0.1", ServerPort = 9000, AccountList = { new MAccount { UserName = user, UserPassword = password } } });
            Assert.True(written.SaveData());

            var data = new MLoginDataAssist(path).LoginDataList[0];
            File.Delete(path);
            var server = (MIServer)CreatorCom.CreateObject(Assembly, "MServer");
            var info = new MLoginInfo { ServerIP = data.ServerIP, ServerPort = data.ServerPort, UserName = data.AccountList[0].UserName, UserPassword = data.AccountList[0].UserPassword };
            if (!server.ServerLogin(info))
                return null;
            GlobalSDKData.InitSDKObject(Assembly, server);
            return server;
        }

        /// <summary>Logs in as the administrator and loads the device tree, as the client does after a login.</summary>
        public static MIServer LoginWithTree()
        {
            var server = Login("admin", "admin123");
            Assert.NotNull(server);
            Assert.True(GlobalSDKData.EntityA.InitEntitys(EntityTreeTypes.PVG));
            return server;
        }

        public static MIEntity Entity(string objName) => GlobalSDKData.EntityA.GetEntityByObj(objName);

        /// <summary>For the tests: the platform raises an event (np_netsdk.c).</summary>
        [DllImport("PVGSDK/libnp_netsdk.so")]
        public static extern int NP_STANDIN_RaiseEvent(string objName, int eventType, int status, string msg);

        /// <summary>For the tests: how many PTZ commands a camera took, and the last (np_netsdk.c).</summary>
        [DllImport("PVGSDK/libnp_netsdk.so")]
        public static extern int NP_STANDIN_LastPtz(string avPath, out int cmd, out int param);
    }

    /// <summary>
    /// A test class's session on the platform (set by its tests), logged out when each test ends, and,
    /// when a name is given, a folder of its own in the temporary folder, deleted then.
    /// </summary>
    public abstract class PlatformSession : IDisposable
    {
        protected readonly string _dir;
        protected MIServer _server;

        protected PlatformSession(string dirName = null)
        {
            if (dirName != null)
                _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), dirName + "-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose()
        {
            if (_server != null) _server.ServerLogout();
            if (_dir != null) Directory.Delete(_dir, true);
        }
    }
}
