/*
 * View model for opening video in a window; it uses the base multi-target selection and only sets
 * its group name.
 */
using System;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAOpenByWin : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        public EAOpenByWin(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "实时";
        }
        #endregion
    }
}
