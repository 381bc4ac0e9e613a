/*
 * View model for an OSD add action whose only behaviour is turning IsEventObject off in the model
 * at construction.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using System.Windows;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAOSDAdd : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        /// <param name="linkRule">关联规则项</param>
        /// <param name="action">联动动作项</param>
        public EAOSDAdd(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            // With this off, TestEntityS demands a selected target whenever the action needs
            // parameters, even if the event link takes encoder parameters.
            IsEventObject = false;
        }
        #endregion

        #region 属性
        private MEAOSDAdd ActionObject
        {
            get
            {
                return (MEAOSDAdd)_actionItem;
            }
        }

        #endregion

    }
}
