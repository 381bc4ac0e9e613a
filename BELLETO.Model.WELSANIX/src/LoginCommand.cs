/*
 * Logs in with a user name and password by GET. The credentials are put into the query string of
 * _cmdString at construction, and the reply is read as LoginRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class LoginCommand : CommandBase<LoginRelay>
    {
        public LoginCommand(string userName, string password) : base(false)
        {
            _cmdString = GenerationJsonString(userName, password);
        }

        public override LoginRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdLogin = new { Login = new { username = param[0], password = param[1] } };
                return GenerationJsonString(cmdLogin);
            }
            else
            {
                // Both values are URI-escaped, so a password such as a&b becomes a%26b and cannot
                // add an extra query parameter.
                return string.Format(
                    "/api/Login?username={0}&password={1}",
                    System.Uri.EscapeDataString(System.Convert.ToString(param[0])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[1])));
            }
        }
    }
}
