/*
 * Requests the window count by GET: the constructor leaves _isUsePost false, so
 * GenerationJsonString returns the /api/GetWindowCount path. ExCommand sends that path and parses
 * the reply into GetWindowCountRelay; the null argument is never read.
 */
namespace BELLETO.Model.WELSANIX
{
    public class GetWindowCountCommand : CommandBase<GetWindowCountRelay>
    {
        public GetWindowCountCommand()
            : base(false)
        {
            _cmdString = GenerationJsonString(null);
        }

        public override GetWindowCountRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdKV = new { GetWindowCount = new { } };
                return GenerationJsonString(cmdKV);
            }
            else
            {
                return string.Format(
                    "/api/GetWindowCount");
            }
        }
    }
}
