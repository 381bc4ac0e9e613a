/*
 * Lets the user pick a decoder type from three fixed options and keeps the pick locally until it
 * is confirmed. InitData builds the options and preselects the entry that matches
 * GlobalVMData.SelectedDecoderType. OK copies the current pick back to that global, and Cancel
 * drops edits by rebuilding everything from the global.
 */
using System.Collections.Generic;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class DecodeTypeOperator : ConfigControl
    {
        public Dictionary<string, string> DecodeType
        {
            get { return _decodeType; }
            set
            {
                _decodeType = value; 
                NotifyChange();
            }
        }

        public DecodeTypeOperator()
        {
            _controlNameKey = "DecodeTypeConfigLabel";
            InitData();
        }

        protected override void InitData()
        {
            _decodeType = new Dictionary<string, string>();
            _decodeType.Add("cpu", "cpu");
            _decodeType.Add("cuda", "cuda");
            _decodeType.Add("intel", "intel");

            var type = GlobalVMData.SelectedDecoderType;
            string name;
            // If the stored type is not one of the three keys, _currentDecodeType keeps its
            // earlier value, which is null on first construction.
            if (_decodeType.TryGetValue(type, out name))
            {
                _currentDecodeType = name;
            }
            
            base.InitData();
        }

        protected override void ExOKCommand()
        {
            GlobalVMData.SelectedDecoderType = _currentDecodeType;
            base.ExOKCommand();
        }

        protected override void ExCancleCommand()
        {
            InitData();
        }

        private Dictionary<string, string> _decodeType;

        private string _currentDecodeType;
        public string CurrentDecodeType
        {
            get { return _currentDecodeType; }
            set
            {
                _currentDecodeType = value; 
                NotifyChange();
            }
        }
    }
}
