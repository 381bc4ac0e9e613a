/*
 * View model for a window highlight action; it uses the base multi-target selection and only sets
 * its group name.
 */
using System;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAWinHighlight : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        /// <param name="linkRule">关联规则项</param>
        /// <param name="action">联动动作项</param>
        public EAWinHighlight(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "实时";
        }
        #endregion
    }
}
