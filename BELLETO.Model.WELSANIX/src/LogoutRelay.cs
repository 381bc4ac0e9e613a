/*
 * Wraps a reply under Logout, typed as LoginRInfo, like LoginRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class LogoutRelay : RelayBase
    {
        private LoginRInfo _logout;
        public LoginRInfo Logout
        {
            get => _logout;
            set => _logout = value;
        }
    }
}
