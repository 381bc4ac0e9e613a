/*
 * Keeps a grid of video-window view models and hands out windows for new playback, adding, showing
 * or hiding windows as the chosen layout changes. A layout command first sets LayoutType, which
 * may switch the selected window between RealTime and RealTimeSub use. It then sets LayoutCount,
 * whose change runs LayoutCountChanged to create, reveal or hide and pause windows, while a list
 * of checkbox items is kept index-aligned with them. Each created window reports use and closing
 * through events that maintain the _openWins set under a lock, and the close methods iterate that
 * set. GetFreeWin picks a target by empty state, the VideoOpenMode parameter, the last selected
 * window or a round-robin cursor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using System.Windows.Media;
using BELLETO.Model.Data;
using WPFCtl.Simple;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 视频窗口操作器
    /// </summary>
    public class VideoWinOperator : OperatorControl
    {
        /// <summary>
        /// 正播状态的窗口集合
        /// </summary>
        protected ControlDataCollection _openWins;
        /// <summary>
        /// Recorded by SetLayoutCount as the layout type applied together with the last window
        /// count.
        /// </summary>
        protected LayoutTypes _lastLayoutType;

        /// <summary>
        /// 上一次选中的视频窗口
        /// </summary>
        private AVideoWin _lastVideoWin;

        /// <summary>
        /// 窗口超过排序的checkbox
        /// </summary>
        private ObservableCollection<VideoWinCheckBoxItems> _openWinCheckBoxItem;

        /// <summary>
        /// 窗口超过排序的checkbox
        /// </summary>
        public ObservableCollection<VideoWinCheckBoxItems> OpenWinCheckBoxItems
        {
            get { return _openWinCheckBoxItem; }
            set
            {
                _openWinCheckBoxItem = value;
                this.NotifyChange("OpenWinCheckBoxItems");
            }
        }
        /// <summary>
        /// Static, so one lock guards _openWins updates across every operator instance.
        /// </summary>
        private static object _syncObj = new object();

        protected LayoutTypes _layoutType;

        /// <summary>
        /// Number of windows the current layout wants; ExSetLayoutCmd sets it from the integer
        /// value of the layout enum.
        /// </summary>
        private int _layoutCount;

        protected ICommand _setLayoutCmd;

        /// <summary>
        /// When true and the layout is FullPane, LayoutCount changes skip re-laying out windows,
        /// and GetFreeWin takes the first visible window whatever its use.
        /// </summary>
        protected bool _isFullControl = false;

        /// <summary>
        /// 布局行数
        /// </summary>
        protected int _rowCount = 5;
        /// <summary>
        /// 布局列数
        /// </summary>
        protected int _columnCount = 5;

        /// <summary>
        /// Round-robin cursor into _objectControlS, used by GetFreeWin when no empty window exists;
        /// wrapped back to 0 once it reaches _layoutCount.
        /// </summary>
        private int _winIndex;
        /// <summary>
        /// Window count of the previously applied layout; -1 before the first one, so the first
        /// LayoutCountChanged always takes the growing branch.
        /// </summary>
        private int _videoWinCount = -1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public VideoWinOperator()
        {
            // Play-count changes refresh the VisList and ConVis bindings; audio-open events close
            // audio on other windows.
            BELLETO.Model.Common.GlobalManager.EventAggreator.GetEvent<CustVideoPlayCountChangeEvent>().Subscribe(OnCustVideoPlayCountChanged);
            BELLETO.Model.Common.GlobalManager.EventAggreator.GetEvent<AudioOpenEvent>().Subscribe(OnAudioOpen);
            InitData();
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        protected sealed override void InitData()
        {
            // Both collections must exist before ExSetLayoutCmd below, which fills _objectControlS
            // and OpenWinCheckBoxItems in step.
            _objectControlS = new ControlDataCollection();
            _openWins = new ControlDataCollection();
            OpenWinCheckBoxItems = new ObservableCollection<VideoWinCheckBoxItems>();
            CurrentObjectChanged += VideoWinOperatorCurrentObjectChanged;
            // Builds the initial windows; CurrentObject is still null here, so OnLayoutTypeChanged
            // returns early and only the count change does work.
            ExSetLayoutCmd(LayoutTypes.L_2X2);
        }

        /// <summary>
        /// Remembers the newly selected window for GetFreeWin and OnAudioOpen, and points the
        /// keyboard's RelationEncoder at that window's encoder entity.
        /// </summary>
        private void VideoWinOperatorCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            // A null selection leaves _lastVideoWin pointing at the previously selected window.
            if (e.NewValue == null) return;
            _lastVideoWin = (VideoWin)e.NewValue;
            if (BELLETO.Model.ISDK.GlobalSDKData.KeyboardA != null && _lastVideoWin.RelationEncoder != null)
                BELLETO.Model.ISDK.GlobalSDKData.KeyboardA.RelationEncoder = _lastVideoWin.RelationEncoder.EntityItem;
        }

        /// <summary>
        /// If the last selected window has audio open, closes its audio; otherwise closes audio on
        /// every other window that has it open.
        /// </summary>
        private void OnAudioOpen(bool isCLose)
        {
            var lastVideo = _lastVideoWin as VideoWin;
            if (lastVideo == null) return;
            if (lastVideo.IsAudioOpen && lastVideo.VoiceIntercom != null)
            {
                // Dispatcher.Invoke runs the block synchronously on the UI thread, since it
                // changes button state and runs a command.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    lastVideo.VoiceIntercom.CloseAudio(false);
                    lastVideo.IsAudioOpen = false;
                    lastVideo.MicTagButton.IsChecked = false;
                    lastVideo.SoundTagButton.IsChecked = false;
                    lastVideo.SoundTagButton.ControlCommand.Execute(null);
                }));
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    VideoWin lastAudioVideo;
                    foreach (var item in _objectControlS)
                    {
                        if (((VideoWin)item).IsAudioOpen && ((VideoWin)item).VoiceIntercom != null)
                        {
                            lastAudioVideo = item as VideoWin;
                            // The current window, matched by Hwnd, keeps its audio; only the
                            // others are closed.
                            if (((VideoWin)_currentObject).Hwnd != lastAudioVideo.Hwnd)
                            {
                                lastAudioVideo.VoiceIntercom.CloseAudio(false);
                                lastAudioVideo.IsAudioOpen = false;
                                lastAudioVideo.MicTagButton.IsChecked = false;
                                lastAudioVideo.SoundTagButton.IsChecked = false;
                                lastAudioVideo.SoundTagButton.ControlCommand.Execute(null);
                            }
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// 布局行数
        /// </summary>
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                _rowCount = value;
                this.NotifyChange();
            }
        }

        /// <summary>
        /// 布局列数
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                _columnCount = value;
                this.NotifyChange();
            }
        }

        public LayoutTypes LayoutType
        {
            get { return _layoutType; }
            set
            {
                _layoutType = value;
                OnLayoutTypeChanged();
                this.NotifyChange();
            }
        }

        /// <summary>
        /// 布局类型改变后
        /// </summary>
        private void OnLayoutTypeChanged()
        {

            // Nothing to switch until a window is selected, which is the case during InitData.
            if (CurrentObject == null) return;
            VideoWin v;
            // Single-window layouts: a selected window with a play control in RealTimeSub use is
            // reopened on its encoder in RealTime use.
            if (_layoutType == LayoutTypes.FullPane || _layoutType == LayoutTypes.L_1X1)
            {
                v = (VideoWin)CurrentObject;
                if (v.VideoPlayCtrl != null && v.VideoWinUseType == VideoWinUseTypes.RealTimeSub)
                {
                    var entity = v.RelationEncoder;
                    v.OpenVideoWin(entity, VideoWinUseTypes.RealTime);
                }
            }
            else
            {
                // Multi-window layouts: a real-time window is reopened in RealTimeSub use only
                // when its IsOpenSub flag is set; otherwise it keeps its current use.
                v = (VideoWin)CurrentObject;
                if (v.VideoPlayCtrl != null && (v.VideoWinUseType == VideoWinUseTypes.RealTime || v.VideoWinUseType == VideoWinUseTypes.RealTimeF || v.VideoWinUseType == VideoWinUseTypes.RealTimeSub))
                {
                    var entity = v.RelationEncoder;
                    if (v.IsOpenSub)
                    {
                        v.OpenVideoWin(entity, VideoWinUseTypes.RealTimeSub);
                    }
                }
            }
        }
        public ImageSource LayoutImage
        {
            get
            {
                // The resource key is built from the layout's integer value; a value of 4, for
                // instance, gives "BTViewLayout_4ESource".
                return ResourceCom.GetImageSource(string.Format("BTViewLayout_{0}ESource",(int)_layoutType));
            }
        }

        public int LayoutCount
        {
            get { return _layoutCount; }
            set
            {
                _layoutCount = value;
                // Equivalent to skipping the re-layout only when _isFullControl is set and the
                // layout is FullPane; the new count is stored and announced either way.
                if (!_isFullControl || (_isFullControl && _layoutType != LayoutTypes.FullPane))
                    SetLayoutCount();
                NotifyChange("LayoutCount");
            }
        }
        public List<Visibility> VisList
        {
            get
            {
                // Refreshes the shared list on every read, so a NotifyChange("VisList") makes
                // bindings pick up the current global values.
                GlobalVMData.SetVisList();
                return GlobalVMData.VisList;
            }
        }
        public Visibility ConVis
        {
            get
            {
                Visibility vis = Visibility.Visible;

                // Reads IsCustVideoPlayCount with "True" as the default; bool.Parse accepts "True"
                // or "False" in any case and throws on other text. The control is collapsed when
                // the value is true.
                var gml = BELLETO.Model.Common.GlobalManager.ParamM["IsCustVideoPlayCount", "True"];
                var old = bool.Parse(gml);
                if (old)
                {
                    vis = Visibility.Collapsed;
                }
                else
                {
                    vis = Visibility.Visible;
                }
                return vis;
            }
            // The assigned value is ignored; assigning only raises the change notification so
            // bindings re-read the getter.
            set
            {
                this.NotifyChange();
            }
        }
        public ICommand SetLayoutCmd
        {
            get
            {
                // Created lazily on first access and cached.
                return _setLayoutCmd ?? (_setLayoutCmd = new DelegateCommand(ExSetLayoutCmd));
            }
        }

        /// <summary>
        /// Command handler; the layout enum value doubles as the window count.
        /// </summary>
        protected void ExSetLayoutCmd(object obj)
        {
            // Any argument other than a LayoutTypes value is ignored.
            if (obj == null || !(obj is LayoutTypes)) return;
            _isFullControl = false;
            // LayoutType is set before LayoutCount, so the selected window's use is switched
            // before windows are shown or hidden.
            LayoutType = (LayoutTypes)obj;
            LayoutCount = (int)obj;
        }

        /// <summary>
        /// 设置布局数量
        /// </summary>
        public void SetLayoutCount()
        {
            // Order matters: LayoutCountChanged compares against _videoWinCount, which must still
            // hold the previous count, so it is updated only afterwards.
            LayoutCountChanged(_layoutCount);
            _lastLayoutType = _layoutType;
            _videoWinCount = _layoutCount;
        }

        /// <summary>
        /// 布局数量改变后
        /// </summary>
        /// <param name="layoutCount"></param>
        private void LayoutCountChanged(int layoutCount)
        {
            // Windows are only appended, never removed, so currentCount can exceed layoutCount
            // after a larger earlier layout. OpenWinCheckBoxItems must stay index-aligned with
            // _objectControlS because both are indexed with the same i.
            int currentCount = _objectControlS.Count;

            // Growing or equal count. With 4 windows created and a new count of 9, windows 0–3 are
            // revealed and resumed and 4–8 are created. Windows past layoutCount keep their state:
            // with 9 created, previous 4 and new 6, windows 0–5 are shown and 6–8 stay hidden.
            if (layoutCount >= _videoWinCount)
            {
                // 添加窗口
                for (int i = 0; i < layoutCount; ++i)
                {
                    if (i < currentCount)
                    {
                        ((AVideoWin)_objectControlS[i]).HostVis = Visibility.Visible;
                        OpenWinCheckBoxItems[i].HostVis = Visibility.Visible;
                        OpenWinCheckBoxItems[i].IsChecked = true;
                        ((VideoWin)_objectControlS[i]).PauseVideoWin(false);
                    }
                    else
                    {
                        // 创建一个新的视频窗
                        var videoWin = CreateVideoWin();
                        // Display names carry a 1-based number, so index 0 becomes "窗口1".
                        videoWin.ControlName = "窗口" + (i + 1);
                        // 默认选中
                        videoWin.IsChecked = true;

                        // 记录父节点
                        videoWin.ParentObject = this;

                        // 设置事件处理
                        videoWin.CloseOtherEvent += new EventHandler(VideoWinCloseOtherEvent);
                        // These handlers let the operator track each window's use and closing in
                        // _openWins and act on its close-others requests.
                        videoWin.UsedEvent += new EventHandler(VideoWinUsedEvent);
                        videoWin.ClosedEvent += new EventHandler(VideoWinClosedEvent);

                        // 添加到集合之中
                        _objectControlS.Add(videoWin);

                        //添加视频窗操作结果
                        VideoWinCheckBoxItems vwCheckBox = new VideoWinCheckBoxItems();
                        vwCheckBox.IsChecked = true;
                        vwCheckBox.ControlName = "窗口" + (i + 1);

                        // The checkbox item links back to its window through ParentObject.
                        vwCheckBox.ParentObject = videoWin;
                        OpenWinCheckBoxItems.Add(vwCheckBox);

                    }
                }
            }
            else if (layoutCount < _videoWinCount)
            {

                // Shrinking count, e.g. from 9 to 4: windows 0–3 are shown and resumed, and
                // windows 4–8 are hidden, paused and unchecked but kept for later reuse.
                for (int i = 0; i < layoutCount; ++i)
                {
                    ((AVideoWin)_objectControlS[i]).HostVis = Visibility.Visible;
                    ((VideoWin)_objectControlS[i]).PauseVideoWin(false);


                    OpenWinCheckBoxItems[i].IsChecked = true;
                    OpenWinCheckBoxItems[i].HostVis = Visibility.Visible;
                }
                // The upper bound is the previous count, so windows already hidden beyond it are
                // not touched again.
                for (int i = layoutCount; i < _videoWinCount; ++i)
                {
                    ((AVideoWin)_objectControlS[i]).HostVis = Visibility.Collapsed;
                    ((VideoWin)_objectControlS[i]).PauseVideoWin(true);
                    OpenWinCheckBoxItems[i].IsChecked = false;
                    OpenWinCheckBoxItems[i].HostVis = Visibility.Collapsed;
                }
            }


            NotifyChange();
        }

        /// <summary>
        /// 创建视频窗的实例
        /// </summary>
        /// <returns></returns>
        private AVideoWin CreateVideoWin()
        {
            // Created by type name through CreatorCom; the result is cast to AVideoWin here and to
            // VideoWin elsewhere, so it must be both.
            return (AVideoWin)CreatorCom.CreateObject("BELLETO.ViewModel.Main", "VideoWin");
        }


        /// <summary>
        /// _openWins lists windows that reported use and have not yet reported closing; adding does
        /// not check for duplicates.
        /// </summary>
        private void VideoWinUsedEvent(object sender, EventArgs e)
        {
            lock (_syncObj)
            {
                _openWins.Add((AVideoWin)sender);
            }
        }

        private void VideoWinClosedEvent(object sender, EventArgs e)
        {
            lock (_syncObj)
            {
                // Only windows present in the set are removed, so a close from a window never
                // recorded as used changes nothing.
                if (_openWins.Contains((AVideoWin)sender))
                {
                    _openWins.Remove((AVideoWin)sender);
                }
            }
        }

        /// <summary>
        /// 关闭视频窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoWinCloseOtherEvent(object sender, EventArgs e)
        {
            // Works on a copied list of every open window except the sender, so if closing raises
            // ClosedEvent and changes _openWins, the loop is unaffected.
            List<AVideoWin> lstVideoWins = _openWins.Cast<AVideoWin>().Where(videoWin => sender != videoWin).ToList();
            foreach (AVideoWin videoWin in lstVideoWins)
            {
                videoWin.CloseVideoWin();
            }
        }

        /// <summary>
        /// 回放播放次数更新
        /// </summary>
        /// <param name="isChange"></param>
        private void OnCustVideoPlayCountChanged(bool isChange)
        {
            // Bindings re-read VisList and ConVis after the play-count setting changes.
            NotifyChange("VisList");
            NotifyChange("ConVis");
        }

        /// <summary>
        /// 获得一个空闲的视频窗
        /// </summary>
        /// <returns></returns>
        public AVideoWin GetFreeWin()
        {

            // With a layout count of zero or less there is no window to give, so null is returned.
            if (_layoutCount <= 0)
            {
                return null;
            }

            AVideoWin resAble = null;

            // In full control, the first visible window is returned, even if it is busy.
            if (_isFullControl)
            {
                foreach (AVideoWin win in _objectControlS.Cast<AVideoWin>().Where(win => win.HostVis != Visibility.Collapsed))
                {
                    resAble = win;
                    break;
                }
            }
            else
            {
                // Otherwise the first empty, visible window is taken, and the round-robin cursor
                // restarts at 0.
                foreach (AVideoWin win in _objectControlS.Cast<AVideoWin>().Where(win => win.VideoWinUseType == VideoWinUseTypes.Empty && win.HostVis != Visibility.Collapsed))
                {
                    resAble = win;
                    _winIndex = 0;
                    break;
                }

                // When VideoOpenMode is not "True", the last selected window replaces even an
                // empty window found above.
                if (BELLETO.Model.Common.GlobalManager.ParamM["VideoOpenMode", "True"] != "True")
                {
                    if (_lastVideoWin != null)
                    {
                        resAble = _lastVideoWin;
                    }
                }

                if (resAble == null)
                {
                    // Round robin over the first _layoutCount windows: with a layout of 4 and
                    // _winIndex 3, window 3 is returned and the cursor moves to 4, then wraps to
                    // 0.
                    if (BELLETO.Model.Common.GlobalManager.ParamM["VideoOpenMode", "True"] == "True")
                    {
                        if (_winIndex >= _layoutCount) _winIndex = 0;
                        resAble = _objectControlS[_winIndex] as AVideoWin;
                        _winIndex += 1;
                        if (_winIndex >= _layoutCount) _winIndex = 0;
                    }
                    else
                    {
                        // Falls back to the first window when no window was ever selected.
                        if (_lastVideoWin != null)
                            resAble = _lastVideoWin;
                        else
                            resAble = (AVideoWin)_objectControlS[0];
                    }
                }
            }
            NotifyChange();
            return resAble;
        }

        /// <summary>
        /// 获得空闲的视频窗（非释放状态）
        /// </summary>
        /// <returns></returns>
        public AVideoWin GetEmptyWin()
        {

            if (_layoutCount <= 0)
            {
                return null;
            }

            // Unlike GetFreeWin, it never falls back to a busy window and never moves the cursor;
            // it returns null if no visible empty window exists.
            return _objectControlS.Cast<AVideoWin>().FirstOrDefault((win) => win.VideoWinUseType == VideoWinUseTypes.Empty && win.HostVis == Visibility.Visible);
        }

        /// <summary>
        /// 根据数据关闭播放窗口
        /// </summary>
        /// <param name="obj"></param>
        public void CloseByObject(object obj)
        {
            // Every open window is asked to close for obj, and CloseVideoWin decides whether it
            // does; the loop runs over a copy of _openWins.
            List<AVideoWin> lstVideoWins = _openWins.Cast<AVideoWin>().ToList();
            foreach (AVideoWin videoWin in lstVideoWins)
            {
                videoWin.CloseVideoWin(obj);
            }
        }

        /// <summary>
        /// 关闭所有播放窗口
        /// </summary>
        public void CloseAllPlayWin()
        {
            // Iterates a copy, so if closing removes windows from _openWins through ClosedEvent,
            // the loop is not disturbed.
            List<AVideoWin> lstVideoWins = _openWins.Cast<AVideoWin>().ToList();
            foreach (AVideoWin videoWin in lstVideoWins)
            {
                videoWin.CloseVideoWin();
            }
        }

    }
}
