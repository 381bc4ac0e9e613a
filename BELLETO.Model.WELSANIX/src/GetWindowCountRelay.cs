/*
 * Holds a dictionary that maps string keys to window counts and looks up a count by channel
 * number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GetWindowCountRelay : RelayBase
    {
        private Dictionary<string, int> _getWindowCount;
        public Dictionary<string, int> GetWindowCount
        {
            get => _getWindowCount;
            set => _getWindowCount = value;
        }
        /// <summary>
        /// Looks up channelId as a decimal string, so channel 2 reads key "2". It returns -1 when
        /// the dictionary is null or the key is absent, which makes that case look the same as a
        /// stored value of -1.
        /// </summary>
        public int GetWindowCountWithChannel(int channelId)
        {
            if (this.GetWindowCount != null)
            {
                if (this.GetWindowCount.TryGetValue(channelId.ToString(),out int value))
                {
                    return value;
                }
                else
                    return -1;
            }
            else
                return -1;
        }
    }
}
