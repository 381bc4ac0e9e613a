/*
 * Clears one screen window with a DeleteStream request. The constructor picks POST, so the JSON
 * body branch is what gets built into _cmdString, and the reply is parsed into DeleteStreamRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class DeleteStreamCommand : CommandBase<DeleteStreamRelay>
    {
        public DeleteStreamCommand(string screen, string window) : base(true)
        {
            _cmdString = GenerationJsonString(screen, window);
        }

        public override DeleteStreamRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdDelete = new { DeleteStream = new { screen = param[0], window = param[1] } };
                return GenerationJsonString(cmdDelete);
            }
            else
            {
                // Query form, used only when _isUsePost is false; each value is turned into text
                // and URI-escaped, so an & or = inside it cannot split the query.
                return string.Format(
                    "/api/DeleteStream?screen={0}&windows={1}",
                    System.Uri.EscapeDataString(System.Convert.ToString(param[0])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[1])));
            }
        }

        protected override void CleanData()
        {
            base.CleanData();
        }
    }
}
