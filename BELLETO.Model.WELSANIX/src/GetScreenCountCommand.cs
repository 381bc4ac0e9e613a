/*
 * Requests the screen count. Unlike the other parameterless queries here, it is built for POST. So
 * _cmdString holds the serialized GetScreenCount object rather than a URL path, and the reply
 * becomes GetScreenCountRelay.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetScreenCountCommand : CommandBase<GetScreenCountRelay>
    {
        public GetScreenCountCommand()
            : base(true)
        {
            _cmdString = GenerationJsonString(null);
        }

        public override GetScreenCountRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdKV = new { GetScreenCount = new { } };
                return GenerationJsonString(cmdKV);
            }
            else
            {
                return string.Format(
                    "/api/GetScreenCount");
            }
        }
    }
}
