
/*
 * Holds a host server and its user data, with an init call and an add call.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIUserDataAssist
    {
        MIServer HostServer { get; set; }
        MIUserData UserData { get; set; }
        void InitUserData();
        void AddUserData();
    }
}
