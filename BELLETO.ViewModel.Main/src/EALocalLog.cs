/*
 * View model for the local log action. It has no link rule and exposes one checkable menu item
 * bound to the global "IsRecordLocalLog" parameter. The parameter is read once at construction and
 * written back on every toggle.
 */
using System;
using BELLETO.Model.Data;
using System.Windows;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EALocalLog : AAction
    {
        #region 构造函数
        private readonly IsCheckedMenuItemControlData _openLocalLog;
        /// <summary>构造函数</summary>
        /// <param name="action">联动动作项</param>
        public EALocalLog(MAAction action) : base(null, action)
        {
            // A missing key reads as "False"; text that does not parse, such as "yes", turns the
            // option on.
            String isRecordLocalLog = GlobalManager.ParamM["IsRecordLocalLog", Boolean.FalseString];
            Boolean isRecord;
            if (!Boolean.TryParse(isRecordLocalLog, out isRecord))
            {
                isRecord = true;
            }
            _openLocalLog = new IsCheckedMenuItemControlData
            {
                ControlName = "记录本地日志",
                IsChecked = isRecord
            };
            _openLocalLog.IsCheckedChanged += _openLocalLog_IsCheckedChanged;
        }
        #endregion

        void _openLocalLog_IsCheckedChanged(Object sender, EventArgs e)
        {
            // Stores "True" or "False", the form the constructor parses.
            GlobalManager.ParamM["IsRecordLocalLog"] = _openLocalLog.IsChecked.ToString();
        }

        public IsCheckedMenuItemControlData OpenLocalLog
        {
            get { return _openLocalLog; }
        }
    }
}
