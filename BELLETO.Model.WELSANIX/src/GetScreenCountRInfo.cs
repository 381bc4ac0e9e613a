/*
 * Reply data for a screen-count query: it extends RInfoBase with a single integer, count, which
 * stays 0 until it is set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GetScreenCountRInfo : RInfoBase
    {
        private int _count;
        public int count
        {
            get => _count;
            set => _count = value;
        }
    }
}
