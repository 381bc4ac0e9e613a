/*
 * Wraps a window pop-up alarm action that has no link rule. It offers a "窗口提示" checkbox whose
 * state is kept in the global ParamM store under IsOpenWinMsg.
 */
using System;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 窗口弹出
    /// </summary>
    [Serializable]

    public class EAWinMsg : AAction
    {
        #region ----构造函数----

        /// <summary>
        /// 构造
        /// </summary>
        public EAWinMsg(MAAction action)
            : base(null, action)
        {
            var openWinMsgS = GlobalManager.ParamM["IsOpenWinMsg", bool.FalseString];
            bool openWinMsg;
            // A saved value that does not parse as a boolean falls back to true, so the prompt is
            // on when the setting is unreadable.
            if (!bool.TryParse(openWinMsgS, out openWinMsg))
                openWinMsg = true;
            _openWinMsg = new IsCheckedMenuItemControlData { ControlName = "窗口提示", IsChecked = openWinMsg };
            _openWinMsg.IsCheckedChanged += OpenWinMsgIsCheckedChanged;
        }

        #endregion

        #region ----属性----

        private readonly IsCheckedMenuItemControlData _openWinMsg;

        public IsCheckedMenuItemControlData OpenWinMsg
        {
            get { return _openWinMsg; }
        }

        #endregion

        #region ---方法----

        /// <summary>
        /// 窗口提示复选框事件
        /// </summary>        
        private void OpenWinMsgIsCheckedChanged(object sender, EventArgs e)
        {
            // Each toggle is written back at once as True or False text, the form the constructor
            // parses.
            GlobalManager.ParamM["IsOpenWinMsg"] = _openWinMsg.IsChecked.ToString();
        }

        #endregion
    }
}
