/*
 * Asks the device for its stream list. It is built for GET, so the request is just the
 * /api/ListStream path. The reply fills ListStreamRelay, whose GetChannelStream then filters the
 * list per screen.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetListStreamCommand : CommandBase<ListStreamRelay>
    {
        public GetListStreamCommand()
            : base(false)
        {
            _cmdString = GenerationJsonString(null);
        }

        public override ListStreamRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }
        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdStream = new { ListStream = new { } };
                return GenerationJsonString(cmdStream);
            }
            else
            {
                return string.Format(
                    "/api/ListStream");
            }
        }
    }
}
