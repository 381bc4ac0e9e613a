/*
 * Changes the layout of one screen by GET, placing screen and layout into the /api/SetLayout query
 * at construction; the reply becomes SetLayoutRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetLayoutCommand : CommandBase<SetLayoutRelay>
    {
        public SetLayoutCommand(string screen, string layout) : base(false)
        {
            _cmdString = GenerationJsonString(screen, layout);
        }

        public override SetLayoutRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdLayout = new { SetLayout = new { screen = param[0], layout = param[1] } };
                return GenerationJsonString(cmdLayout);
            }
            else
            {
                // Values are escaped, so screen "1" and layout "2x2" give
                // /api/SetLayout?screen=1&layout=2x2, the same grid names that
                // GetMaxWindowCountWithChannel reads.
                return string.Format(
                    "/api/SetLayout?screen={0}&layout={1}",
                    System.Uri.EscapeDataString(System.Convert.ToString(param[0])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[1])));
            }
        }
    }
}
