/*
 * A server session with login info, integer and string handles, a name and read-only connection
 * state. Its login, cancel, logout and cleanup calls each report success as a bool.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIServer
    {
        MLoginInfo LoginInfo { get; set; }

        int Handle { get; set; }
        string HandleString { get; set; }
        string Name { get; set; }
        bool IsConnected { get; }

        bool ServerLogin(MLoginInfo loginInfo);
        bool CancleLogin();
        bool ServerLogout();

        bool ServerCleanUp();
    }
}
