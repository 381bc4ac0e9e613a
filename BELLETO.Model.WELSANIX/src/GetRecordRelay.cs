/*
 * Reply wrapper whose GetRecord property receives the JSON GetRecord object.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class GetRecordRelay : RelayBase
    {
        public GetRecordRInfo GetRecord { get; set; }
    }
}
