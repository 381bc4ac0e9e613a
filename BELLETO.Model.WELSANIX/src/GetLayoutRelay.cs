/*
 * Reply for GetLayout: the JSON GetLayout object maps to a dictionary keyed by screen id text,
 * with layout names as values. GetMaxWindowCountWithChannel turns one screen's layout into its
 * window count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    [System.Runtime.Serialization.DataContract]
    public class GetLayoutRelay : RelayBase
    {
        [System.Runtime.Serialization.DataMember(Name = "GetLayout")]
        public Dictionary<string, object> GetLayout { get; set; }

        public int GetMaxWindowCountWithChannel(int channelId)
        {
            object layoutValue;
            // The key is the decimal text of channelId; a null dictionary, a missing key or a null
            // value all fall through to -1.
            if (GetLayout != null && GetLayout.TryGetValue(channelId.ToString(), out layoutValue) && layoutValue != null)
            {
                // Only four square grids are recognised: "3x3" gives 3*3 = 9, while any other
                // text, such as "2x3", also ends at -1.
                string layout = layoutValue.ToString();
                if (layout == "1x1")
                {
                    return 1;
                }
                else if (layout == "2x2")
                {
                    return 4;
                }
                else if (layout == "3x3")
                {
                    return 9;
                }
                else if (layout == "4x4")
                {
                    return 16;
                }
            }
            return -1;
        }
    }
}
