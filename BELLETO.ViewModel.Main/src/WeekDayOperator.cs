/*
 * Edits the weekly option of a shared MDateTimeAssist. It holds one WeekDay item per DayOfWeek,
 * each mirrored by reflection onto the same-named bool property of the model's WeekDayA.
 * WeekDayPrompt lists the checked days and is rebuilt on each toggle.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 每周时间操作类
    /// </summary>
    public class WeekDayOperator : ObjectControl
    {
        #region 私有字段

        /// <summary>
        /// 日期时间基类
        /// </summary>
        readonly MDateTimeAssist _dateTimeA;

        #endregion

        /// <summary>
        /// 星期提示
        /// </summary>
        public string WeekDayPrompt { get; private set; }

        #region 构造函数
        /// <summary>
        /// 构造每周时间操作对象
        /// </summary>
        public WeekDayOperator(MDateTimeAssist assist)
        {
            _dateTimeA = assist;
            _controlNameKey = "每周";
            // Set before the handler is attached, so loading does not write DateUnitType back.
            IsChecked = (_dateTimeA.DateUnitType == DateUnitTypes.ByWeekDay);
            IsCheckedChanged += WeekDayOperatorIsCheckedChanged;
            InitData();
        }

        /// <summary>
        /// 初始化运算符
        /// </summary>
        protected override sealed void InitData()
        {
            WeekDayPrompt = "";
            foreach (DayOfWeek dw in Enum.GetValues(typeof (DayOfWeek)))
            {
                // Items follow the enum order, Sunday to Saturday, with name keys such as
                // ET_MondayPrompt.
                var wd = new WeekDay()
                    {
                        ControlNameKey = "ET_" + (dw) + "Prompt",
                        WeekType = dw
                    };
                // WeekDayA must have a bool property named after each day, or this lookup throws.
                wd.IsChecked = (bool)_dateTimeA.WeekDayA.GetType().GetProperty(wd.WeekType.ToString()).GetValue(_dateTimeA.WeekDayA, null);
                wd.IsCheckedChanged += WeekDayIsCheckedChanged;
                // Each checked name is followed by two spaces, so Monday and Friday give both
                // names, each trailed by two spaces; no checked day gives an empty string.
                if (wd.IsChecked) WeekDayPrompt += wd.ControlName + "  ";
                ObjectControlS.Add(wd);
            }
        }

        private void WeekDayOperatorIsCheckedChanged(object sender, EventArgs e)
        {
            // Unchecking leaves DateUnitType as it is.
            if (IsChecked)
                _dateTimeA.DateUnitType = DateUnitTypes.ByWeekDay;
        }

        private void WeekDayIsCheckedChanged(object sender, EventArgs e)
        {
            var weekDay = (WeekDay)sender;
            _dateTimeA.WeekDayA.GetType().GetProperty(weekDay.WeekType.ToString()).SetValue(_dateTimeA.WeekDayA, weekDay.IsChecked, null);
            WeekDayPrompt = "";
            foreach (WeekDay wd in ObjectControlS)
            {
                if (wd.IsChecked) WeekDayPrompt += wd.ControlName + "  ";
            }
            // Requires ParentObject to be set, as DateTimeOperator does, so the parent's
            // TimePrompt is refreshed.
            ParentObject.NotifyChange("TimePrompt");
        }
        #endregion
    }
}
