/*
 * Abstract view-model base for one video window. Derived classes open and close the stream through
 * OpenVideoWin, CloseVideoWin and ExCloseCmd, while this class keeps the window's title, use type,
 * lock, visibility and error state for binding. The use type decides whether the window counts as
 * used, and the background and player visibilities follow from it. The close and close-other
 * commands route into ExCloseCmd and CloseOtherEvent, and UsedEvent, ClosedEvent and
 * PlayBackOpenChanged let the owner track the window. SetOpenError is the shared failure path
 * after an open attempt and reads _videoWinUseTypeTemp and _encoderTemp, so both must be set
 * before it runs.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using ThreadState = System.Threading.ThreadState;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 视频窗口
    /// </summary>
    public abstract class AVideoWin : ObjectControl
    {
        #region 属性、方法

        #region 属性

        #region 公共属性
        /// <summary>
        /// 实时监视
        /// </summary>
        public const VideoWinUseTypes RealTimeType = VideoWinUseTypes.RealTime | VideoWinUseTypes.SimpleRT |
                                               VideoWinUseTypes.LoopTest | VideoWinUseTypes.SimpleLP|
                                               VideoWinUseTypes.DGZoom | VideoWinUseTypes.RealTimeF |
                                               VideoWinUseTypes.LoopTestF|VideoWinUseTypes.RealTimeSub;

        /// <summary>
        /// 回看视频
        /// </summary>
        public const VideoWinUseTypes PlaybackType = VideoWinUseTypes.ServerRecord | VideoWinUseTypes.LocalRecord|VideoWinUseTypes.ServerRecordF;

        /// <summary>
        ///     窗口使用的临时变量
        /// </summary>
        protected VideoWinUseTypes _videoWinUseTypeTemp;
        /// <summary>
        ///     相关联的终端（临时变量 只有终端 要使用 窗口的时候 会赋值 否则一直都是空的）
        /// </summary>
        protected Entity _encoderTemp;
        /// <summary>
        ///     窗口标题
        /// </summary>
        protected string _name;
        /// <summary>
        ///     窗口使用类型
        /// </summary>
        protected VideoWinUseTypes _videoWinUseType;
        /// <summary>
        ///     回看窗口是第几个显示
        /// </summary>
        protected VideoPlayTypes _videoPlayType;
        /// <summary>
        ///     是否在窗口层级的最前面
        /// </summary>
        protected Visibility _hostVis;
        /// <summary>
        ///     锁定视频窗口
        /// </summary>
        protected bool _isLock;

        /// <summary>
        /// 错误提示
        /// </summary>
        protected string _errorMsg;
        /// <summary>
        /// 视频播放错误种类
        /// </summary>
        protected VideoPlayErrorTypes _videoPlayErrorType;

        /// <summary>
        ///  循环测试暂停状态
        /// </summary>
        private bool _isLoopPause;

        /// <summary>
        /// 是否开启副码流
        /// </summary>
        public bool IsOpenSub { get; set; }

        #region Command
        private ICommand _closeCmd;
        /// <summary>
        ///     窗口的关闭命令
        /// </summary>
        public ICommand CloseCmd
        {
            // The command is created on first read and the same instance is returned afterwards,
            // so every binding holds one object. Executing it runs the derived class's ExCloseCmd.
            get { return _closeCmd ??
                         (_closeCmd = new DelegateCommand(o => ExCloseCmd()));}
        }

        /// <summary>
        ///     关闭其它窗口命令
        /// </summary>
        private ICommand _closeOtherCmd;

        /// <summary>
        /// 关闭其它窗口的命令
        /// </summary>
        public ICommand CloseOtherCmd
	    {
            // Executing this command only raises CloseOtherEvent. The window closes nothing by
            // itself; the subscriber decides which other windows to close.
            get { return _closeOtherCmd ?? (_closeOtherCmd = new DelegateCommand(o => ExCloseOtherCmd()));}
	    }
        #endregion

        #region 页面绑定数据
        /// <summary>
        /// 相关联的终端
        /// </summary>
        public Entity RelationEncoder { get { return _encoderTemp; } }
        /// <summary>
        ///     窗口标题
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyChange();
            }
        }
        /// <summary>
        ///     窗口使用类型
        /// </summary>
        public VideoWinUseTypes VideoWinUseType
        {
            get { return _videoWinUseType; }
            set
            {
                _videoWinUseType = value;
                NotifyChange();
            }
        }
        /// <summary>
        ///     回看窗口是第几个显示
        /// </summary>
        public VideoPlayTypes VideoPlayType
        {
            get { return _videoPlayType; }
            set
            {
                _videoPlayType = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 窗口控件是否显示
        /// </summary>
        public Visibility HostVis
        {
            get { return _hostVis; }
            set
            {
                _hostVis = value;
                NotifyChange();
            }
        }
        /// <summary>
        ///     锁定视频窗口
        /// </summary>
        public bool IsLock
        {
            get { return _isLock; }
            set
            {
                _isLock = value;
                NotifyChange();
            }
        }
        /// <summary>
        ///     错误提示
        /// </summary>
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 视频播放错误种类
        /// </summary>
        public VideoPlayErrorTypes VideoPlayErrorType
        {
            get { return _videoPlayErrorType; }
            set
            {
                _videoPlayErrorType = value;
                // An open failure replaces the title with the related entity's ControlName by
                // writing the field, so no separate Name notification is raised here. _encoderTemp
                // must already hold the entity when OpenError is assigned.
                if (_videoPlayErrorType == VideoPlayErrorTypes.OpenError)
                    _name = _encoderTemp.ControlName;
                NotifyChange();
            }
        }

        #endregion

        #region 绑定到界面数据
        #region 使用属性
        /// <summary>
        ///     窗口是否已被占用
        /// </summary>
        public bool IsUsed { get { return !(_videoWinUseType == VideoWinUseTypes.Empty); } }

        /// <summary>
        ///     背景控件的可见性
        /// </summary>
        public Visibility BackVis { get { return IsUsed ? Visibility.Collapsed : Visibility.Visible; } }

        /// <summary>
        ///     播放控件的可见性
        /// </summary>
        public Visibility WinVis { get { return IsUsed ? Visibility.Visible : Visibility.Collapsed; } }
        #endregion
        /// <summary>
        ///  循环测试暂停状态
        /// </summary>
        public bool IsLoopPause
        {
            get { return _isLoopPause; }
            set
            {
                _isLoopPause = value;
                NotifyChange();
            }
        }

        #endregion

        #endregion
        #endregion
        #region 关闭其它窗口事件
        /// <summary>
        ///     关闭其它窗口事件
        /// </summary>
        public event EventHandler CloseOtherEvent;
        /// <summary>
        ///  关闭其它窗口方法
        /// </summary>
        public void  ExCloseOtherCmd()
        {
            // The event is raised with this window as sender and null arguments. With no
            // subscriber the command does nothing.
            if (CloseOtherEvent != null) CloseOtherEvent(this,null);
        }
        #endregion

        #region 方法

        #region 基类
        /// <summary>
        ///     用于打开一个窗口
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="useType"></param>
        public abstract void OpenVideoWin(object obj, VideoWinUseTypes useType);

        /// <summary>
        /// 打开音频
        /// </summary>
        public abstract void OpenAudio();

        /// <summary>
        /// 关闭音频
        /// </summary>
        public abstract void CloseAudio();
        /// <summary>
        ///     用于关闭分配给这个视频窗口的obj对象
        /// </summary>
        /// <param name="obj"></param>
        public abstract void CloseVideoWin(object obj);

        /// <summary>
        /// 关闭并重置视频窗口
        /// </summary>
        protected abstract void ExCloseCmd();

        /// <summary>
        /// 手动关闭视频窗口
        /// </summary>
        public void CloseVideoWin()
        {
            // Public entry to the same close path as CloseCmd. The window host calls it after a
            // video window it opened has closed.
            ExCloseCmd();
        }
        #endregion

        #region 是否已使用事件
        /// <summary>
        ///     窗口被启用事件
        /// </summary>
        public event EventHandler UsedEvent;
        /// <summary>
        /// 触发窗口使用事件
        /// </summary>
        public void OnUsedEvent()
        {
            // A window whose use type is DGZoom never raises UsedEvent, so listeners hear only of
            // other use types. With no handler nothing happens.
            if (UsedEvent != null && _videoWinUseType != VideoWinUseTypes.DGZoom)
            {
                UsedEvent(this, null);
            }
        }
        #endregion

        #region  打开回放事件
        /// <summary>
        /// 打开回放窗口事件
        /// </summary>
        public event Action<VideoWin> PlayBackOpenChanged;
        /// <summary>
        /// 触发打开回放窗口事件
        /// </summary>
        public void OnPlayBackOpenChanged(VideoWin videoWin)
        {
            if (PlayBackOpenChanged != null) PlayBackOpenChanged(videoWin);
        }
        #endregion
        #region 被释放事件
        /// <summary>
        ///     窗口已关闭事件
        /// </summary>
        public event EventHandler ClosedEvent;
        /// <summary>
        ///     触发窗口关闭事件
        /// </summary>
        protected void OnClosedEvent()
        {
            // Derived classes raise this after closing the window; it carries null event
            // arguments.
            if (ClosedEvent != null)
                ClosedEvent(this, null);
        }
        #endregion
        
        /// <summary>
        /// 设置打开失败状态并显示错误信息
        /// </summary>
        protected void SetOpenError()
        {
            //用于区分轮巡和单景
            if (_videoWinUseTypeTemp == VideoWinUseTypes.LoopTest || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleLP
                || _videoWinUseTypeTemp == VideoWinUseTypes.SimpleRT || _videoWinUseTypeTemp == VideoWinUseTypes.LoopTestF)
            {
                // Only these four use types keep the window shown with an error inside it. For
                // example, SimpleRT takes this branch, while RealTime falls to the message box
                // below.
                _encoderTemp.EntityState = EntityStates.Error;
                _errorMsg = ErrorMsgCom.GetErrorResourceStr();
                // The fields are written directly, and the VideoPlayErrorType setter on the next
                // line then renames the window and raises the one change notification. Because the
                // temporary use type becomes the real one, IsUsed turns true and the error shows
                // in place.
                _videoWinUseType = _videoWinUseTypeTemp;
                VideoPlayErrorType = VideoPlayErrorTypes.OpenError;
                // UsedEvent is raised only after the state is set, so listeners see the window as
                // used and already carrying its error.
                OnUsedEvent();
            }
            else
            {
                _encoderTemp.EntityState = EntityStates.Error;
                // Other use types leave the window's use type as it was and report the failure in
                // a message box instead.
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
            }
            // In both branches the play type is cleared, and the failed entity is marked selected
            // after its state was set to Error.
            _videoPlayType = VideoPlayTypes.Empty;
            _encoderTemp.IsSelected = true;
        }
        #endregion
        #endregion
    }
}
