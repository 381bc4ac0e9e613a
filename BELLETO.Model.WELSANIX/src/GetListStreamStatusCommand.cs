/*
 * Requests the status of every stream window. The GET path /api/ListStreamStatus is fixed at
 * construction, and ExCommand deserializes the answer into ListStreamStatusRelay. Its
 * GetChannelStreamStatus then picks out the entries of one screen.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetListStreamStatusCommand : CommandBase<ListStreamStatusRelay>
    {
        public GetListStreamStatusCommand()
            : base(false)
        {
            _cmdString = GenerationJsonString(null);
        }

        public override ListStreamStatusRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }
        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdStreamStatus = new { ListStreamStatus = new { } };
                return GenerationJsonString(cmdStreamStatus);
            }
            else
            {
                return string.Format(
                    "/api/ListStreamStatus");
            }
        }
    }
}
