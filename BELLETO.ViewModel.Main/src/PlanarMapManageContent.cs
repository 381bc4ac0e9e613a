/*
 * Manages the planar-map page's shared configuration object and its two lazily created operators,
 * a config editor and an explorer tree, across the content lifecycle. AppInit builds the
 * MPlanarMapAssist, which each operator receives when its property is first read. AppExit and
 * UpdateNotify clear the shared item dictionary and drop operators, so the next property read
 * builds fresh ones.
 */
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class PlanarMapManageContent : ContentData
    {
        PlanarMapConfigOperator _planarMapConfigOper;
        PlanarMapExplorerOperator _planarMapExplorerOper;

        /// <summary>
        /// Casts the base _configA, so it throws InvalidCastException if that field holds another
        /// type, and it returns null once _configA has been dropped until AppInit sets it again.
        /// </summary>
        MPlanarMapAssist MPlanarMapA
        {
            get
            {
                return (MPlanarMapAssist)_configA;
            }
        }

        protected override void AppInit()
        {
            DataConfigKey = "IsPlanarMapExplorer";
            string strConfigFile = GlobalMethod.GetConfigFilename("PlanarMapManage\\PlanarMap.xml");
            _configA = new MPlanarMapAssist(strConfigFile);
        }

        public override void AppExit()
        {
            if (_planarMapExplorerOper != null) _planarMapExplorerOper.CleanData();
            MPlanarMapA.MMapItemForVMDic.Clear();
            // When _isRefresh is set, the config object is kept for the next use; otherwise it is
            // released together with both operators.
            if (!_isRefresh) _configA = null;
            _planarMapConfigOper = null;
            _planarMapExplorerOper = null;
        }

        public override void UpdateNotify()
        {
            if (_planarMapExplorerOper != null) _planarMapExplorerOper.CleanData();
            // Unlike AppExit, the config operator is kept and told to update its entities, while
            // the explorer is dropped and rebuilt on its next read.
            if (_planarMapConfigOper != null)
            {
                _planarMapConfigOper.EntityOper.UpdateNotify();
            }
            MPlanarMapA.MMapItemForVMDic.Clear();
            if (!_isRefresh) _configA = null;
            _planarMapExplorerOper = null;
        }

        protected override void ManageExplorer()
        {
            // Only refreshes an explorer that already exists; none is created here.
            if (_planarMapExplorerOper != null) _planarMapExplorerOper.ConfigRefresh();
        }

        /// <summary>
        /// 配置管理
        /// </summary>
        public PlanarMapConfigOperator PlanarMapConfigOper
        {
            get
            {
                return _planarMapConfigOper ?? (_planarMapConfigOper = new PlanarMapConfigOperator(MPlanarMapA));
            }
            set
            {
                // Assigning null makes the next read construct a new operator from the current
                // MPlanarMapA.
                _planarMapConfigOper = value; NotifyChange();
            }
        }
        /// <summary>
        /// 资源树
        /// </summary>
        public PlanarMapExplorerOperator PlanarMapExplorerOper
        {
            get
            {
                return _planarMapExplorerOper ?? (_planarMapExplorerOper = new PlanarMapExplorerOperator(MPlanarMapA));
            }
            set
            {
                _planarMapExplorerOper = value; NotifyChange();
            }
        }
    }
}
