/*
 * Fetches record information for one screen window, returned as a GetRecordRelay carrying speed,
 * status and attime. The constructor selects GET, so the query-string branch is built once and
 * cached in _cmdString.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetRecordCommand : CommandBase<GetRecordRelay>
    {
        public GetRecordCommand(string screen, string window) : base(false)
        {
            _cmdString = GenerationJsonString(screen, window);
        }

        public override GetRecordRelay ExCommand(MDHttpResponse mdResponse)
        {
            return base.ExCommand(mdResponse);
        }

        protected override string GenerationJsonString(params object[] param)
        {
            if (_isUsePost)
            {
                var cmdRecord = new { GetRecord = new { screen = param[0], window = param[1] } };
                return GenerationJsonString(cmdRecord);
            }
            else
            {
                // Screen and window are turned into text and URI-escaped; for example, screen "1"
                // and window "2" give /api/GetRecord?screen=1&window=2.
                return string.Format(
                    "/api/GetRecord?screen={0}&window={1}",
                    System.Uri.EscapeDataString(System.Convert.ToString(param[0])),
                    System.Uri.EscapeDataString(System.Convert.ToString(param[1])));
            }
        }
    }
}
