/*
 * Requests the current screen layouts. The constructor fixes GET, so the command string is the
 * bare /api/GetLayout path, and the reply becomes a GetLayoutRelay. Passing null is harmless
 * because neither branch reads param.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetLayoutCommand : CommandBase<GetLayoutRelay>
    {
        public GetLayoutCommand()
            : base(false)
        {
            _cmdString = GenerationJsonString(null);
        }

        public override GetLayoutRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }
        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdLayout = new { GetLayout = new { } };
                return GenerationJsonString(cmdLayout);
            }
            else
            {
                return string.Format(
                    "/api/GetLayout");
            }
        }
    }
}
