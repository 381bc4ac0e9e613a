/*
 * Holds the data for stream groups. GetStreamGroupRInfo carries the groups as an array of
 * GroupInfo entries. ListStreamGroupRelay, also in this file, carries only an array of strings
 * under ListStreamGroup. Both arrays stay null until they are assigned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    public class GetStreamGroupRInfo : RInfoBase
    {
        private GroupInfo[] _group;
        public GroupInfo[] group
        {
            get => _group;
            set => _group = value;
        }
    }

    /// <summary>
    /// Unlike GetStreamGroupRelay, this class holds its data directly as a string array and not
    /// through an RInfoBase subclass.
    /// </summary>
    public class ListStreamGroupRelay : RelayBase
    { 
        private string[] _listStreamGroup;
        public string[] ListStreamGroup
        {
            get => _listStreamGroup;
            set => _listStreamGroup = value;
        }
    }
}
