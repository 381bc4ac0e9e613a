/*
 * Sends a caller-built ListOutput command string unchanged by GET and parses the answer into a
 * ListOutputRelay of outputs.
 */
using BELLETO.Model.ISDK;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class GetListOutputCommand : CommandBase<ListOutputRelay>
    {
        public GetListOutputCommand(string cmd) : base(cmd, "ListOutput")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
