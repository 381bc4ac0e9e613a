/*
 * Declares P/Invoke bindings to a native device-finder library: an init call taking a multicast
 * IP, server port and device type, a matching Fini teardown, a server-address setter, and a search
 * that reports results through a managed callback along with a caller-chosen context value.
 */
using System.Runtime.InteropServices;

namespace BELLETO.Model.PVGSDK
{
    public class DevFinder
    {
        /// <summary>
        /// If native code calls this after SearchNetServer returns, the caller must keep the
        /// delegate referenced so the garbage collector does not collect it.
        /// </summary>
        public delegate void CallBack_OnSearch(string ip, int port, int devType, int context);

        private const string DllImportPath = @".\MDSDK\DevFinder.dll";

        [DllImport(DllImportPath, EntryPoint = "JALNONOR_DF_Init")]
        public static extern int JALNONOR_DF_Init(string multiIp, int serverPort, int devType);

        [DllImport(DllImportPath, EntryPoint = "JALNONOR_DF_Fini")]
        public static extern int JALNONOR_DF_Fini();

        [DllImport(DllImportPath, EntryPoint = "JALNONOR_DF_SetAsServer")]
        public static extern int JALNONOR_DF_SetAsServer(string ip);

        [DllImport(DllImportPath, EntryPoint = "JALNONOR_DF_SearchNetServer")]
        public static extern int JALNONOR_DF_SearchNetServer(int devType, CallBack_OnSearch fnOnSearch, int context);
    }
}
