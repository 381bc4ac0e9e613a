/*
 * Reply for DeleteStream: the relay exposes a DeleteStream object that adds nothing to RInfoBase.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class DeleteStreamRInfo : RInfoBase
    {
        public DeleteStreamRInfo()
        {

        }
    }

    public class DeleteStreamRelay : RInfoBase
    {
        public DeleteStreamRInfo DeleteStream { get; set; }
    }
}
