/*
 * Acts as the view model for browsing the GIS map. It holds one MGISMapAssist and creates child
 * operators on first access for the map source, data groups, saved views, video windows and loop
 * play. CleanData closes open video windows and stops loop play, then drops the cached children so
 * the getters build fresh ones. ConfigRefresh runs CleanData after a configuration change and then
 * raises ConfigRefreshed. Two VideoWin instances share one close handler, and a command switches
 * the GIS management content out of explorer mode.
 */
using System;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using WPFCtl.Complex;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using System.Windows;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client;
using System.Windows.Input;
using BELLETO.Model.Common;
using ExtendCtl.ArcGIS;
using System.Windows.Interop;
namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// GIS地图文件管理操作器
    /// </summary>
    public class GISMapExplorerOperator : OperatorControl
    {
        /// <summary>
        /// Passed to the source, group and saved-view operators, so they read and save the same map
        /// data.
        /// </summary>
        private readonly MGISMapAssist _gisMapA;

        /// <summary>
        /// GIS地图管理操作辅助
        /// </summary>
        public MGISMapAssist GISMapA
        {
            get { return _gisMapA; }
        }

        #region 二级菜单

        private GISMapSourceOperator _gisMapSourceOper;
        private GISMapDataGroupOperator _gisMapDataGroupOper;
        private GISMapFavoriteOperator _gisMapFavoriteOper;
        private VideoWinOperator _videoWinOper;
        private PlanarMapLPOperator _mapLoopTestOper;
        private VideoWin _realTimeVideoWin;
        private VideoWin _tempVideoWin;
        private bool _isInfoTabOpen;
        private int _infoTabIndex;
        #region Command
        private ICommand _goToExplorerOrConfigCmd;
        #endregion
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mGISMapA">GIS地图辅助类</param>
        public GISMapExplorerOperator(MGISMapAssist mGISMapA)
        {
            _gisMapA = mGISMapA;
            this._isInfoTabOpen = false;
            // When IsGISOpenLoopList is empty, it is written back with the value read using "True"
            // as the default.
            if (string.IsNullOrEmpty(GlobalManager.ParamM["IsGISOpenLoopList"]))
                GlobalManager.ParamM["IsGISOpenLoopList"] = GlobalManager.ParamM["IsGISOpenLoopList", "True"];
        }

        #region 二级菜单处理
        /// <summary>
        /// 地图数据源操作器
        /// </summary>
        public GISMapSourceOperator GISMapSourceOper
        {
            get { return _gisMapSourceOper ?? (_gisMapSourceOper = new GISMapSourceOperator(_gisMapA)); }
        }

        /// <summary>
        /// 地图数据分组操作器
        /// </summary>
        public GISMapDataGroupOperator GISMapDataGroupOper
        {
            get { return _gisMapDataGroupOper ?? (_gisMapDataGroupOper = new GISMapDataGroupOperator(_gisMapA)); }
        }

        /// <summary>
        /// 地图预存视角操作器
        /// </summary>
        public GISMapFavoriteOperator GISMapFavoriteOper
        {
            get { return _gisMapFavoriteOper ?? (_gisMapFavoriteOper = new GISMapFavoriteOperator(_gisMapA)); }
        }

        /// <summary>
        /// 视频窗口操作器
        /// </summary>
        public VideoWinOperator VideoWinOper
        {
            get
            {
                // Created on first access as a 4-row, 1-column grid with LayoutType Grid5 and
                // LayoutCount 4.
                return _videoWinOper ?? (_videoWinOper = new VideoWinOperator()
                {
                    RowCount = 4,
                    ColumnCount = 1,
                    LayoutType = LayoutTypes.Grid5,
                    LayoutCount = 4
                });
            }
        }

        /// <summary>
        /// 当前地图浏览轮巡操作器
        /// </summary>
        public PlanarMapLPOperator MapLoopTestOper
        {
            // Getting this also creates VideoWinOper if needed, because the loop operator is built
            // on it.
            get { return _mapLoopTestOper ?? (_mapLoopTestOper = new PlanarMapLPOperator(this.VideoWinOper)); }
            set { _mapLoopTestOper = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 实时视频窗口
        /// </summary>
        public VideoWin RealTimeVideoWin
        {
            get
            {
                // The window is created on first access, with the shared close handler attached.
                if (this._realTimeVideoWin == null)
                {
                    this._realTimeVideoWin = new VideoWin();
                    this._realTimeVideoWin.ClosedEvent += VideoWinClosedEvent;
                }
                return this._realTimeVideoWin;
            }
            set { _realTimeVideoWin = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 临时视频窗口
        /// </summary>
        public VideoWin TempVideoWin
        {
            get
            {
                if (this._tempVideoWin == null)
                {
                    this._tempVideoWin = new VideoWin();
                    this._tempVideoWin.ClosedEvent += VideoWinClosedEvent;
                }
                return this._tempVideoWin;
            }
            set { _tempVideoWin = value; this.NotifyChange(); }
        }

        /// <summary>
        /// 信息窗口是否打开
        /// </summary>
        public bool IsInfoTabOpen
        {
            get { return this._isInfoTabOpen; }
            set
            {
                this._isInfoTabOpen = value;
                this.NotifyChange();
            }
        }

        /// <summary>
        /// 信息窗口索引
        /// </summary>
        public int InfoTabIndex
        {
            get { return this._infoTabIndex; }
            set
            {
                this._infoTabIndex = value;
                this.NotifyChange();
            }
        }

        /// <summary>
        /// Closing either window also closes whichever of the two windows is still in use.
        /// </summary>
        private void VideoWinClosedEvent(object sender, EventArgs e)
        {
            if (this._realTimeVideoWin != null && this._realTimeVideoWin.IsUsed)
                this._realTimeVideoWin.CloseVideoWin();
            if (this._tempVideoWin != null && this._tempVideoWin.IsUsed)
                this._tempVideoWin.CloseVideoWin();
        }

        /// <summary>
        /// 地图图层完全重刷新（配置发生修改时）
        /// </summary>
        public void ConfigRefresh()
        {
            // The order matters: the message box shows first, then CleanData resets state,
            // NotifyChange refreshes bindings, and ConfigRefreshed lets listeners rebuild the map
            // layers.
            Xceed.Wpf.Toolkit.MessageBox.Show("GIS地图配置已更改，需要更新浏览!");
            this.CleanData();
            NotifyChange();
            OnConfigRefreshed();
        }

        /// <summary>
        /// 地图图层完全重刷新
        /// </summary>
        public event Action ConfigRefreshed;
        private void OnConfigRefreshed()
        {
            // Copying the delegate first keeps an unsubscribe from setting it to null between the
            // check and the call.
            var eh = ConfigRefreshed;
            if (eh != null) eh();
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void CleanData()
        {
            // Each field is checked before use because the property getters would otherwise create
            // a new instance just to close it.
            if (this._realTimeVideoWin != null)
                this.RealTimeVideoWin.CloseVideoWin();
            if (this._tempVideoWin != null)
                this.TempVideoWin.CloseVideoWin();
            if (this._mapLoopTestOper != null)
                this.MapLoopTestOper.OnStopCmd();
            if (this._videoWinOper != null)
            {
                this.VideoWinOper.CloseAllPlayWin();
                // The layout is reset to WithOne before the operator is dropped.
                this.VideoWinOper.LayoutType = WPFCtl.Simple.LayoutTypes.WithOne;
            }
            this._isInfoTabOpen = false;
            // Nulling these cached fields makes the lazy getters build fresh instances on their
            // next access.
            this._realTimeVideoWin = null;
            this._mapLoopTestOper = null;
            this._videoWinOper = null;
            this._gisMapSourceOper = null;
            this._gisMapDataGroupOper = null;
            this._gisMapFavoriteOper = null;
        }
        #endregion

        #region 二级命令
        /// <summary>
        /// 跳转到浏览界面或配置界面
        /// </summary>
        public ICommand GoToExplorerOrConfigCmd
        {
            get
            {
                return this._goToExplorerOrConfigCmd ??
                    (this._goToExplorerOrConfigCmd = new DelegateCommand((param) => ExToExplorerOrConfigCmd()));
            }
        }

        private void ExToExplorerOrConfigCmd()
        {
            // Looks up the GIS map management content in the main menu and sets IsExplorer to
            // false; nothing happens when the lookup returns null.
            var gmmC = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            if (gmmC != null) gmmC.IsExplorer = false;
        }
        #endregion
    }
}
