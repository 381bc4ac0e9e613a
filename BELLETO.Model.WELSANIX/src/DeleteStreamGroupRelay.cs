/*
 * Reply types for DeleteStreamGroup; they declare no members, so deserialized data lands only in
 * what RelayBase and RInfoBase define.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class DeleteStreamGroupRelay : RelayBase
    {
        public DeleteStreamGroupRelay()
        {

        }
    }
    
    public class DeleteStreamGroupRInfo : RInfoBase
    {
        public DeleteStreamGroupRInfo()
        {

        }
    }
}
