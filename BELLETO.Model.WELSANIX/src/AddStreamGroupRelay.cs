/*
 * Reply shapes for an add-stream-group request. The relay carries a code and an AddStreamGroup
 * payload, and that payload takes code and msg from RInfoBase and adds a group name and a
 * GroupInfo array.
 */
using System.Runtime.Serialization;

namespace BELLETO.Model.WELSANIX
{
    public class AddStreamGroupRelay : RelayBase
    {
        private AddStreamGroupRInfo _addStreamGroup;

        public AddStreamGroupRInfo AddStreamGroup
        {
            get => _addStreamGroup;
            set => _addStreamGroup = value;
        }
    }

    [DataContract]
    public abstract class RInfoBase
    {
        private string _code;
        private string _msg;

        [DataMember ]
        public string code
        {
            get => _code;
            set => _code = value;
        }

        [DataMember ]
        public string msg
        {
            get => _msg;
            set => _msg = value;
        }
    }
    public class AddStreamGroupRInfo : RInfoBase
    {
        private string _name;

        public string name
        {
            get => _name;
            set => _name = value;
        }

        private GroupInfo[] _groupInfo;

        /// <summary>
        /// The property is named group while its field is _groupInfo. Name-based parsers such as
        /// JavaScriptSerializer match the JSON key group.
        /// </summary>
        public GroupInfo[] group
        {
            get => _groupInfo;
            set => _groupInfo = value;
        }
    }
}
