/*
 * Runs real-time video polling. It gathers the online or operable encoders under the node selected
 * in an encoder tree or in a favorites tree, chooses which video view shows them, and fills
 * VideoWinList with the windows the AVideoWinLTOperator base cycles through. The two constructors
 * differ only in which tree they watch; the other operator field stays null, and InitEncoderS and
 * ResetEncoderS use whichever one is set. If the view changes while polling, the user is asked
 * whether to move the poll to the new view. A view whose layout is still empty is waited for
 * through its LayoutCount change. The encoder list cannot change while IsStarted is true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System.ComponentModel;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 实时视频轮询控制器
    /// </summary>
    public class RealTimeLPOperator : AVideoWinLTOperator
    {

        public RealTimeLPOperator(EntityOperator encoderOper, VideoViewOperator videoViewOper)
        {
            _encoderOper = encoderOper;
            _videoViewOper = videoViewOper;

            // The initial view is chosen before the handlers are hooked up, so the first view
            // change is compared against it.
            InitVideoWinOper();

            _videoViewOper.CurrentObjectChanged += VideoViewOperCurrentObjectChanged;
            _encoderOper.CurrentObjectChanged += EncoderOperCurrentObjectChanged;
            _encoderOper.Ordered += _encoderOper_Ordered;

        }

        public RealTimeLPOperator(FavoritesOperator favoritesOper, VideoViewOperator videoViewOper)
        {
            _favOper = favoritesOper;
            _videoViewOper = videoViewOper;

            InitVideoWinOper();

            _videoViewOper.CurrentObjectChanged += VideoViewOperCurrentObjectChanged;
            _favOper.CurrentObjectChanged += EncoderOperCurrentObjectChanged;
            // Favorites also raise ItemChanged when an encoder moves, which rebuilds the list
            // without reordering.
            _favOper.Ordered += _favOper_Ordered;
            _favOper.ItemChanged += _favOper_ItemChanged;

        }

        /// <summary>
        /// 编码器排序
        /// </summary>
        private void _encoderOper_Ordered()
        {
            // The entity order is updated before ResetEncoderS, so the rebuilt list follows the
            // new order.
            _encoderOper.UpdateEntityOrder();
            ResetEncoderS();
        }
        /// <summary>
        /// 收藏节点下编码器位置改变
        /// </summary>
        private void _favOper_ItemChanged()
        {
            ResetEncoderS();
        }

        /// <summary>
        /// 收藏节点下组织排序
        /// </summary>
        private void _favOper_Ordered()
        {
            _favOper.UpdateEntityOrder();
            ResetEncoderS();
        }

        /// <summary>
        /// 是否自用浏览窗体
        /// </summary>
        private bool _isUseFreeVideoWin;
        /// <summary>
        /// Selects the branch InitPlayContainer takes: either the checked windows of a fixed view,
        /// or the free windows of the current view.
        /// </summary>
        public bool IsUseFreeVideoWin
        {
            get { return _isUseFreeVideoWin; }
            set
            {
                _isUseFreeVideoWin = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 轮询方式
        /// </summary>
        public bool ComboxIsEnable
        {
            // The polling-mode choice is locked while polling plays or is started.
            get { return !_isPlay && !IsStarted; }
        }
        public VideoViewOperator UseVideoViewOper
        {
            get { return _videoViewOper; }
        }

        /// <summary>
        /// 当前使用的视图
        /// </summary>
        private VideoWinOperator _useVideoWinOper;
        public VideoWinOperator UseVideoWinOper
        {
            get { return _useVideoWinOper; }
            set
            {
                _useVideoWinOper = value;
                UseVideoWinOperChanged();
                NotifyChange();
            }
        }

        private void UseVideoWinOperChanged()
        {
            // Polling is enabled only while a view is assigned.
            IsEnabled = !(_useVideoWinOper == null);

            //强制激活轮询当前使用的显示窗体
            foreach (AvalonDock.DocumentContent dc in _videoViewOper.DockingOper.DockingManager.Documents)
            {
                if (dc.DataContext == _useVideoWinOper)
                {
                    if (!dc.IsActiveContent) dc.Activate();
                }
            }

        }

        protected override void LoopPauseEvent()
        {
            if (VideoWinList.Count > 0)
            {
                // Each window's IsLoopPause is set to the opposite of IsPlay, so pausing the loop
                // pauses every window in it.
                for (int i = 0; i < VideoWinList.Count; i++)
                {
                    if (IsPlay)
                    {
                        VideoWinList[i].IsLoopPause = false;
                    }
                    else
                    {
                        VideoWinList[i].IsLoopPause = true;
                    }
                }
            }
        }

        /// <summary>
        /// Counts how many times this operator raised GlobalManager.CurrentVideoPlayCount, so it
        /// can give back exactly that many.
        /// </summary>
        private int _countedPlayCount;

        /// <summary>
        /// 初始化处理
        /// </summary>
        protected override void InitPlayContainer()
        {
            if (VideoWinList.Count > 0)
            {
                // Gives back this operator's share of the global play count. Example: with 3
                // counted and 5 windows in the list, the global count drops by 3, but never below
                // zero. The list size also caps the number given back.
                foreach (var item in VideoWinList)
                {
                    //可用视频播放窗个数减1
                    if (_countedPlayCount <= 0) break;
                    _countedPlayCount--;
                    if (GlobalManager.CurrentVideoPlayCount > 0) GlobalManager.CurrentVideoPlayCount--;
                }
            }
            VideoWinList.Clear();
            _countedPlayCount = 0;

            if (_useVideoWinOper != null)
            {
                // There are four cases: fixed view or free view, each with or without a custom
                // loop count.
                bool isCustomLoopCount = GlobalVMData.IsCustomLoopCount;
                int useWinIndex = 0;
                if (!_isUseFreeVideoWin)
                {
                    if (isCustomLoopCount)
                    {
                        // Checkboxes and ObjectControlS are matched by position: useWinIndex moves
                        // forward once per checkbox. ObjectControlS therefore needs at least as
                        // many entries as OpenWinCheckBoxItems.
                        foreach (var pcheckBoxItem in _useVideoWinOper.OpenWinCheckBoxItems)
                        {
                            var checkBoxItem = pcheckBoxItem;
                            if (checkBoxItem.IsChecked && checkBoxItem.HostVis == Visibility.Visible)
                            {
                                //设置窗体数小于指定窗体数
                                VideoWin winItem = _useVideoWinOper.ObjectControlS[useWinIndex] as VideoWin;
                                useWinIndex++;
                                // Example: CustomLoopCount 4 with 6 checked, visible windows. The
                                // first 4 are added; the other 2 are closed if they are unlocked
                                // LoopTest windows and are then skipped.
                                if (VideoWinList.Count < GlobalVMData.CustomLoopCount)
                                {
                                    VideoWinList.Add(winItem);
                                    //增加可用视频播放窗个数
                                    if (GlobalManager.IsCustVideoPlayCount)
                                    {
                                        GlobalManager.CurrentVideoPlayCount++;
                                        _countedPlayCount++;
                                    }
                                }
                                else
                                {
                                    //超出指定窗体数，关闭
                                    if (!winItem.IsLock && winItem.VideoWinUseType == VideoWinUseTypes.LoopTest) winItem.CloseVideoWin();
                                    continue;
                                }
                                //打开同时关闭
                                if (!winItem.IsLock && winItem.VideoWinUseType == VideoWinUseTypes.LoopTest) winItem.CloseVideoWin();
                            }
                            else
                            {
                                VideoWin item = _useVideoWinOper.ObjectControlS[useWinIndex] as VideoWin;
                                useWinIndex++;
                                // Unchecked or hidden windows are closed unless they show
                                // real-time, server-record or local-record video.
                                if (item.VideoWinUseType != VideoWinUseTypes.RealTime && item.VideoWinUseType != VideoWinUseTypes.ServerRecord && item.VideoWinUseType != VideoWinUseTypes.LocalRecord)
                                {
                                    item.CloseVideoWin();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a custom count, every checked, visible window is added with no
                        // cap, and the play count is not touched.
                        foreach (var pcheckBoxItem in _useVideoWinOper.OpenWinCheckBoxItems)
                        {
                            var checkBoxItem = pcheckBoxItem;
                            if (checkBoxItem.IsChecked && checkBoxItem.HostVis == Visibility.Visible)
                            {
                                VideoWin winItem = _useVideoWinOper.ObjectControlS[useWinIndex] as VideoWin;
                                useWinIndex++;
                                VideoWinList.Add(winItem);
                                //打开同时关闭
                                if (!winItem.IsLock && winItem.VideoWinUseType == VideoWinUseTypes.LoopTest) winItem.CloseVideoWin();
                            }
                            else
                            {
                                VideoWin item = _useVideoWinOper.ObjectControlS[useWinIndex] as VideoWin;
                                useWinIndex++;
                                if (item.VideoWinUseType != VideoWinUseTypes.RealTime && item.VideoWinUseType != VideoWinUseTypes.ServerRecord && item.VideoWinUseType != VideoWinUseTypes.LocalRecord)
                                {
                                    item.CloseVideoWin();
                                }
                            }
                        }
                    }

                }
                else
                {
                    //继续浏览窗体
                    IEnumerable<ControlData> sortWinItems = null;
                    IEnumerable<ControlData> unSortWinItems = null;
                    if (isCustomLoopCount)
                    {
                        //设置窗体数小于指定窗体数
                        sortWinItems = _useVideoWinOper.ObjectControlS.Take(GlobalVMData.CustomLoopCount);
                        unSortWinItems = _useVideoWinOper.ObjectControlS.Skip(GlobalVMData.CustomLoopCount);
                        //提示
                        StatusInfo statusInfo = new StatusInfo
                        {
                            StatusType = StatusTypes.Msg,
                            Description = string.Format("当前已启用自定义巡检窗格数，最大巡检窗格为{0}", GlobalVMData.CustomLoopCount)
                        };
                        GlobalMethod.SetCurrentStatusInfo(statusInfo);
                    }
                    else
                    {
                        sortWinItems = _useVideoWinOper.ObjectControlS;
                    }
                    //需要轮询的视图
                    foreach (var controlData in sortWinItems)
                    {
                        var videoWin = (AVideoWin)controlData;
                        // Only visible windows that are empty or already polling are taken, so
                        // windows showing other video keep it. A collapsed polling window is
                        // closed instead.
                        if ((videoWin.VideoWinUseType == VideoWinUseTypes.Empty || videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest) && videoWin.HostVis == Visibility.Visible)
                        {
                            VideoWinList.Add(videoWin);
                        }
                        else if (videoWin.HostVis == Visibility.Collapsed && videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest)
                        {
                            videoWin.CloseVideoWin();
                        }
                    }
                    if (unSortWinItems != null)
                    {
                        foreach (var controlData in unSortWinItems)
                        {
                            var videoWin = (AVideoWin)controlData;
                            //关闭
                            if (!videoWin.IsLock && videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest) videoWin.CloseVideoWin();
                        }
                    }
                }
            }


            // The base class gets the number of windows it can cycle through; this is 0 when no
            // view is set.
            ContainerCount = VideoWinList.Count;
        }

        protected override void IsStartedChanged()
        {
            // The view is refreshed first. InitEncoderS returns early while IsStarted is true, so
            // the encoder list is rebuilt only when polling stops.
            InitVideoWinOper();
            InitEncoderS();
        }

        /// <summary>
        /// 视图控制器当前对象改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VideoViewOperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            if (IsPlay || IsStarted)
            {
                // When the view goes away during polling, IsPlay is set to false and the user is
                // told that polling is paused.
                if (_videoViewOper.CurrentObject == null)
                {
                    IsPlay = false;
                    Xceed.Wpf.Toolkit.MessageBox.Show("当前无可用浏览视图，轮巡将暂停");
                    return;
                }
                // When the polled view differs from the last view seen, the new current view is
                // only recorded and nothing else happens.
                if (_useVideoWinOper != null && _useVideoWinOper != _beforeVideoWinOper)
                {
                    _beforeVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
                    return;
                }
                var currentVideo = (VideoWinOperator)_videoViewOper.CurrentObject;
                // A view with no layout yet cannot give windows, so the switch waits for
                // LayoutCount to become non-zero.
                if (currentVideo.LayoutCount == 0) currentVideo.PropertyChanged += CurrentOperPropertyChanged;
                else
                    ControlCurrentObjectChanged();
            }
            else if (!IsStarted)
            {
                // When idle, the poll simply follows the current view.
                InitVideoWinOper();
            }
        }

        /// <summary>
        /// 视图布局被操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentOperPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LayoutCount")
            {
                //取消事件绑定
                var videoWin = (VideoWinOperator)sender;
                // The handler stays attached until LayoutCount becomes non-zero, then detaches so
                // it runs the switch only once.
                if (videoWin.LayoutCount == 0) return;
                videoWin.PropertyChanged -= CurrentOperPropertyChanged;
                ControlCurrentObjectChanged();
            }
        }

        /// <summary>
        /// 调用轮巡窗体更改处理
        /// </summary>
        private void ControlCurrentObjectChanged()
        {
            //正在浏览，则关闭原窗口
            if (IsPlay || IsStarted)
            {

                MessageBoxResult result;

                // The two prompts tell apart a polled view that was closed and a switch away from
                // a view that still exists.
                if (_useVideoWinOper == null)
                    result = Xceed.Wpf.Toolkit.MessageBox.Show("当前轮巡浏览视图已被关闭，是否在新视图中继续轮巡?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                else
                    result = Xceed.Wpf.Toolkit.MessageBox.Show("正在轮巡，是否将轮巡切换到当前视频预览视图?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);

                // Declining, or closing the dialog, records the current view as seen and keeps
                // polling the old view.
                if (result == MessageBoxResult.No || result == MessageBoxResult.None)
                {
                    _beforeVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
                    return;
                }

                // The old view's play windows are closed before the poll moves to the new view.
                if (_useVideoWinOper != null) _useVideoWinOper.CloseAllPlayWin();

            }

            //初始化轮询视频窗体
            if (InitVideoWinOper() && IsStarted)
            {
                OnTimerTick();
                PlayTimer.Interval = TimeSpan.FromSeconds(TimersInterval);
            }

        }

        /// <summary>
        /// 用于轮询的编码器个数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EncoderOperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            InitEncoderS();
        }

        /// <summary>
        /// 初始化轮训控制器
        /// </summary>
        /// <returns></returns>
        private bool InitVideoWinOper()
        {
            //设置默认窗体为浏览窗体
            var curVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
            // The last-seen view is updated on every call, even when the polled view stays the
            // same.
            _beforeVideoWinOper = curVideoWinOper;
            if (_useVideoWinOper != curVideoWinOper)
            {
                // The field is assigned directly and not through UseVideoWinOper, so no document
                // is activated here.
                _useVideoWinOper = curVideoWinOper;
                IsEnabled = !(_useVideoWinOper == null);

                NotifyChange();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 初始化选择的编码器
        /// </summary>
        private void InitEncoderS()
        {
            // The encoder set stays fixed while polling is started.
            if (IsStarted) return;

            var entity = _encoderOper != null ? _encoderOper.CurrentObject as Entity : _favOper.CurrentObject as Entity;
            // Nothing happens when the selection is itself an encoder or is the same node as last
            // time. Only container nodes are expanded into encoders.
            if (entity != null && entity.EntityType != EntityTypes.Encoder && _oldEntity != entity)
            {
                // The rebuild is locked on _syncObj.
                lock (_syncObj)
                {
                    EncoderCol.Clear();
                    AddEncoderS(entity);
                }
                ControlName = entity.ControlName;
                _oldEntity = entity;
            }
        }

        /// <summary>
        /// 添加编码器
        /// </summary>
        /// <param name="entity"></param>
        private void AddEncoderS(Entity entity)
        {
            // Walks the tree depth-first in child order and adds encoders that are online or
            // allowed to operate. It recurses into any child that has children, encoders included.
            foreach (Entity tchildEntity in entity.ObjectControlS)
            {
                if (tchildEntity.EntityType == EntityTypes.Encoder && (tchildEntity.IsOnLine || tchildEntity.IsAllowOperate)) EncoderCol.Add(tchildEntity);
                if (tchildEntity.ObjectControlS.Count > 0) AddEncoderS(tchildEntity);
            }
        }
        /// <summary>
        /// 重新设置排序
        /// </summary>
        private void ResetEncoderS()
        {
            // Unlike InitEncoderS, this rebuilds even for the same node, so a reorder takes
            // effect, and it does not take the lock.
            if (IsStarted) return;

            var entity = _encoderOper != null ? _encoderOper.CurrentObject as Entity : _favOper.CurrentObject as Entity;
            if (entity != null && entity.EntityType != EntityTypes.Encoder)
            {
                EncoderCol.Clear();
                AddEncoderS(entity);
                ControlName = entity.ControlName;
                _oldEntity = entity;
            }
        }

        /// <summary>
        /// The lock is static, so all RealTimeLPOperator instances share it.
        /// </summary>
        private static readonly object _syncObj = new object();
        private readonly EntityOperator _encoderOper;
        private readonly FavoritesOperator _favOper;
        private readonly VideoViewOperator _videoViewOper;

        /// <summary>
        /// The last view this operator has seen. VideoViewOperCurrentObjectChanged compares it with
        /// the polled view to decide whether a change needs a prompt.
        /// </summary>
        private VideoWinOperator _beforeVideoWinOper;
        /// <summary>
        /// The node the encoder list was last built from, used by InitEncoderS to skip rebuilding
        /// for the same selection.
        /// </summary>
        private Entity _oldEntity;


    }
}
