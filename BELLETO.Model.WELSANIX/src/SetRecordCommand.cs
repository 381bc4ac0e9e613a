/*
 * Sends a record command to one screen window by GET. Screen, window, command and its argument are
 * fixed into _cmdString at construction, and the reply is parsed as SetRecordRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetRecordCommand : CommandBase<SetRecordRelay>
    {
        public SetRecordCommand(string screen, string window, string command, string param)
            : base(false)
        {
            _cmdString = GenerationJsonString(screen, window, command, param);
        }

        public override SetRecordRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                // The inner property named param holds only the fourth argument, param[3], not the
                // whole array.
                var cmdRecordJson = new { SetRecord = new { screen = param[0], window = param[1], command = param[2], param = param[3] } };
                return GenerationJsonString(cmdRecordJson);
            }
            else
            {
                // Each of the four values is escaped on its own; for example, command "c" with
                // param "a b" yields command=c&param=a%20b.
                return string.Format(
                    "/api/SetRecord?screen={0}&window={1}&command={2}&param={3}",
                    System.Uri.EscapeDataString(System.Convert.ToString(param[0])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[1])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[2])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[3])));
            }
        }
    }
}
