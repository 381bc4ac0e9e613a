/*
 * Turns a traffic counter held by the stream-info model into text with a unit, and tracks whether
 * traffic has stopped. A one-second timer posts Refresh to the UI dispatcher. Each read of
 * StreamValue takes the counter, resets it, scales it to bytes or bits, adds a unit suffix and
 * updates the zero state. Visibility and unit come from global settings, which are read in the
 * constructor and again on each display-option change event.
 */
using System;
using System.Threading;
using System.Timers;
using BELLETO.Model.Common;
using System.Windows;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class StreamInfoControl : ViewModelBase
    {
        readonly MIStreamInfoControl _streamInfoCtrl;
        private double _temp;
        private Visibility _streamVis;
        private string _streamValue;
        private bool _isZero;
        private int _zeroCount;
        /// <summary>
        /// When false, the counter is multiplied by 8 and the suffixes switch to bit labels; the
        /// value is set from the display settings in the constructor.
        /// </summary>
        private bool _isByte = true;//流量单位字符串
        private string _strBByte = "B/S";
        private string _strKbByte = "KB/S";
        private string _strMbByte = "MB/S";
        private string _tempString = "";
        private readonly DisplayOperator _globalDisplay = GlobalBinding.Instance.BindingInstance.SysConfigOper.OptionOper.DetailOper.DisplayOper;
        /// <summary>
        /// Raises Elapsed on a thread-pool thread, so OnTimer hands the work to the dispatcher.
        /// </summary>
        private readonly System.Timers.Timer _playTimer = new System.Timers.Timer();

        public StreamInfoControl(MIStreamInfoControl infoItem)
        {
            _streamInfoCtrl = infoItem;
            InitData();
            // Boolean.Parse throws a FormatException unless the stored text is true or false,
            // ignoring case.
            OnDisplayChangeEvent(Boolean.Parse(GlobalManager.ParamM["StreamValueShow", "False"]));
            //流量单位变化
            OnDisplayByteChangeEvent(_globalDisplay.RDByteBtn.IsChecked);
            GlobalManager.EventAggreator.GetEvent<DisplayOptionChangeEvent>().Subscribe(OnNotity);
        }

        private void OnNotity(object obj)
        {
            OnDisplayChangeEvent(Boolean.Parse(GlobalManager.ParamM["StreamValueShow", "False"]));
            //流量单位变化
            OnDisplayByteChangeEvent(_globalDisplay.RDByteBtn.IsChecked);
        }

        /// <summary> 流量显示项改变
        /// 
        /// </summary>
        /// <param name="isCheck"></param>
        private void OnDisplayChangeEvent(Boolean isCheck)
        {
            StreamVis = isCheck ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnDisplayByteChangeEvent(Boolean bByte)
        {
            _isByte = bByte;
            if (!bByte)
            {
                _strBByte = "b/s";
                _strKbByte = "Kb/s";
                _strMbByte = "Mb/s";
            }
            else
            {
                _strBByte = "B/S";
                _strKbByte = "KB/S";
                _strMbByte = "MB/S";
            }
        }

        public Visibility StreamVis
        {
            get { return _streamVis; }
            set
            {
                _streamVis = value;
                NotifyChange();
            }
        }
        public string StreamValue
        {
            get
            {
                try
                {
                    _temp = _streamInfoCtrl.StreamValue;
                    // Reset after reading, so each result covers only the traffic counted since
                    // the previous read of this property.
                    _streamInfoCtrl.StreamValue = 0; //获取后清零
                    if (!_isByte)
                    {
                        _temp = _temp * 8;//转化为bite/s 
                    }

                    //小于1Kb以b为单位
                    if (0 <= _temp && _temp < 1024)
                    {
                        _streamValue = _temp.ToString() + _strBByte;
                    }
                    //大于1Kb
                    if (1024 <= _temp && _temp < (1024 * 1024))
                    {
                        // Example: 1536 in byte mode gives 1.5 with KB/S; 200 in bit mode becomes
                        // 1600, shown as 1.6Kb/s, because the format keeps at most one decimal.
                        _tempString = string.Format("{0:0.#}", _temp / 1024);
                        _streamValue = _tempString + _strKbByte;
                    }
                    //大于1Mb

                    if ((1024 * 1024) <= _temp)
                    {
                        // Divides twice by 1024, so 3145728 shows as 3 with the MB suffix.
                        _tempString = string.Format("{0:0.#}", _temp / 1024 / 1024);
                        _streamValue = _tempString + _strMbByte;
                    }
                    // Skipped when an exception is caught, which leaves the zero state as it was.
                    TestStreamValue();
                    return _streamValue;
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        /// <summary>流量值是否为零；
        /// 
        /// </summary>
        public bool IsZero
        {
            get { return _isZero; }
        }
        private void InitData()
        {
            _playTimer.Elapsed += OnTimer;
            _playTimer.Interval = 1000;
            _playTimer.Enabled = true;
        }

        //更新流量显示
        private void OnTimer(object source, ElapsedEventArgs e)
        {
            if(null != Application.Current)
                Application.Current.Dispatcher.BeginInvoke(new System.Action(Refresh));
        }

        private void TestStreamValue()
        {
            // The check sees the count from earlier reads before incrementing it. So IsZero
            // becomes true on the twelfth consecutive zero read, and StreamZeroChanged fires once
            // at that point.
            if (_temp == 0)
            {
                if (!_isZero && _zeroCount > 10)
                {
                    _isZero = true;
                    OnStreamZeroChanged();
                }
                _zeroCount++;
            }
            else
            {
                // Any non-zero read clears the count, and raises the event only if the flag was
                // set, so listeners see transitions rather than every read.
                if (_isZero)
                {
                    _isZero = false;
                    OnStreamZeroChanged();
                }
                _zeroCount = 0;
            }
        }

        private void Refresh()
        {
            NotifyChange();
        }

        public void StopTimer()
        {
            _playTimer.Stop();
        }

        public Action StreamZeroChanged;
        private void OnStreamZeroChanged()
        {
            if (null != StreamZeroChanged)
                StreamZeroChanged();
        }

    }
}
