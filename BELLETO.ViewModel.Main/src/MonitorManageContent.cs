/*
 * Content of the monitoring module. It holds the operators behind the module, creates each on
 * first read, and tears them down: encoder trees, the video view, alarm-linked and
 * favorites-linked real-time video, local recording and favorites. Both RealTimeLPOperator
 * instances share the single VideoViewOperator, so reading either one forces that getter and the
 * matching source getter. AppExit and UpdateNotify release operators in a fixed order, and
 * _isRefresh decides whether the docking layout and the static event-link data are kept.
 * MonitorEventLinkOperator is initialised in AppInit and refreshed at the end of each
 * UpdateNotify.
 */
using System.Windows;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 监控实时视频数据
    /// </summary>
    public class MonitorManageContent : ContentData
    {
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void AppInit()
        {
            // The static event-link data is set up when the module starts.
            MonitorEventLinkOperator.InitData();
        }

        /// <summary>
        /// 结束
        /// </summary>
        public override void AppExit()
        {
            // Cleanup goes through the fields, not the properties, so operators that were never
            // created are not built just to be cleaned.
            if (_encoderOper != null)
                _encoderOper.CleanData();
            if (_lpEncoderOper != null)
                _lpEncoderOper.CleanData();
            if (_realTimeLPOper != null)
                _realTimeLPOper.OnStopCmd();
            if (_videoViewOper!=null)
                _videoViewOper.CleanData();
            // When _isRefresh is set, the docking layout, the VideoViewOperator instance and the
            // static event-link data are kept. Otherwise all three are cleaned up or dropped.
            // _videoViewOper.CleanData above runs in both cases.
            if(!_isRefresh)
            {
                // 调度的时候不需要执行这个方法
                if (_videoViewOper!=null && _videoViewOper.DockingOper!=null)
                    _videoViewOper.DockingOper.CleanData();
                _videoViewOper = null;
                MonitorEventLinkOperator.CleanData();
            }
            // Nulling these fields makes the getters build fresh operators on next access;
            // _favOper and _realTimeFavLPOper are not reset here.
            _localRecordOper = null;
            _encoderOper = null;
            _lpEncoderOper = null;
            _realTimeLPOper = null;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void UpdateNotify()
        {
            // This follows the same order as AppExit, but the operators stay in place. The
            // event-link refresh at the end runs after any cleanup.
            if (_encoderOper != null)
                _encoderOper.UpdateNotify();
            if (_lpEncoderOper != null)
                _lpEncoderOper.UpdateNotify();
            if (_realTimeLPOper != null)
                _realTimeLPOper.OnStopCmd();
            if (_videoViewOper != null)
                _videoViewOper.CleanData();
            if (!_isRefresh)
            {
                if (_videoViewOper != null && _videoViewOper.DockingOper != null)
                    _videoViewOper.DockingOper.CleanData();
                MonitorEventLinkOperator.CleanData();
            }
            MonitorEventLinkOperator.RefreshMethod();
        }

        /// <summary>
        /// 编码器 操作者
        /// </summary>
        private EntityOperator _encoderOper;

        /// <summary>
        /// 编码器对象
        /// </summary>
        public EntityOperator EncoderOper
        {
            // Created on first read with the encoder entity type and the "Monitor" key; the setter
            // raises a change notification, the first-read creation does not.
            get { return _encoderOper ?? (_encoderOper = new EntityOperator(EntityTypes.Encoder, "Monitor")); }
            set
            {
                _encoderOper = value;
                NotifyChange();
            }
        }
        
        private VideoViewOperator _videoViewOper;
        /// <summary>
        /// 视频操作者
        /// </summary>
        public VideoViewOperator VideoViewOper
        {
            // Read-only and created on first read; after AppExit nulls the field, the next read
            // builds a new view.
            get { return _videoViewOper ?? (_videoViewOper = new VideoViewOperator()); }
        }
        
        /// <summary>
        /// 编码器 操作者
        /// </summary>
        private EntityOperator _lpEncoderOper;

        /// <summary>
        /// 编码器对象
        /// </summary>
        public EntityOperator LPEncoderOper
        {
            // A separate encoder tree under the "MonitorLP" key, passed into RealTimeLPOper.
            get { return _lpEncoderOper ?? (_lpEncoderOper = new EntityOperator(EntityTypes.Encoder, "MonitorLP")); }
            set
            {
                _lpEncoderOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 报警实时视频数据操作者
        /// </summary>
        private RealTimeLPOperator _realTimeLPOper;
        /// <summary>
        /// 报警关联实时视频操作者
        /// </summary>
        public RealTimeLPOperator RealTimeLPOper
        {
            get
            {
                // Reading this creates LPEncoderOper and VideoViewOper if needed, since both are
                // passed to the new operator.
                return _realTimeLPOper ??
                    (_realTimeLPOper = new RealTimeLPOperator(LPEncoderOper, VideoViewOper));
            }
            set
            {
                _realTimeLPOper = value;
                NotifyChange();
            }
        }

        private LocalRecordOpertaor _localRecordOper;
        /// <summary>
        /// 实时视频的本地录制数据操作者
        /// </summary>
        public LocalRecordOpertaor LocalRecordOper
        {
            get { return _localRecordOper ?? (_localRecordOper = new LocalRecordOpertaor("Monitor")); }
            set { _localRecordOper = value; }
        }

        private FavoritesOperator _favOper;
        /// <summary>
        /// 收藏夹操作者
        /// </summary>
        public FavoritesOperator FavOper
        {
            // AppExit does not clear this field, so the same favorites operator remains after the
            // module exits.
            get { return _favOper ?? (_favOper = new FavoritesOperator("MonitorFavorites")); }
            set
            {
                _favOper = value;
                NotifyChange();
            }
        }

        private RealTimeLPOperator _realTimeFavLPOper;
        /// <summary>
        /// 报警实时视频数据操作者
        /// </summary>
        public RealTimeLPOperator RealTimeFavLPOper
        {
            get
            {
                // Pairs the favorites operator with the shared video view, where RealTimeLPOper
                // uses the LP encoder tree instead.
                return _realTimeFavLPOper ??
                    (_realTimeFavLPOper = new RealTimeLPOperator(FavOper, VideoViewOper));
            }
            set
            {
                _realTimeFavLPOper = value;
                NotifyChange();
            }
        }

        public int ControlIndex
        {
            // Index 0 when PTZ control is allowed, 1 otherwise; it is recomputed on each read and
            // raises no notification.
            get {return GlobalBinding.Instance.AccessOper.IsPTZControl ? 0 : 1; }
        }

        /// <summary>
        /// 是否能使用收藏夹
        /// </summary>
        public Visibility IsUseFavorites
        {
            get {
                // Maps the favorites switch straight to Visible or Collapsed for binding.
                if (GlobalVMData.IsUseFav)
                    return Visibility.Visible;
                return Visibility.Collapsed;
                   
            }
        }
    }
}
