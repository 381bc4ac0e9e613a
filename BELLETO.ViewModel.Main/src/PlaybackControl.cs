/*
 * Playback view model that drives an MIPlaybackControl for one of three sources: a server record
 * operator holding many records, a single server record, or a local record. Each constructor
 * stores the control and its source, takes the encoder from server sources, then calls InitData.
 * InitData builds the TimePlayControl, fills its RecordCol with begin/end marks, and wraps the
 * volume, effect and stream-info controls when the control exposes them. Later calls such as
 * Capture, AddFrameTag and TestOpen branch on which source field is non-null, while RecordPlayType
 * picks the icon, tooltip and download flag.
 */
using System;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class PlaybackControl : VideoPlayControl 
    {
        #region 字段

        /// <summary>
        /// Underlying playback interface; Close, Capture and InitData all call through it, so it is
        /// expected to be non-null.
        /// </summary>
        private readonly MIPlaybackControl _playbackCtrl;
        /// <summary>
        /// At most one of the three source fields below is set, depending on which constructor ran.
        /// </summary>
        private readonly ServerRecordOperator _serverRecordOper;
        private readonly ServerRecord _serverRecord;
        private readonly LocalRecord _localRecord;
        /// <summary>
        /// Created in InitData and replaceable through TimePlayCtrl; Close and AddFrameTag use it.
        /// </summary>
        private TimePlayControl _timePlayCtrl;
        /// <summary>
        /// Chooses the resource keys used by RecordPlayImage and RecordPlayTip and drives
        /// IsDownload.
        /// </summary>
        private RecordPlayTypes _recordPlayType;

        #endregion

        #region 属性

        /// <summary>
        /// 录像回放控制接口
        /// </summary>
        public MIPlaybackControl PlaybackCtrl
        {
            get { return _playbackCtrl; }
        }

        /// <summary>
        /// 录像文件对象
        /// </summary>
        public ServerRecordOperator ServerRecordOper
        {
            get { return _serverRecordOper; }
        }
        /// <summary>
        /// 录像文件对象
        /// </summary>
        public ServerRecord ServerRecord
        {
            get { return _serverRecord; }
        }

        public LocalRecord LocalRecord
        {
            get { return _localRecord; }
        }
    

        #endregion

        #region 构造函数
        /// <summary>
        /// Multi-record source: every record the operator holds becomes one time mark in InitData.
        /// </summary>
        public PlaybackControl(MIPlaybackControl mPlaybackControl, ServerRecordOperator serverRecordOper)
        {
            _playbackCtrl = mPlaybackControl;
            _serverRecordOper = serverRecordOper;
            //录像编码器对象
            _relationEncoder = _serverRecordOper.RelationEncoder;

            InitData();
        }

        public PlaybackControl(MIPlaybackControl mPlaybackControl, ServerRecord serverRecord)
        {
            _playbackCtrl = mPlaybackControl;
            _serverRecord = serverRecord;
            //录像编码器对象
            _relationEncoder = _serverRecord.RelationEncoder;

            InitData();
        }

        /// <summary>
        /// Local source: no encoder is assigned here, so later encoder checks fall through to the
        /// local record branches when _relationEncoder is null.
        /// </summary>
        public PlaybackControl(MIPlaybackControl mPlaybackControl, LocalRecord record)
        {
            _playbackCtrl = mPlaybackControl;
            _localRecord = record;
            InitData();
        }

        private void InitData()
        {

            // Must run before any marks are added, because RecordCol belongs to this new instance.
            _timePlayCtrl = new TimePlayControl(_playbackCtrl.TimePlayCtrl, _relationEncoder);
            RecordTimeMark recordTimeMark;
            if (_serverRecordOper != null)
            {
                // One mark per server record, using that record's own begin and end times.
                foreach (ServerRecord serverRecordItem in _serverRecordOper.ObjectControlS)
                {
                    recordTimeMark = new RecordTimeMark();
                    recordTimeMark.BeginDateTime = serverRecordItem.BeginDateTime;
                    recordTimeMark.EndDateTime = serverRecordItem.EndDateTime;
                    _timePlayCtrl.RecordCol.Add(recordTimeMark);
                }
                
            }

            if (_serverRecord != null)
            {
                recordTimeMark = new RecordTimeMark();
                // For a single server record the mark spans the playback control's play window,
                // not the record's own fields.
                recordTimeMark.BeginDateTime = _playbackCtrl.TimePlayCtrl.BeginPlayTime;
                recordTimeMark.EndDateTime = _playbackCtrl.TimePlayCtrl.EndPlayTime;
                _timePlayCtrl.RecordCol.Add(recordTimeMark);
            }

            if (_localRecord != null)
            {
                recordTimeMark = new RecordTimeMark();
                // A local record likewise takes its mark from the playback control's begin and end
                // play times.
                recordTimeMark.BeginDateTime = _playbackCtrl.TimePlayCtrl.BeginPlayTime;
                recordTimeMark.EndDateTime = _playbackCtrl.TimePlayCtrl.EndPlayTime;
                _timePlayCtrl.RecordCol.Add(recordTimeMark);
            }

            //音量控制
            if (_playbackCtrl.VideoVolumeCtrl != null) _videoVolumeCtrl = new VideoVolumeControl(_playbackCtrl.VideoVolumeCtrl);
            //视频参数控制
            if (_playbackCtrl.VideoEffectCtrl != null) _videoEffectCtrl = new VideoEffectControl(_playbackCtrl.VideoEffectCtrl);
            //流信息控制
            if (_playbackCtrl.StreamInfoCtrl != null) _streamInfoCtrl = new StreamInfoControl(_playbackCtrl.StreamInfoCtrl);
        }
        #endregion

        #region 公共属性

        public TimePlayControl TimePlayCtrl
        {
            get { return _timePlayCtrl; }
            set
            {
                _timePlayCtrl = value;
                // Notifies bindings through the base class's NotifyChange.
                NotifyChange();
            }
        }

        public RecordPlayTypes RecordPlayType
        {
            get { return _recordPlayType; }
            set
            {
                _recordPlayType = value;
                NotifyChange();
            }
        }

        public ImageSource RecordPlayImage
        {
            // The play type is spliced into a resource key, e.g. Local gives
            // "StateLocalRecordIcoSource".
            get { return ResourceCom.GetImageSource("State" + _recordPlayType + "RecordIcoSource"); }
        }

        public string RecordPlayTip
        {
            // Same pattern as the image, e.g. Local gives "RecordPlayLocalTip".
            get { return ResourceCom.GetString("RecordPlay" + _recordPlayType + "Tip"); }
        }

        public bool IsDownload
        {
            // True only when the type is not Local and the logged-in user's access allows
            // downloading.
            get { return (_recordPlayType != RecordPlayTypes.Local && GlobalBinding.Instance.AccessOper.IsDownload); }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Stops the stream first, then the time playback and the stream-info timer, each only if
        /// it exists.
        /// </summary>
        public override void Close()
        {
            _playbackCtrl.StopPlay();
            if(TimePlayCtrl != null)
            {
                TimePlayCtrl.StopTimePlay();
            }
            if (StreamInfoCtrl != null) StreamInfoCtrl.StopTimer();
        }
        public override void Capture()
        {
            // The base name comes from the encoder when one is set, otherwise the local record,
            // e.g. encoder "Cam1" gives "PlayBack_Cam1".
            var fileName = string.Format("PlayBack_{0}", _relationEncoder != null ? _relationEncoder.ControlName : _localRecord.Name);
            // Prefixed with a date-stamped path in the real-time capture directory and suffixed
            // with the configured capture format.
            fileName = string.Format("{0}{1}", GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.RealTimeCapture).GetDateTimeFilePath(fileName), GlobalVMData.CaptureFormat);
            if (_playbackCtrl.Capture(fileName))
            {
               
                // On success a popup previews the saved image through ImageExplorerData.
                var msgPopData = new MsgPopData
                { WinName = "抓拍成功", DataContext = new ImageExplorerData(fileName), RefStr = "CaptureTipCtl" };
                GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(msgPopData);

                // Both branches write an operator log of type 701; with an encoder, opt2 holds the
                // encoder name plus the single record's range formatted to seconds, or else the
                // operator's begin and end times in their default string form.
                if (this._relationEncoder != null)
                {
                    //录像播放--录像抓拍
                    MAInsertServerOperatorLogInfo temp = new MAInsertServerOperatorLogInfo()
                    {
                        type = 701,
                        time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),

                        server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,
                        userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                        level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,
                        opt1 = this._relationEncoder.ControlName,
                        opt2 = this._relationEncoder.ControlName + "的录像" + (this._serverRecord != null ? _serverRecord.BeginDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "---" + _serverRecord.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss") : this._serverRecordOper.BeginDateTime + "---" + this._serverRecordOper.EndDateTime),
                        clientType = "5",  //视图库
                        client = GlobalVMData.LocalIPAddress
                    };
                    // The log entry is sent as JSON to the server log service.
                    var item = SerializeCom.JsonSerialize(temp, typeof(MAInsertServerOperatorLogInfo));
                    GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, item);
                }
                else
                {
                    //本地录像播放--录像抓拍
                    var temp = new MAInsertServerOperatorLogInfo()
                    {
                        type = 701,
                        time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,
                        userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                        level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,
                        opt1 = this._localRecord.Name,
                        opt2 = this._localRecord.Name,
                        clientType = "5",  //视图库
                        client = GlobalVMData.LocalIPAddress
                    };
                    var item = SerializeCom.JsonSerialize(temp, typeof(MAInsertServerOperatorLogInfo));
                    GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, item);
                }
            }
            else
            {
                // A failed capture shows the current error resource text instead of logging.
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
            }
        }

        public override bool Capture(string filename)
        {        
                return false;         
        }

        public override void AddFrameTag()
        {
            // Returns without tagging when frame tagging is not configured or there is no encoder,
            // which covers local playback.
            if (GlobalBinding.Instance.SysConfigOper.FrameTagOper == null || _relationEncoder == null) return;
            // The tag carries the current timeline position with milliseconds, so tags on the same
            // second stay distinct.
            var tagData = new MFrameTag {Name = "录像帧标记", Level = 1, ChannelName = _relationEncoder.EntityItem.ObjName, VideoTime = _timePlayCtrl.PlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff") };
            GlobalManager.EventAggreator.GetEvent<AddFrameTagEvent>().Publish(tagData);
        }

        /// <summary>
        /// Reports whether the given object is what this player already shows, so the caller can
        /// avoid opening it again.
        /// </summary>
        public override bool TestOpen(object obj)
        {
            var temp = obj as ServerRecordOperator;
            // A record operator matches by encoder, whether this player was built from an operator
            // or from a single server record.
            if (temp != null && _serverRecordOper != null && temp.RelationEncoder == _serverRecordOper.RelationEncoder) return true;
            if (temp != null && _serverRecord != null && temp.RelationEncoder == _serverRecord.RelationEncoder) return true;
            var temp1 = obj as LocalRecord;
            // Local records match only by reference, not by name.
            if (temp1 != null && temp1 == _localRecord) return true;
            var temp2 = obj as Entity;
            // A bare entity matches when it is the encoder itself.
            if (temp2 != null && temp2 == _relationEncoder) return true;
            return false;
        }
        #endregion

        #region 重写父类方法

        public override void SetRelationSelected()
        {
            base.SetRelationSelected();
            // Besides the base selection, marks the local record selected, writing only when it is
            // not already set.
            if (_localRecord != null && !_localRecord.IsSelected) _localRecord.IsSelected = true;
        }
        #endregion
    }

    /// <summary>
    /// One begin/end span that InitData places in the time control's RecordCol for the timeline.
    /// </summary>
    public class RecordTimeMark
    {
        public DateTime BeginDateTime { get; set; }

        public DateTime EndDateTime { get; set; }
    }
}
