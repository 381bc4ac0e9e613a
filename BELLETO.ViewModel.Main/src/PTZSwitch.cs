/*
 * Binds one camera switch, such as wiper, light or wide dynamic range, to a toggle. Changing
 * IsPTZSwitch sends the new state to the camera with a parameter string built from the switch
 * name, and if the camera rejects it the stored state is flipped back. WDR level and sense are
 * sent only when the switch is next toggled.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Toolkit = Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class PTZSwitch:ObjectControl
    {
        private readonly MSwitchData _switchData;
        private readonly MIPTZControl _ptzControl;
        public PTZSwitch(MSwitchData switchData, MIPTZControl item)
        {
            _switchData = switchData;
            _ptzControl = item;
        }

        public string TypeName
        {
            get
            {
                return _switchData.Name;
            }
        }

        private bool _isPTZSwitch;
        public bool IsPTZSwitch
        {
            get { return _isPTZSwitch; }
            set { _isPTZSwitch = value; 
                IsPTZSwichChanged();
                this.NotifyChange();
            }
        }

        private int _WDRLevel=5;
        private int _WDRSense=5;
        public int WDRLevel
        {
            get { return _WDRLevel; }
            set
            {
                _WDRLevel = value;
                this.NotifyChange();
            }
        }
        public int WDRSense
        {
            get { return _WDRSense; }
            set
            {
                _WDRSense = value;
                this.NotifyChange();
            }
        }
        #region 辅助操作

        private void IsPTZSwichChanged()
        {
            string cmd = GetCmdParamBySwitchName(_switchData.SwitchName);
            if (!_ptzControl.PTZSwitchSet(_switchData.SwitchName, _isPTZSwitch, cmd))
            {
                Toolkit.MessageBox.Show(  ErrorMsgCom.GetErrorResourceStr());
                // The field is reverted before the setter's NotifyChange, so the view shows the
                // state the camera still has.
                _isPTZSwitch = !_isPTZSwitch;
            }

        }

        private string GetCmdParamBySwitchName(string name)
        {
            string result = string.Empty;
            // Reads the field after it has been updated, so the setter must assign it before
            // calling IsPTZSwichChanged.
            string cmdpara = _isPTZSwitch ? "1" : " 0";
            switch (name)
            {
                case "NPNET_PTZ_WIPE":
                    result = cmdpara;
                    break;
                case "NPNET_PTZ_LIGHT":
                    result = cmdpara;
                    break;
                case "NPNET_PTZ_WDR":
                    // Example: switched on with level 5 and sense 5 gives 1,5,5.
                    result = string.Format("{0},{1},{2}", cmdpara, WDRLevel, WDRSense);
                    break;
                // Any other switch name is sent with an empty parameter.
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }
        #endregion

    }
}
