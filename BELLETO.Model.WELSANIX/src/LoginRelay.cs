/*
 * Wraps a LoginRInfo under the Login property of a RelayBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class LoginRelay : RelayBase
    {

        private LoginRInfo _login;
        public LoginRInfo Login
        {
            get => _login;
            set => _login = value;
        }
    }
}
