/*
 * Edits the serial-port settings for keyboard control and whether that control is enabled.
 * InitData reads each setting from GlobalManager.ParamM into control data objects or plain fields,
 * so the view edits copies rather than the stored values. ExOKCommand writes all six values back
 * and then starts or stops GlobalSDKData.KeyboardA to match the checkbox. ExCancleCommand drops
 * edits by rereading the stored values. The read and write keys must stay identical, or a saved
 * value is not picked up on the next load.
 */
using System.Collections.ObjectModel;
using System.IO.Ports;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class KeyboardOperator : ConfigControl
    {
        /// <summary>
        /// This key is shared by the load in InitData and the save in ExOKCommand, while the other
        /// settings spell their keys inline.
        /// </summary>
        private const string _isAllowKeyboard = "IsAllowKeyboard";
        private CheckBoxControlData _isAllowKeyboardData;
        public CheckBoxControlData IsAllowKeyboardData
        {
            get { return _isAllowKeyboardData; }
        }

        private ComboboxControlData _comData;
        public ComboboxControlData ComData
        {
            get { return _comData; }
        }

        private ComboboxControlData _parityData;
        public ComboboxControlData ParityData
        {
            get { return _parityData; }
        }

        private int _rateData;
        public int RateData
        {
            get { return _rateData; }
            set
            {
                _rateData = value;
                NotifyChange("RateData");
            }
        }

        private int _dataBitData;
        public int DataBitData
        {
            get { return _dataBitData; }
            set
            {
                _dataBitData = value;
                NotifyChange("DataBitData");
            }
        }

        private double _stopBitData;
        public double StopBitData
        {
            get { return _stopBitData; }
            set
            {
                _stopBitData = value;
                NotifyChange("StopBitData");
            }
        }

        private bool _isIXRARO;
        public bool IsIXRARO
        {
            get { return _isIXRARO; }
            set
            {
                _isIXRARO = value; 
                NotifyChange();
            }
        }

        public KeyboardOperator()
        {
            _controlNameKey = "KeyboardConfigLabel";
            InitData();
        }

        protected override void InitData()
        {
            ObjectControlS.Clear();

            //选择是否开启键盘控制
            var iskeyboard = bool.Parse(GlobalManager.ParamM[_isAllowKeyboard, "False"]);
            _isAllowKeyboardData = new CheckBoxControlData
            {
                ControlNameKey = "IsAllowKeyboardLabel",
                IsChecked = iskeyboard
            };

            //选择端口，波特率，数据位，校验位，停止位
            var com = GlobalManager.ParamM["Keyboard_com", "COM1"];
            // Port names are enumerated afresh on each load. A saved port that is no longer
            // present is still assigned as SelectedItem even though ComboList does not contain it.
            _comData = new ComboboxControlData
            {
                ComboList = new ObservableCollection<object>(SerialPort.GetPortNames()),
                SelectedItem = com
            };

            var rate = GlobalManager.ParamM["Keyboard_rate", "9600"];
            _rateData = int.Parse(rate);
            var databit = GlobalManager.ParamM["Keyboard_databit", "7"];
            _dataBitData = int.Parse(databit);

            // Parity is stored as an index into the names of COMParity, not as the name itself,
            // and the default "2" selects the third name. Reordering that enum changes which
            // parity a saved index means.
            var paritystr = GlobalManager.ParamM["Keyboard_parity", "2"];
            var parity = int.Parse(paritystr);
            _parityData = new ComboboxControlData
            {
                ComboList = new ObservableCollection<object>(System.Enum.GetNames(typeof(COMParity))),
                SelectedIndex = parity
            };

            var stopbit = GlobalManager.ParamM["Keyboard_stopbit", "1"];
            // double.Parse and the ToString in ExOKCommand both use the current culture. A
            // fractional stop-bit value therefore round-trips in the same format.
            _stopBitData = double.Parse(stopbit);

            base.InitData();
        }

        protected override void ExOKCommand()
        {
            GlobalManager.ParamM[_isAllowKeyboard] = _isAllowKeyboardData.IsChecked.ToString();
            GlobalManager.ParamM["Keyboard_com"] = _comData.SelectedItem.ToString();
            GlobalManager.ParamM["Keyboard_rate"] = _rateData.ToString();
            GlobalManager.ParamM["Keyboard_databit"] = _dataBitData.ToString();
            GlobalManager.ParamM["Keyboard_parity"] = _parityData.SelectedIndex.ToString();
            GlobalManager.ParamM["Keyboard_stopbit"] = _stopBitData.ToString();
            
            // This runs only after all six settings have been written, so the keyboard is toggled
            // once the new values are stored.
            if (_isAllowKeyboardData.IsChecked)
                GlobalSDKData.KeyboardA.StartControl();
            else
                GlobalSDKData.KeyboardA.StopControl();

            base.ExOKCommand();
        }

        protected override void ExCancleCommand()
        {
            InitData();

            base.ExCancleCommand();
        }
    }
}
