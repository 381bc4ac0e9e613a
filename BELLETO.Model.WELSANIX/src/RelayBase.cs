/*
 * Base type for relay replies, giving each one a JSON member named code.
 */
using System.Runtime.Serialization;

namespace BELLETO.Model.WELSANIX
{
    [DataContract]
    public abstract class RelayBase
    {
        private string _code;

        [DataMember(Name = "code")]
        public string code
        {
            get => _code;
            set => _code = value;
        }
    }
}
