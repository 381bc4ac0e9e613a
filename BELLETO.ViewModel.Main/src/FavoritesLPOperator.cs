/*
 * Runs the loop playback started from the favorites page: the selected favorites entity supplies
 * the encoders, and the current browsing view supplies the video windows. The constructor binds to
 * the current view and subscribes to view switches, favorites selection changes and favorites item
 * changes. Selection changes rebuild EncoderCol only while the loop is not started, whereas item
 * changes rebuild it at any time. InitPlayContainer picks either checked windows or free windows
 * of the bound view on every tick. Switching views during playback asks the user before the loop
 * moves to the new view.
 */
using System.Text;
using System.Windows;
using Xceed.Wpf;
using Xceed.Wpf.Toolkit;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;


namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 收藏夹页面轮巡按钮操作器
    /// </summary>
    public class FavoritesLPOperator : AVideoWinLTOperator
    {

        private readonly VideoViewOperator _videoViewOper;
        private readonly FavoritesOperator _favOper;
        /// <summary>
        /// Chooses which windows InitPlayContainer collects: false takes checked windows, true
        /// takes visible windows that are empty or already used for loop playback.
        /// </summary>
        private bool _isUseFreeVideoWin;
        private VideoWinOperator _useVideoWinOper;
        private VideoWinOperator _beforeVideoWinOper;
        /// <summary>
        /// Last entity loaded by InitEncoderS, so selecting it again does not rebuild the list.
        /// </summary>
        private Entity _oldEntity;

        /// <summary>
        /// Static, so shared by all instances; guards the EncoderCol rebuild in InitEncoderS.
        /// </summary>
        private static object _syncObj = new object();
        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public FavoritesLPOperator(FavoritesOperator favoritesOper, VideoViewOperator videoViewOper)
        {
            _favOper = favoritesOper;
            _videoViewOper = videoViewOper;
            InitVideoWinOper();
            _videoViewOper.CurrentObjectChanged += VideoViewOperCurrentObjectChanged;
            _favOper.CurrentObjectChanged += EncoderOperCurrentObjectChanged;
            _favOper.ItemChanged += _favOper_ItemChanged;
        }

        void _favOper_ItemChanged()
        {
            ResetEncoderS();
        }

        /// <summary>
        /// 获取或者设置是否使用自由视频窗口,当选中时使用自由视频窗口 和 当前视频预览窗口
        /// </summary>
        public bool IsUseFreeVideoWin
        {
            get
            {
                return _isUseFreeVideoWin;
            }
            set
            {
                _isUseFreeVideoWin = value;
                NotifyChange();
            }
        }
        /// <summary>
        ///获取ComboBox是否可用
        /// </summary>
        public bool ComboxIsEnable
        {
            get
            {
                return !_isPlay && !IsStarted;
            }
        }
        
        /// <summary>
        /// 获取浏览视图操作器
        /// </summary>
        public VideoViewOperator UseVideoViewOper
        {
            get
            {
                return _videoViewOper;
            }
        }
        /// <summary>
        /// 获取或设置视频可见对象操作器,用来预览视频集合
        /// </summary>
        public VideoWinOperator UseVideoWinOper
        {
            get
            {
                return _useVideoWinOper;
            }
            set
            {
                _useVideoWinOper = value;
                // Assigning through the property also activates the matching docked document;
                // InitVideoWinOper sets the field directly and skips that step.
                UseVideoWinOperChanged();
                NotifyChange();
                
            }
        }


        /// <summary>
        /// 处理轮巡暂停状态变化时
        /// </summary>
        protected override void LoopPauseEvent()
        {
            if (VideoWinList.Count > 0)
            {
                for (int i = 0; i < VideoWinList.Count; i++)
                {
                    if (IsPlay)
                    {
                        // Each window's pause flag is set to the inverse of IsPlay.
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
        /// 设置组织树浏览停止轮巡时的窗口容器
        /// </summary>
        protected override void InitPlayContainer()
        {
            // Rebuilt from scratch each tick, so windows that were checked, hidden or freed since
            // the last tick are picked up.
            VideoWinList.Clear();

            if (UseVideoWinOper != null)
            {
                // Checked mode: only checked, visible windows play; unlocked loop windows that no
                // longer qualify are closed.
                if (!_isUseFreeVideoWin)
                {
                    foreach (AVideoWin videoWin in UseVideoWinOper.ObjectControlS)
                    {
                        if (videoWin.IsChecked &&
                            videoWin.HostVis == Visibility.Visible)
                        {
                            VideoWinList.Add(videoWin);
                        }
                        else if (!videoWin.IsLock &&
                                 (videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest)) // -- 解决收藏夹轮巡对监控服务视频的影响问题
                            videoWin.CloseVideoWin();
                    }
                }
                else
                {
                    // Free mode: visible windows that are empty or already loop windows are
                    // reused; collapsed loop windows are closed.
                    foreach (AVideoWin videoWin in UseVideoWinOper.ObjectControlS)
                    {
                        if ((videoWin.VideoWinUseType == VideoWinUseTypes.Empty || 
                            videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest) &&
                            videoWin.HostVis == Visibility.Visible)
                            VideoWinList.Add(videoWin);
                        else if (videoWin.HostVis == Visibility.Collapsed && (videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest))
                            videoWin.CloseVideoWin();
                    }
                }
            }
            ContainerCount = VideoWinList.Count;
        }

        protected override void IsStartedChanged()
        {
            // Rebinds to the current view and reloads encoders; InitEncoderS does nothing once
            // IsStarted is true.
            InitVideoWinOper();
            InitEncoderS();
        }

        private void VideoViewOperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            // Outside playback the handler only falls through to rebinding to the new view.
            if (IsPlay || IsStarted)
            {
                if (_videoViewOper.CurrentObject == null)
                {
                    IsPlay = false;
                    Xceed.Wpf.Toolkit.MessageBox.Show("当前无可用浏览视图，轮巡将暂停");
                    return;
                }
                // A differing _beforeVideoWinOper means the user declined a switch earlier; later
                // switches are then recorded without asking until the playing view is current
                // again. Example: playing on A, switch to B and answer No; switching to C then
                // records C silently, and switching back to A and then to B asks again.
                if (_useVideoWinOper != null && _useVideoWinOper != _beforeVideoWinOper)
                {
                    _beforeVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
                    return;
                }
                MessageBoxResult result;
                if (_useVideoWinOper == null)
                    result = Xceed.Wpf.Toolkit.MessageBox.Show("当前轮巡浏览视图已被关闭，是否在新视图中继续轮巡?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                else
                    result = Xceed.Wpf.Toolkit.MessageBox.Show("正在轮巡，是否将轮巡切换到当前视频预览视图?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Declining keeps playback on the old view and records the new one, so the check
                // above suppresses repeat prompts.
                if (result == MessageBoxResult.No || result == MessageBoxResult.None)
                {
                    _beforeVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
                    return;
                }
                // Accepting closes the old view's playing windows before rebinding.
                if (_useVideoWinOper != null)
                    _useVideoWinOper.CloseAllPlayWin();
            }
            //更新视频可见对象操作器
            if (InitVideoWinOper() && IsStarted)
            {
                OnTimerTick();

                //把Timer的Interval设置为界面设定的时间轮巡
                PlayTimer.Interval = System.TimeSpan.FromSeconds(TimersInterval);

            }
        }

        private void EncoderOperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            InitEncoderS();
        }

        /// <summary>
        /// 已选中的视频窗口的操作器
        /// </summary>
        /// <returns></returns>
        private bool InitVideoWinOper()
        {
            // Returns true only when the bound view changes; a current object that is not a
            // VideoWinOperator unbinds it to null.
            var tempVideoWinOper = _videoViewOper.CurrentObject as VideoWinOperator;
            _beforeVideoWinOper = tempVideoWinOper;
            if (_useVideoWinOper != tempVideoWinOper)
            {
                _useVideoWinOper = tempVideoWinOper;
                NotifyChange();
                return true;
            }
            return false;
        }
        private void InitEncoderS()
        {
            Entity entity;
            if (!IsStarted)
            {
                entity = _favOper.CurrentObject as Entity;
                // Only a non-encoder entity that differs from the last loaded one triggers a
                // rebuild; selecting a single encoder leaves the list unchanged.
                if (entity != null && entity.EntityType != EntityTypes.Encoder && _oldEntity != entity)
                {

                    lock (_syncObj)
                    {
                        EncoderCol.Clear();
                        AddEncoderS(entity);
                    }
                    ControlName = entity.ControlName;
                    _oldEntity = entity;
                }
            }
        }

        private void AddEncoderS(Entity entity)
        {
            // Depth-first: each encoder that is online or allowed to operate is added before its
            // descendants, which sets the playback order, and any child that has children is
            // searched as well.
            foreach (Entity entityItem in entity.ObjectControlS)
            {
                if (entityItem.EntityType == EntityTypes.Encoder && (entityItem.IsOnLine || entityItem.IsAllowOperate))
                    EncoderCol.Add(entityItem);
                if (entityItem.ObjectControlS.Count > 0)
                    AddEncoderS(entityItem);
            }
        }

        private void ResetEncoderS()
        {
            Entity entity = _favOper.CurrentObject as Entity;
            // Unlike InitEncoderS, rebuilds even while started and even for the same entity, so
            // changes to the favorites contents take effect.
            if(entity!=null && entity.EntityType != EntityTypes.Encoder)
            {
                EncoderCol.Clear();
                AddEncoderS(entity);
                ControlName = entity.ControlName;
                _oldEntity = entity;
            }
    }

        private void UseVideoWinOperChanged()
        {
            // Activates the docked document whose DataContext is the chosen operator, bringing the
            // playing view to the front.
            foreach (AvalonDock.DocumentContent item in _videoViewOper.DockingOper.DockingManager.Documents)
        {
                if (item.DataContext == _useVideoWinOper)
                {
                    if (!item.IsActiveContent)
                        item.Activate();
                }
            }
        }

    }

}
