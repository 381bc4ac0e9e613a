/*
 * Hosts the GIS map module: AppInit loads the GIS map model from its XML configuration file. The
 * configuration and explorer operators are created lazily over that model on first access. AppExit
 * and UpdateNotify clean up and drop operators so the next property read builds fresh ones.
 * ManageExplorer only refreshes an explorer that already exists.
 */
using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// GIS地图管理类
    /// </summary>
    public class GISMapManageContent : ContentData
    {
        #region 私有变量
        private GISMapConfigOperator _gisMapConfigOper;   //用于GIS地图的配置的操作的控制类对象
        private GISMapExplorerOperator _gisMapExploreOper;       //用于在浏览模式下的GIS地图的操作的控制类对象 
        #endregion

        /// <summary>
        /// GIS地图管理类的资源文件
        /// </summary>
        private MGISMapAssist MGISMapA
        {
            // Valid only after AppInit has set _configA; before that, or after AppExit clears it,
            // this returns null.
            get { return (MGISMapAssist)_configA; }
        }

        /// <summary>
        /// GIS地图管理的初始化方法
        /// </summary>
        protected override void AppInit()
        {
            DataConfigKey = "IsGISMapExplorer";
            var fileConfig = GlobalMethod.GetConfigFilename("GISMapManage\\GISMap.xml");
            _configA = new MGISMapAssist(fileConfig);
        }

        /// <summary>
        /// 该方法由内核调用,进行内容模块的界面资源的释放（Dispose）工作
        /// </summary>
        public override void AppExit()
        {
            // The explorer is cleaned before the shared model, and the model object itself is kept
            // when _isRefresh is set.
            if (_gisMapExploreOper != null)
            {
                _gisMapExploreOper.CleanData();
            }
            MGISMapA.CleanData();
            if (!_isRefresh)
            {
                _configA = null;
            }
            _gisMapConfigOper = null;
            _gisMapExploreOper = null;
        }

        /// <summary>
        /// 该方法由内核调用
        /// 内容模块用系统配置改变后更新界面
        /// </summary>
        public override void UpdateNotify()
        {
            if (_gisMapExploreOper != null)
            {
                _gisMapExploreOper.CleanData();
            }

            // Only the explorer is dropped here; the configuration operator is kept and its entity
            // operator is told to update.
            if (_gisMapConfigOper != null)
            {
                _gisMapConfigOper.EntityOper.UpdateNotify();
            }
            MGISMapA.CleanData();
            _gisMapExploreOper = null;
        }

        /// <summary>
        /// 该方法由内核调用，用于刷新界面的
        /// </summary>
        protected override void ManageExplorer()
        {
            // Does nothing when the explorer has not been created yet.
            if (_gisMapExploreOper != null) _gisMapExploreOper.ConfigRefresh();
        }

        #region 公开属性
        /// <summary>
        /// GIS地图配置操作类
        /// </summary>
        public GISMapConfigOperator GISMapConfigOper
        {
            get
            {
                // Built on first read with this module as RelationObject, and cached until AppExit
                // clears it.
                return _gisMapConfigOper ?? (_gisMapConfigOper = new GISMapConfigOperator(MGISMapA)
                { RelationObject = this });
            }
        }

        /// <summary>
        /// GIS地图浏览操作类
        /// </summary>
        public GISMapExplorerOperator GISMapExploreOper
        {
            get
            {
                return _gisMapExploreOper ?? (_gisMapExploreOper = new GISMapExplorerOperator(MGISMapA)
                { RelationObject = this });
            }
        }
        #endregion
    }
}
