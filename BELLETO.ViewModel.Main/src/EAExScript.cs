/*
 * View model for an external script action that keeps the base selection behaviour and sets its
 * group name.
 */
using System;
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Microsoft.Win32;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAExScript : AAction
    {
        public EAExScript(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "其它";
        }
        #region 属性
        /// <summary>
        /// Casts the shared model, so the action passed in must be an MEAExScript.
        /// </summary>
        private MEAExScript ActionObject
        {
            get
            {
                return (MEAExScript)_actionItem;
            }
        }

        #endregion
    }
}
