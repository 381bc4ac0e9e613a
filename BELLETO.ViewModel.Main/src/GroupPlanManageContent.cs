/*
 * Hosts the group-plan module: at startup it opens the plan and group configuration files and
 * keeps the resulting stores. On demand it creates an explorer operator and a config operator over
 * those stores, each pointing back to this content. The plan store lives in the base class's
 * _configA field and is exposed through MPlanA by a cast. AppExit and UpdateNotify run the same
 * teardown: clean the explorer operator, drop both stores unless _isRefresh is set, and drop both
 * operators so they are rebuilt on next access.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 分组预案资源托管类
    /// </summary>
    public class GroupPlanManageContent : ContentData
    {
        /// <summary>
        /// Set in AppInit; set back to null by teardown unless _isRefresh is set.
        /// </summary>
        private MGroupAssist _groupA;
        /// <summary>
        /// 预案配置数据
        /// </summary>
        public MPlanAssist MPlanA { get { return (MPlanAssist)_configA; } }
        /// <summary>
        /// 分组配置数据
        /// </summary>
        public MGroupAssist GroupA { get { return _groupA; } }

        /// <summary>
        /// 子系统启动初始化
        /// </summary>
        protected sealed override void AppInit()
        {
            // Both file names are resolved under the GroupPlanManage folder by
            // GlobalMethod.GetConfigFilename.
            DataConfigKey = "IsGroupPlanExplorer";
            var configfile = GlobalMethod.GetConfigFilename("GroupPlanManage\\PlanInfo.xml");
            var groupfile = GlobalMethod.GetConfigFilename("GroupPlanManage\\GroupInfo.xml");
            _configA = new MPlanAssist(configfile);
            _groupA =new MGroupAssist(groupfile);
        }

        /// <summary>
        /// 子系统退出
        /// </summary>
        public override void AppExit()
        {
            if (_groupPlanExplorerOper != null) _groupPlanExplorerOper.CleanData();
            // With _isRefresh set, the stores stay loaded and rebuilt operators reuse them;
            // otherwise MPlanA and GroupA return null until AppInit runs again.
            if (!_isRefresh)
            {
                _configA = null;
                _groupA = null;
            }
            
            _groupPlanExplorerOper = null;
            _groupPlanConfigOper = null;
        }

        /// <summary>
        /// 关闭打开的窗体
        /// </summary>
        public override void UpdateNotify()
        {
            if (_groupPlanExplorerOper != null) _groupPlanExplorerOper.CleanData();
            if (!_isRefresh)
            {
                _configA = null;
                _groupA = null;
            }

            _groupPlanExplorerOper = null;
            _groupPlanConfigOper = null;
        }

        /// <summary>
        /// 摄像机改变
        /// </summary>
        protected override void ManageExplorer()
        {
            // Only an explorer that already exists is reloaded; none is created here.
            if (_groupPlanExplorerOper != null)
                _groupPlanExplorerOper.ConfigRefresh();
        }

        private GroupPlanExplorerOperator _groupPlanExplorerOper;
        /// <summary>
        /// 分组预案资源管理
        /// </summary>
        public GroupPlanExplorerOperator GroupPlanExplorerOper
        {
            // Built with whatever MPlanA and _groupA hold at first access, so it should be read
            // after AppInit.
            get { return _groupPlanExplorerOper ?? (_groupPlanExplorerOper = new GroupPlanExplorerOperator(MPlanA,_groupA)
            {
                RelationObject = this,
            }); }
        }

        private GroupPlanConfigOperator _groupPlanConfigOper;
        /// <summary>
        /// 分组预案配置
        /// </summary>
        public GroupPlanConfigOperator GroupPlanConfigOper
        {
            get { return _groupPlanConfigOper ?? (_groupPlanConfigOper = new GroupPlanConfigOperator(MPlanA, _groupA)
            {
                RelationObject = this,
            }); }
        }

        /// <summary>
        /// 分组名称更改
        /// </summary>
        public void GroupNameChanged()
        {
           // VMGroup calls this after its OK command; it saves through the plan store held in
           // _configA.
           _configA.SaveData();
        }
    }
}
