/*
 * Wraps one MFrameTag model as a bindable view model for listing, editing, deleting and playing
 * back a frame tag. Editable properties write straight into the wrapped model and raise
 * NotifyChange. Editing opens a dialog bound to a deep copy; the copy's confirm path saves through
 * MIFrameTagAssist, and the row that opened it then swaps in the copy's model through
 * EditObjectNotified. Play switches to the monitoring module, queries server recordings for the
 * tag's channel from the tag time up to now, and on completion seeks the playback control to the
 * tag time. After a successful save or delete, the channel entity is told its frame tags changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 帧标记
    /// </summary>
    public class FrameTag : ConfigControl
    {
        /// <summary>
        /// Choices 1 to 5 for the level selector, filled once by InitData.
        /// </summary>
        private List<int> _levelList;
        /// <summary>
        /// Not readonly because EditObjectNotified replaces it with the model of the confirmed edit
        /// copy.
        /// </summary>
        private MFrameTag _frameTag;
        private readonly MIFrameTagAssist _frameTagA;
        /// <summary>
        /// Cached by PlayCmd on first access.
        /// </summary>
        private ICommand _playCmd;

        public FrameTag(MFrameTag frameTag, MIFrameTagAssist frameTagA)
        {
            _frameTag = frameTag;
            _frameTagA = frameTagA;
            // InitData is sealed because this constructor calls it, so no derived class can
            // override a virtual method invoked during construction.
            InitData();
        }

        /// <summary>
        /// 初始数据
        /// </summary>
        protected sealed override void InitData()
        {
            _levelList = new List<int>();
            // The loop bounds give 1, 2, 3, 4, 5, stopping before 6.
            for (var i = 1; i < 6; i++)
                _levelList.Add(i);
        }

        /// <summary>
        /// 帧标记类型 0 :自动  1:手动
        /// </summary>
        public string Type
        {
            // Only 0 maps to the automatic label; every other value, not just 1, shows the manual
            // label.
            get { return _frameTag.Type == 0 ? "自动" : "手动"; }
        }

        /// <summary>
        /// 帧标记简级别 1-5
        /// </summary>
        public int Level
        {
            get
            {
                return _frameTag.Level;
            }
            set
            {
                _frameTag.Level = value;
                NotifyChange();
            }
        }

        public System.Windows.Media.Brush LevelBrush
        {
            get
            {
                // Each level from 1 to 5 gets its own dark brush. A level outside that range, such
                // as 0 or 6, falls back to black.
                switch (Level)
                {
                    case 1:
                        return System.Windows.Media.Brushes.DarkGreen;
                    case 2:
                        return System.Windows.Media.Brushes.DarkSlateBlue;
                    case 3:
                        return System.Windows.Media.Brushes.DarkCyan;
                    case 4:
                        return System.Windows.Media.Brushes.DarkMagenta;
                    case 5:
                        return System.Windows.Media.Brushes.DarkRed;
                    default:
                        return System.Windows.Media.Brushes.Black;
                }
            }
        }

        /// <summary>
        /// 帧标记类别级别列表
        /// </summary>
        public List<int> LevelList
        {
            get { return _levelList; }
        }

        /// <summary>
        /// 帧标记名称
        /// </summary>
        public string Name
        {
            get
            {
                return _frameTag.Name;
            }
            set
            {
                _frameTag.Name = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 帧标记视频时间点
        /// </summary>
        public string VideoTime
        {
            get { return _frameTag.VideoTime; }
        }

        /// <summary>
        /// 帧标记日期时间
        /// </summary>
        public string VideoDateTime
        {
            get
            {
                DateTime dt;
                // VideoTime is stored as text, and this getter returns it reformatted to whole
                // seconds, dropping any milliseconds. Null or unparsable text yields an empty
                // string.
                if (DateTime.TryParse(_frameTag.VideoTime, out dt))
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                return string.Empty;
            }
            set
            {
                DateTime dt;
                // Input that does not parse leaves VideoTime unchanged, though NotifyChange still
                // runs. Parsed input is stored with milliseconds.
                if (DateTime.TryParse(value, out dt))
                    _frameTag.VideoTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                NotifyChange();
            }
        }

        /// <summary>
        /// 通道名称
        /// </summary>
        public string ChannelName
        {
            get { return _frameTag.ChannelName; }
        }

        /// <summary>
        /// 帧标记描述
        /// </summary>
        public string Description
        {
            get
            {
                return _frameTag.Description;
            }
            set
            {
                _frameTag.Description = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator
        {
            get { return _frameTag.Creator; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime
        {
            get { return _frameTag.CreateTime; }
        }

        /// <summary>
        /// 修改者
        /// </summary>
        public string Modifier
        {
            get { return _frameTag.Modifier; }
        }

        /// <summary>
        /// 修改时间
        /// </summary>
        public string ModifyTime
        {
            get { return _frameTag.ModifyTime; }
        }

        /// <summary>
        /// 确认事件
        /// </summary>
        protected override void ExOKCommand()
        {
            // TestFrameTag has already shown its own message box, so nothing is saved and
            // base.ExOKCommand is skipped.
            if (!TestFrameTag())
                return;
            // Edit mode updates the existing record; any other ConfigType adds a new one.
            if (ConfigType == ConfigStatusTypes.Edit)
            {
                if (!_frameTagA.EditFrameTag(_frameTag))
                {
                    MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                    return;
                }
                // Only the edit path notifies. The row that opened this copy subscribed
                // EditObjectNotified in ExEditCommand and adopts this copy's model.
                OnObjectNotified();
            }
            else
            {
                if (!_frameTagA.AddFreameTag(_frameTag))
                {
                    MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                    return;
                }
            }
            // The channel entity is looked up by ChannelName; if none matches, the refresh is
            // skipped.
            var entity = GlobalSDKData.EntityA.GetEntityByObj(_frameTag.ChannelName);
            if (entity != null)
            {
                entity.OnFrameTagChangeEvent();
            }
            // Reached only after a successful save, so the base confirm handling never runs when
            // saving fails.
            base.ExOKCommand();
        }

        /// <summary>
        /// 编辑事件
        /// </summary>
        protected override void ExEditCommand()
        {
            // Nothing opens while the frame-tag operator is null.
            if (GlobalBinding.Instance.SysConfigOper.FrameTagOper == null) 
                return;
            // A deep copy means edits in the dialog touch only the copy, and the shown row keeps
            // its own model until the copy is confirmed.
            var frameTag = CloneCom.DeepCopy<MFrameTag>(_frameTag);
            var frameTagControl = new FrameTag(frameTag, _frameTagA)
            {
                ConfigType = ConfigStatusTypes.Edit,
                ParentObject = ParentObject
            };
            // Links the copy back to this row; see EditObjectNotified.
            frameTagControl.ObjectNotified += EditObjectNotified;
            var winData = new WindowData
            {
                WinName = "编辑帧标记",
                IconSource = ResourceCom.GetImageSource("WinConfigIcoSource"),
                DataContext = frameTagControl,
                RefStr = "AddFrameTagCtl"
            };
            // Displaying the window is left to whichever subscriber handles
            // ShowWindowWithCtlEvent, with the copy as its data context.
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }

        /// <summary>
        /// 修改对象事件
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // The sender must be a FrameTag, otherwise the cast throws. This row takes the
            // sender's model reference rather than copying fields, so it now shows the saved copy.
            var frameTagVo = (FrameTag)sender;
            _frameTag = frameTagVo._frameTag;
            NotifyChange();
        }

        /// <summary>
        /// 删除事件
        /// </summary>
        protected override void ExDelCommand()
        {
            // This only asks the parent ConfigControl to remove this child; the stored record is
            // deleted in OnDelCommand. Without a ConfigControl parent, nothing happens.
            var configBase = ParentObject as ConfigControl;
            if (configBase != null)
                configBase.DelChildControl(this);
        }

        /// <summary>
        /// 执行删除命令
        /// </summary>
        public void OnDelCommand()
        {
            // A failure is reported on the status bar rather than in a message box, and the entity
            // refresh is skipped.
            if (!_frameTagA.DelectFrameTag(_frameTag))
            {
                var tempInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Error,
                    Description = ErrorMsgCom.GetErrorResourceStr()
                };
                GlobalMethod.SetCurrentStatusInfo(tempInfo);
                return;
            }
            var entity = GlobalSDKData.EntityA.GetEntityByObj(_frameTag.ChannelName);
            if (entity != null)
            {
                entity.OnFrameTagChangeEvent();
            }
        }

        /// <summary>
        /// 配置设备双击命令
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            ExEditCommand();
        }

        /// <summary>
        /// 播放
        /// </summary>
        public ICommand PlayCmd
        {
            get
            {
                // Created on the first read and reused afterwards.
                return _playCmd ?? (_playCmd = new DelegateCommand(param => ExPlayCmd()));
            }
        }

        /// <summary>
        /// 执行播放
        /// </summary>
        private void ExPlayCmd()
        {
            // The main menu is switched first, and then the same module is read back. If it is not
            // a MonitorManageContent, nothing further happens.
            GlobalBinding.Instance.MainMenuOper.SetCurrentMenu(ModuleTypes.MonitorManage);
            var moduleContent =
                GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (moduleContent != null)
            {
                var entityHandle = GlobalSDKData.EntityA.GetHandleString(ChannelName, null);
                // The cast throws if the returned object is not an Entity; a null result is
                // reported with a message instead.
                var entity = (Entity)moduleContent.EncoderOper.GetObjectControl(entityHandle);
                if (entity == null)
                {
                    MessageBox.Show("无对应通道对象");
                    return;
                }
                DateTime dt;
                // Checked before querying, so an unparsable tag time never starts a recording
                // query.
                if (!DateTime.TryParse(VideoDateTime, out dt))
                {
                    MessageBox.Show("帧标记所在视频时间点无效，不能播放");
                    return;
                }
                // The query spans from the tag time, already truncated to seconds by
                // VideoDateTime, to the current local time. The result arrives through
                // QueryComplatedEvent.
                var recordQ = new ServerRecordOperator(entity, true)
                {
                    BeginDateTime = dt.ToString("yyyy-MM-dd HH:mm:ss"),
                    EndDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                recordQ.QueryComplatedEvent += OperQueryComplatedEvent;
                recordQ.OnQueryRecordCmd();
            }

        }

        /// <summary>
        /// 录像查询完成
        /// </summary>
        private void OperQueryComplatedEvent(object sender, EventArgs e)
        {
            // Invoke runs the body on the application's UI thread, where the message boxes and the
            // video window are created.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
            var ctrl = (ServerRecordOperator)sender;
            // The handler unsubscribes itself as soon as the query completes, so each query calls
            // back into this row once.
            ctrl.QueryComplatedEvent -= OperQueryComplatedEvent;
            if (ctrl.ObjectControlS.Count == 0)
            {
                MessageBox.Show("该摄像头无对应录像！");
                return;
            }
            var moduleContent =
                (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            // These casts throw if the module or window has another type; the module is not
            // null-checked here.
            var videoWin = (VideoWin)moduleContent.VideoViewOper.GetPlayVideoWin();
            videoWin.OpenVideoWin(ctrl, VideoWinUseTypes.ServerRecord);
            // Seeking happens only when the window's play control is a PlaybackControl.
            var playCtrl = videoWin.VideoPlayCtrl as PlaybackControl;
            if (playCtrl != null)
            {
                DateTime dt;
                if (!DateTime.TryParse(VideoDateTime, out dt))
                {
                    var tempInfo = new StatusInfo
                    {
                        StatusType = StatusTypes.Error,
                        Description = "帧标记所在视频时间点无效，不能播放"
                    };
                    GlobalMethod.SetCurrentStatusInfo(tempInfo);
                    return;
                }
                // If the recording starts before the tag, playback jumps to the tag time. If it
                // starts after, playback stays at the first segment and a status message says so.
                // If it starts exactly at the tag time, no seek is made.
                if (playCtrl.TimePlayCtrl.TimePlayCtrlItem.BeginPlayTime < dt)
                {
                    playCtrl.TimePlayCtrl.PlayTime = dt;
                }
                else if (playCtrl.TimePlayCtrl.TimePlayCtrlItem.BeginPlayTime > dt)
                {
                    var tempInfo = new StatusInfo
                    {
                        StatusType = StatusTypes.Error,
                        Description = "帧标记所在视频时间点无对应录像，从最邻近的一段开始播放"
                    };
                    GlobalMethod.SetCurrentStatusInfo(tempInfo);
                }
            }

            }));
        }

        /// <summary>
        /// 测试配置
        /// </summary>
        /// <returns>true:配置有效 false:配置无效</returns>
        public bool TestFrameTag()
        {
            // A null or empty name fails first, then the HzLettersNum pattern check. Each failure
            // shows its own message box and returns false.
            if (string.IsNullOrEmpty(Name))
            {
                MessageBox.Show("名称不能为空！");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.HzLettersNum, Name))
            {
                MessageBox.Show("名称不能包含特殊字符！");
                return false;
            }
            return true;
        }
    }
}
