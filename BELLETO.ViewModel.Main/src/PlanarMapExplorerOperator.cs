/*
 * Backs the planar map browsing view. It lazily creates the map data operator, a video window
 * operator, a loop operator built over that video operator, and a dock operator built over the
 * data operator, and it holds the info panel state. Reading the loop or dock property therefore
 * creates its dependency first. CleanData stops or closes whatever has been created and nulls all
 * four fields, so the next property read builds fresh instances. ConfigRefresh does this after
 * telling the user the configuration changed.
 */
using System.Windows;
using System.Windows.Media.Animation;
using ValroRio.Log;
using ESRI.ArcGIS.Client;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;

namespace BELLETO.ViewModel.Main {
    /// <summary>
    /// 平面地图浏览控件的操作类型
    /// </summary>
    public class PlanarMapExplorerOperator : OperatorControl {
        private readonly MPlanarMapAssist _planarMapA;

        private PlanarMapDataOperator _planarMapOper;
        private VideoWinOperator _videoWinOper;
        private PlanarMapLPOperator _mapLoopTestOper;
        private PlanarMapDockOperator _planarMapDockOper;

        /// <summary>
        /// 初始化平面地图浏览控件的操作类型
        /// </summary>
        /// <param name="mplanarmapA">平面地图的模型</param>
        public PlanarMapExplorerOperator(MPlanarMapAssist mplanarmapA) {
            _planarMapA = mplanarmapA;
            _isInfoTabOpen = false;//设置信息面板默认不打开
            // The parameter is rewritten only when its stored value is null or empty, so an
            // existing setting is left as it is.
            if (string.IsNullOrEmpty(GlobalManager.ParamM["IsPlanarOpenLoopList"]))
                GlobalManager.ParamM["IsPlanarOpenLoopList"] = GlobalManager.ParamM["IsPlanarOpenLoopList", "True"];
        }
        /// <summary>
        /// 平面地图的操作类
        /// </summary>
        public PlanarMapDataOperator PlanarMapOper {
            // The data operator is created with this object as ParentObject and, unlike in the
            // configuration operator, without an entity operator.
            get { return _planarMapOper ?? (_planarMapOper = new PlanarMapDataOperator(_planarMapA) { ParentObject = this }); }
            set {
                _planarMapOper = value;
                NotifyChange();
            }
        }
        
        public VideoWinOperator VideoWinOper {
            // The default grid is 4 rows by 1 column with a layout count of 4, starting in the
            // OneWinFull layout.
            get { return _videoWinOper ?? (_videoWinOper = new VideoWinOperator { RowCount = 4, ColumnCount = 1, LayoutType = LayoutTypes.OneWinFull, LayoutCount = 4 }); }
            set {
                _videoWinOper = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 循环配置的操作类
        /// </summary>
        public PlanarMapLPOperator MapLoopTestOper {
            // Passing VideoWinOper forces the video operator to exist and makes the loop operator
            // share that instance.
            get { return _mapLoopTestOper ?? (_mapLoopTestOper = new PlanarMapLPOperator(VideoWinOper)); }
            set {
                _mapLoopTestOper = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 平面地图停靠的操作类
        /// </summary>
        public PlanarMapDockOperator PlanarMapDockOper {
            // The dock operator stores the data operator it receives, so a later assignment to
            // PlanarMapOper does not reach an existing dock operator.
            get { return _planarMapDockOper ?? (_planarMapDockOper = new PlanarMapDockOperator(PlanarMapOper)); }
            set {
                _planarMapDockOper = value;
                NotifyChange();
            }
        }

        private bool _isInfoTabOpen;
        /// <summary>
        /// 信息控件是否打开
        /// </summary>
        public bool IsInfoTabOpen {
            get { return _isInfoTabOpen; }
            set {
                // NotifyChange is raised on every assignment, including one that repeats the
                // current value.
                _isInfoTabOpen = value;     
                NotifyChange();
            }
        }
        

        private int _infoTabIndex;
        /// <summary>
        /// 当前信息选项的索引
        /// </summary>
        public int InfoTabIndex {
            get { return _infoTabIndex; }
            set {
                _infoTabIndex = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 地图配置修改的刷新
        /// </summary>
        public void ConfigRefresh() {
            Xceed.Wpf.Toolkit.MessageBox.Show("平面地图配置已更改，需要更新浏览!");
            CleanData();
            // This is raised after the fields are nulled, so any re-read of the properties creates
            // new operators.
            NotifyChange();
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void CleanData() {
            // The backing fields are checked instead of the properties, so cleaning does not
            // create operators only to tear them down. The loop is stopped before documents and
            // play windows are closed.
            if (_mapLoopTestOper != null) _mapLoopTestOper.OnStopCmd();
            if (_planarMapDockOper != null) _planarMapDockOper.CloseAllDocument();
            if (_videoWinOper != null) {
                _videoWinOper.CloseAllPlayWin();
                _videoWinOper.LayoutType = LayoutTypes.OneWinNone;//如果关闭界面的时候是处于全屏状态的话，就恢复成单窗口
            }
            // The field is reset directly, so no change notification is raised for IsInfoTabOpen,
            // and _infoTabIndex keeps its value.
            _isInfoTabOpen = false;
            _mapLoopTestOper = null;
            _videoWinOper = null;
            _planarMapOper = null;
            _planarMapDockOper = null;
        }

    }
}
