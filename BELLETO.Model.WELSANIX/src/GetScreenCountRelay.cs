/*
 * Wraps a GetScreenCountRInfo under the GetScreenCount property of a RelayBase. The property stays
 * null until it is assigned, so callers should check it before reading count.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GetScreenCountRelay : RelayBase
    {
        private GetScreenCountRInfo _getScreenCount;
        public GetScreenCountRInfo GetScreenCount
        {
            get => _getScreenCount;
            set => _getScreenCount = value;
        }

    }
}
