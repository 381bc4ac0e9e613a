using System.Runtime.InteropServices;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// The MD decoders' LAN finder (.\MDSDK\MDFinder.dll): initialised with the SDKs at login
    /// (MServer), searched by MDeviceAssist.SearchDeviceMDN, released at clean-up.
    /// </summary>
    public class MDFinder
    {
        public delegate int FCBDiscoverDeviceMgr(int param, string type, string ip, int port, string version);

        private const string DllImportPath = @".\MDSDK\MDFinder.dll";

        [DllImport(DllImportPath)]
        public static extern int MD_Init();

        [DllImport(DllImportPath)]
        public static extern int MD_UnInit();

        [DllImport(DllImportPath)]
        public static extern int MD_DiscoverDevice(FCBDiscoverDeviceMgr fnDiscover, int param);
    }
}
