/*
 * Layout entry marked as a data contract: win is a string array, and Result is a read-only view of
 * the private _result dictionary, which starts out null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    [System.Runtime.Serialization.DataContract]
    public class GetLayoutRInfo : RInfoBase
    {
        private Dictionary<string, string> _result = null;
        public string[] win { get; set; }

        public Dictionary<string, string> Result
        {
            get
            {
                return _result;
            }
        }
    }
}
