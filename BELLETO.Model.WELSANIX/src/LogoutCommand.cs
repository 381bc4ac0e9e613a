/*
 * Logout command, sent by GET with its reply parsed into a LogoutRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class LogoutCommand : CommandBase<LogoutRelay>
    {
        public LogoutCommand(string cmd)
             : base(false)
        {

        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
