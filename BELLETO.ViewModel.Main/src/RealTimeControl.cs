/*
 * View model for one live video stream of an encoder, wrapping the real-time SDK control. The
 * constructor creates the volume, effect and stream-info sub-controls only when the SDK control
 * provides them, so each of them may stay null. It also sizes the PTZ direction buttons from the
 * window size, captures snapshots with a popup and an operator log entry, publishes live frame
 * tags, and reports whether a given encoder is the one playing here.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Toolkit = Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class RealTimeControl:VideoPlayControl
    {
        private readonly MIRealTimeControl _realTimeCtrl;

        public MIRealTimeControl RealTimeCtrl
        {
            get { return _realTimeCtrl; }
        }

        #region 构造函数
        public RealTimeControl(MIRealTimeControl realTimeControl,Entity encoder)
        {
            _realTimeCtrl = realTimeControl;
            _relationEncoder = encoder;
            InitData();
            _buttonSize = new PTZButtonSize();
        }
        /// <summary>
        /// Sub-controls left null here must be checked before use, as Close does for
        /// StreamInfoCtrl.
        /// </summary>
        protected void InitData()
        {
            if (_realTimeCtrl.VideoVolumeCtrl != null)
                _videoVolumeCtrl = new VideoVolumeControl(_realTimeCtrl.VideoVolumeCtrl);
            if (_realTimeCtrl.VideoEffectCtrl != null)
                _videoEffectCtrl = new VideoEffectControl(_realTimeCtrl.VideoEffectCtrl);
            if (_realTimeCtrl.StreamInfoCtrl != null)
                _streamInfoCtrl = new StreamInfoControl(_realTimeCtrl.StreamInfoCtrl);
        }
        #endregion


        protected PTZButtonSize _buttonSize;
        public PTZButtonSize ButtonSize
        {
            get { return _buttonSize; }
            set
            {
                _buttonSize = value;
                NotifyChange();
            }
        }

        private ICommand _winSizeChanged;
        public ICommand WinSizeChanged
        {
            get { return _winSizeChanged ?? (_winSizeChanged = new DelegateCommand(ExWinSizeChanged)); }
        }

      
        /// <summary>
        /// Scales the existing PTZButtonSize in place rather than through the ButtonSize setter, so
        /// ButtonSize itself raises no change. Example: an 800 by 600 area gives widths 80 and 320,
        /// heights 60 and 240, and a 40,30,40,30 margin.
        /// </summary>
        public void ExWinSizeChanged(object sender)
        {
            var curFrameworkElement = sender as FrameworkElement;
            if (curFrameworkElement != null)
            {
                Size size = curFrameworkElement.RenderSize;
                _buttonSize.HWith = size.Width * 0.1;
                _buttonSize.HXWith= size.Width*0.4;
                _buttonSize.VHeight = size.Height * 0.1;
                _buttonSize.VYHeight =  size.Height * 0.4;
                _buttonSize.MarginThickess =new Thickness( size.Width * 0.05, size.Height * 0.05,
                        size.Width * 0.05, size.Height * 0.05);
            }
        }
        #region 媒体操作
        /// <summary>
        /// Stops the stream first, then the stream-info timer if that sub-control exists.
        /// </summary>
        public override void Close()
        {
            _realTimeCtrl.StopPlay();
            if (StreamInfoCtrl != null)
                StreamInfoCtrl.StopTimer();
        }
        public override void Capture()
        {           
            // The base name RealTime_ plus the encoder's control name is passed to the real-time
            // capture folder to get a time-stamped path, and then the configured capture format is
            // appended.
            string name1 = string.Format("RealTime_{0}", _relationEncoder.ControlName);
            name1 = string.Format("{0}{1}", GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.RealTimeCapture).GetDateTimeFilePath( name1), GlobalVMData.CaptureFormat);
          
            // On success a popup shows the image and an operator log entry is sent; on failure
            // only the SDK error text is shown.
            if (_realTimeCtrl.Capture(name1))
            {
                MsgPopData data = new MsgPopData
                {
                    WinName = "抓拍成功",
                    DataContext = new ImageExplorerData(name1),
                    RefStr = "CaptureTipCtl"
                };
                GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(data);


                //监控操作日志
                MAInsertServerOperatorLogInfo info = new MAInsertServerOperatorLogInfo()
                {
                    type = 701,
                    time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,

                    userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                    level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,

                    opt1 = _relationEncoder.EntityItem.ObjName,
                    clientType = "5",
                    client = GlobalVMData.LocalIPAddress
                };
                string jsonStr = SerializeCom.JsonSerialize(info,typeof(MAInsertServerOperatorLogInfo));
                GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, jsonStr);
            }
            else
            {
                Toolkit.MessageBox.Show(  ErrorMsgCom.GetErrorResourceStr());
            }
        }
        /// <summary>
        /// Unlike Capture(), this shows no popup, log entry or message, and the caller gets the
        /// result instead.
        /// </summary>
        public override bool Capture(string filename)
        {
            return _realTimeCtrl.Capture(filename);
        }
        public override void AddFrameTag()
        {
            // Frame tags are dropped when no frame tag operator is configured.
            if (GlobalBinding.Instance.SysConfigOper.FrameTagOper == null)
                return;
            // The tag carries the current local time down to milliseconds and the encoder's object
            // name as its channel.
            MFrameTag tag = new MFrameTag
            {
                Name = "实时帧标记",
                Level = 1,
                ChannelName = _relationEncoder.EntityItem.ObjName,
                VideoTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")
            };

            GlobalManager.EventAggreator.GetEvent<AddFrameTagEvent>().Publish(tag);
        }
        /// <summary>
        /// True only for an Entity whose HandleString equals that of this stream's encoder; any
        /// other object, including null, gives false.
        /// </summary>
        public override bool TestOpen(object obj)
        {
            var item = obj as Entity;
            if (item != null)
            {
                if (item.HandleString == _relationEncoder.HandleString)
                    return true;
            }
            return false;
        }
        #endregion
    }
}
