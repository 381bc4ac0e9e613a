/*
 * Wraps a GetStreamGroupRInfo under the GetStreamGroup property of a RelayBase. The group data is
 * reached as GetStreamGroup.group, and it is null if nothing was set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GetStreamGroupRelay : RelayBase
    {
        private GetStreamGroupRInfo _getStreamGroup;
        public GetStreamGroupRInfo GetStreamGroup
        {
            get => _getStreamGroup;
            set => _getStreamGroup = value;
        }
    }
}
