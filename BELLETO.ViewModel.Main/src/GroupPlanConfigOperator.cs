/*
 * Holds one plan assist and one group assist, and creates the group and plan operator objects from
 * them the first time each property is read. Setting either property replaces its object and calls
 * NotifyChange.
 */
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 分组预案配置对象
    /// </summary>
    public class GroupPlanConfigOperator : OperatorControl
    {

        #region Private Fields

        private readonly MPlanAssist _planA;

        private readonly MGroupAssist _groupA;

        private GroupOperator _groupOper;

        private PlanOperator _planOper;
        #endregion

        #region Constructors

        public GroupPlanConfigOperator(MPlanAssist mPlanA, MGroupAssist mGroupA)
        {
            _planA = mPlanA;
            _groupA = mGroupA;
        }

        #endregion

        #region Public Properties

        public GroupOperator GroupOper
        {
            get
            {
                // The first read creates the operator from _groupA and keeps it. Later reads
                // return that same object until the setter replaces it.
                return _groupOper ?? (_groupOper = new GroupOperator(_groupA));
            }
            set
            {
                _groupOper = value;
                NotifyChange();
            }
        }

        public PlanOperator PlanOper
        {
            get
            {
                // Created on first read in Config mode, with this object set as its parent. Uses
                // _planA.
                return _planOper ?? (_planOper = new PlanOperator(_planA, ContentModels.Config) { ParentObject = this });
            }
            set
            {
                _planOper = value;
                NotifyChange();
            }
        }

        #endregion
    }
}
