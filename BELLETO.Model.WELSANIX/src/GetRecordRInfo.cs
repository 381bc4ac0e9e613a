/*
 * Record reply body: integer speed and status, with attime kept as unparsed text.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class GetRecordRInfo : RInfoBase
    {
        public int speed { get; set; }

        public int status { get; set; }

        public string attime { get; set; }
    }
}
