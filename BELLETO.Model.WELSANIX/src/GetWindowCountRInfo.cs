/*
 * Maps a reply with numeric keys "0" to "9" onto ten integer properties, win0 to win9, through
 * DataMember names. Result then copies them into a dictionary keyed "win0" to "win9". Because the
 * class is a DataContract, only the marked members are serialized, so Result and _result are left
 * out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    [DataContract]
    public class GetWindowCountRInfo : RInfoBase
    {
        /// <summary>
        /// Rebuilt by Arrange on every read of Result. It is never updated when a win property
        /// changes.
        /// </summary>
        private Dictionary<string, int> _result;
        private int _win0;
        private int _win1;
        private int _win2;
        private int _win3;
        private int _win4;
        private int _win5;
        private int _win6;
        private int _win7;
        private int _win8;
        private int _win9;
        /// <summary>
        /// The DataMember name "0" binds a payload key of "0" to win0, and each of the nine
        /// properties below follows the same pattern. Any key that is missing leaves its property
        /// at 0.
        /// </summary>
        [DataMember(Name = "0")]
        public int win0
        {
            get => _win0;
            set => _win0 = value;
        }
        [DataMember(Name = "1")]
        public int win1
        {
            get => _win1;
            set => _win1 = value;
        }
        [DataMember(Name = "2")]
        public int win2
        {
            get => _win2;
            set => _win2 = value;
        }
        [DataMember(Name = "3")]
        public int win3
        {
            get => _win3;
            set => _win3 = value;
        }
        [DataMember(Name = "4")]
        public int win4
        {
            get => _win4;
            set => _win4 = value;
        }
        [DataMember(Name = "5")]
        public int win5
        {
            get => _win5;
            set => _win5 = value;
        }
        [DataMember(Name = "6")]
        public int win6
        {
            get => _win6;
            set => _win6 = value;
        }
        [DataMember(Name = "7")]
        public int win7
        {
            get => _win7;
            set => _win7 = value;
        }
        [DataMember(Name = "8")]
        public int win8
        {
            get => _win8;
            set => _win8 = value;
        }
        [DataMember(Name = "9")]
        public int win9
        {
            get => _win9;
            set => _win9 = value;
        }

        /// <summary>
        /// Each read calls Arrange and returns a new dictionary with ten entries. Edits made to a
        /// returned dictionary do not change win0 to win9, and they are lost on the next read.
        /// </summary>
        public Dictionary<string, int> Result
        {
            get
            {
                Arrange();
                return _result;
            }
        }

        private void Arrange()
        {
            // This local shadows the field of the same name, so the assignment to this._result at
            // the end is what publishes the new map. Building a new dictionary each time also
            // prevents Add from throwing on a duplicate key, which would happen if a filled one
            // were reused.
            Dictionary<string, int> _result = new Dictionary<string, int>();
            _result.Add("win0", win0);
            _result.Add("win1", win1);
            _result.Add("win2", win2);
            _result.Add("win3", win3);
            _result.Add("win4", win4);
            _result.Add("win5", win5);
            _result.Add("win6", win6);
            _result.Add("win7", win7);
            _result.Add("win8", win8);
            _result.Add("win9", win9);
            this._result = _result;
        }
    }
}
