/*
 * Supplies the encoders and target video screens for a loop test whose timing and playback live in
 * the base class. Encoders are collected from the selected node of either an entity tree or a
 * favorites list, and targets from the screens of the current TV wall layout. Handlers for
 * selection, reorder and item changes rebuild the encoder list only while the loop is not started.
 * Layout changes during a running loop ask the user before switching and closing the old layout's
 * screens. IsEnabled follows whether the layout has a usable wall screen.
 */
using System;
using System.Linq;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 电视墙循环测试操作类。
    /// </summary>
    public class TVWallLoopTestOperator : ATVWallLTOperator
    {
        #region ==字段==

        /// <summary>
        /// Exactly one of this and _favOper is set, depending on the constructor; InitEncoderS and
        /// ResetEncoderS pick whichever is non-null.
        /// </summary>
        private readonly EntityOperator _encoderOper;
        
        private readonly FavoritesOperator _favOper;

        private readonly TVWallLayoutOperator _tvWallLayoutOper;

        /// <summary>
        /// Selects which screen filter InitPlayContainer applies.
        /// </summary>
        private bool _isUseFreeVideoWin;

        private TVWallLayout _useTVWallLayout;

        /// <summary>
        /// Last layout selected in the layout operator. When it differs from the layout in use, a
        /// change made while running is recorded without asking the user.
        /// </summary>
        private TVWallLayout _beforeTVWallLayout;

        //临时变量
        private Entity _oldEntity;

        /// <summary>
        /// Static, so the lock is shared by all instances; it guards only the clear-and-refill in
        /// InitEncoderS.
        /// </summary>
        private static object _syncObj = new object();

        #endregion

        #region ==构造函数==

        /// <summary>
        /// 使用编码器组的构造函数，主要为拓扑图提供。
        /// </summary>
        /// <param name="encoderOper"></param>
        /// <param name="tvWallLayoutOper"></param>
        public TVWallLoopTestOperator(EntityOperator encoderOper, TVWallLayoutOperator tvWallLayoutOper)
        {
            _encoderOper = encoderOper;
            _tvWallLayoutOper = tvWallLayoutOper;

            // Runs before IsEnabled is computed, so that value reflects the currently selected
            // layout.
            InitTVWallLayout();

            _encoderOper.CurrentObjectChanged += EncoderOperCurrentObjectChanged;
            _encoderOper.Ordered += _encoderOper_Ordered;
            _tvWallLayoutOper.CurrentObjectChanged += TVWallLayoutOperCurrentObjectChanged;
            IsEnabled = _useTVWallLayout != null && GetScreenCount(_useTVWallLayout.ObjectControlS);

            GlobalManager.EventAggreator.GetEvent<UIDecoderStatusChangedEvent>().Subscribe(OnDecoderStatusChanged);

            // Only the entity-tree constructor sets the loop type.
            CurrentLTType = TVWallLTType.TVWall;
        }

        /// <summary>
        /// 使用收藏夹的构造函数，主要为收藏夹提供。
        /// </summary>
        /// <param name="favoritesOper"></param>
        /// <param name="tvWallLayoutOper"></param>
        public TVWallLoopTestOperator(FavoritesOperator favoritesOper, TVWallLayoutOperator tvWallLayoutOper)
        {
            // Favorites variant: item edits rebuild the encoder list through ResetEncoderS, and
            // the loop type is left at its default.
            _favOper = favoritesOper;
            _tvWallLayoutOper = tvWallLayoutOper;

            InitTVWallLayout();

            _favOper.CurrentObjectChanged += EncoderOperCurrentObjectChanged;
            _favOper.ItemChanged += _favOper_ItemChanged;
            _tvWallLayoutOper.CurrentObjectChanged += TVWallLayoutOperCurrentObjectChanged;
            IsEnabled = _useTVWallLayout != null && GetScreenCount(_useTVWallLayout.ObjectControlS);

            GlobalManager.EventAggreator.GetEvent<UIDecoderStatusChangedEvent>().Subscribe(OnDecoderStatusChanged);
        }

        #endregion

        #region ==事件操作==

        private void _favOper_ItemChanged()
        {
            ResetEncoderS();
        }

        private void OnDecoderStatusChanged(bool val)
        {
            if (_useTVWallLayout != null)
                IsEnabled = GetScreenCount(_useTVWallLayout.ObjectControlS);
        }

        /// <summary>
        /// Returns true at the first wall screen with either a host decoder, or a host channel
        /// whose MDScreenCount is not -1 with multi-device enabled; &amp;&amp; binds tighter than
        /// ||. An empty list gives false.
        /// </summary>
        private bool GetScreenCount(ControlDataCollection list)
        {
            var result = false;

            if (list.Count <= 0)
                return result;

            foreach (var c in list)
            {
                var screen = (TVWallScreen) c;
                if (screen.HostChannel != null && screen.MDScreenCount != -1 && screen.IsMultiDeviceEnable ||
                    screen.HostDecoder != null)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// After a reorder, ResetEncoderS is used because it skips the same-entity check and so
        /// refills the list in the new order.
        /// </summary>
        private void _encoderOper_Ordered()
        {
            _encoderOper.UpdateEntityOrder();
            ResetEncoderS();
        }
        
        private void TVWallLayoutOperCurrentObjectChanged(object sender, EventArgs e)
        {
            // While running, a null layout pauses the loop. After the user has declined one
            // switch, later changes are only recorded, until the selection returns to the layout
            // in use.
            if (IsPlay || IsStarted)
            {
                if (_tvWallLayoutOper.CurrentObject == null)
                {
                    IsPlay = false;
                    MessageBox.Show("当前无可用电视墙布局，轮巡将暂停");
                    return;
                }

                if (_useTVWallLayout != null && _useTVWallLayout != _beforeTVWallLayout)
                {
                    _beforeTVWallLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
                    return;
                }
                
                var dr = MessageBox.Show("正在轮巡，是否将轮巡切换到当前电视墙布局?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // A closed dialog (None) is treated like No: the loop keeps its current layout.
                if (dr == MessageBoxResult.No || dr == MessageBoxResult.None)
                {
                    _beforeTVWallLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
                    return;
                }

                if (_useTVWallLayout != null)
                    _useTVWallLayout.CloseAllPlayScreen();
            }

            // The immediate tick and interval reset happen only if the layout actually changed and
            // the loop is started. When not running, the new layout is taken without asking.
            if (InitTVWallLayout() && IsStarted)
            {
                OnTimerTick();
                PlayTimer.Interval = TimeSpan.FromSeconds(TimersInterval);
            }
        }

        #endregion

        #region ==属性==

        /// <summary>
        /// 是否使用自由视频窗口。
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
        /// 当前使用的电视墙。
        /// </summary>
        public TVWallLayout UseTVWallLayout
        {
            get { return _useTVWallLayout; }
            set
            {
                _useTVWallLayout = value;
                NotifyChange();
            }
        }

        #endregion

        #region ==基类重载==

        protected override void LoopPauseEvent()
        {
        }

        /// <summary>
        /// 初始化播放控件容器。
        /// </summary>
        protected override void InitPlayContainer()
        {
            // The list is rebuilt from scratch, and ContainerCount becomes 0 when no layout is
            // selected.
            VideoScreenCol.Clear();
            if (_useTVWallLayout != null)
            {
                //不适用自由视频窗口
                if (!_isUseFreeVideoWin)
                {
                    //循环并在可播放窗口清单里添加可播放窗口
                    foreach (ControlData tw in _useTVWallLayout.ObjectControlS) 
                    {
                        var twScreen = (TVWallScreen)tw;
                        foreach (ControlData dw in twScreen.ObjectControlS)
                        {
                            var dwScreen = (VideoScreen)dw;

                            // Wall mode keeps only screens whose three-state check is true and
                            // whose host is visible.
                            var isUse = dwScreen.IsCheckedThree != null && dwScreen.IsCheckedThree.Value && dwScreen.HostVis == Visibility.Visible;

                            if (!isUse) continue;

                            var videoWin = dwScreen;
                            if (videoWin.IsCheckedThree != null && videoWin.IsCheckedThree.Value &&
                                videoWin.HostVis == Visibility.Visible)
                            {
                                VideoScreenCol.Add(videoWin);
                            }
                        }
                    }
                }
                else //使用自由视频窗口
                {
                    foreach (ControlData tw in _useTVWallLayout.ObjectControlS)
                    {
                        var twScreen = (TVWallScreen)tw;
                        foreach (ControlData dw in twScreen.ObjectControlS)
                        {
                            var dwScreen = (VideoScreen)dw;
                            //此为自由模式不属于解码器电视墙
                            //可以设置视频窗口用途或者就是指定为循环测试
                            if((dwScreen.VideoWinUseType == VideoWinUseTypes.Empty || dwScreen.VideoWinUseType == VideoWinUseTypes.LoopTest) && dwScreen.HostVis == Visibility.Visible)
                            VideoScreenCol.Add(dwScreen);
                        }
                    }
                }
            }
            ContainerCount = VideoScreenCol.Count;
        }

        /// <summary>
        /// 轮巡状态变换处理。
        /// </summary>
        protected override void IsStartedChanged()
        {
            // InitEncoderS does nothing while started, so only a transition to stopped can refill
            // the encoders.
            InitEncoderS();
        }

        #endregion

        #region ==私有方法==

        private void EncoderOperCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            InitEncoderS();
        }

        /// <summary>
        /// Always records the selection as _beforeTVWallLayout; returns true only when it replaced
        /// the layout in use.
        /// </summary>
        private bool InitTVWallLayout()
        {
            var tvWallLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
            _beforeTVWallLayout = tvWallLayout;
            if (_useTVWallLayout != tvWallLayout)
            {
                _useTVWallLayout = tvWallLayout;
                NotifyChange();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skipped while started. It only rebuilds for a non-encoder node that differs from the
        /// last one loaded, so reselecting the same group keeps the list.
        /// </summary>
        private void InitEncoderS()
        {
            if (!IsStarted)
            {
                var entity = _encoderOper != null ? _encoderOper.CurrentObject as Entity : _favOper.CurrentObject as Entity;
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

        /// <summary>
        /// Depth-first over the tree: it adds encoders that are online or allowed to operate, and
        /// descends into any child with children, encoders included.
        /// </summary>
        private void AddEncoderS(Entity entity)
        {
            foreach (Entity entityData in entity.ObjectControlS)
            {
                if (entityData.EntityType == EntityTypes.Encoder && (entityData.IsOnLine || entityData.IsAllowOperate))
                    EncoderCol.Add(entityData);
                if (entityData.ObjectControlS.Count > 0)
                    AddEncoderS(entityData);
            }
        }

        /// <summary>
        /// Like InitEncoderS but without the same-entity check and without the lock; used after
        /// reorders and favorites item edits.
        /// </summary>
        private void ResetEncoderS()
        {
            if (!IsStarted)
            {
                var entity = _encoderOper != null ? _encoderOper.CurrentObject as Entity : _favOper.CurrentObject as Entity;
                if (entity != null && entity.EntityType != EntityTypes.Encoder)
                {
                    EncoderCol.Clear();
                    AddEncoderS(entity);
                    ControlName = entity.ControlName;
                    _oldEntity = entity;
                }
            }
        }

        #endregion

    }
}
