/*
 * Holds the date-type choices for a linkage rule's time settings: every day, any time and one day.
 * Each is a checkable control over the same MDateTimeAssist. Each starts checked only if
 * DateUnitType already matches it, and writes its own type when checked. Unchecking writes
 * nothing, so the setting follows whichever option was checked last.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    #region ----日期类型的选项----
    /// <summary>
    /// 每天
    /// </summary>
    public class EveryDayOperator : ObjectControl
    {
        private readonly MDateTimeAssist _dateTimeA;
        public EveryDayOperator(MDateTimeAssist assist)
        {
            _dateTimeA = assist;
            _controlNameKey = "每天";
            // Set before the handler is attached, so loading the current state does not write
            // DateUnitType back.
            IsChecked = _dateTimeA.DateUnitType == DateUnitTypes.ByEveryDay;
            IsCheckedChanged += EveryDayOperatorIsCheckedChanged;
        }

        private void EveryDayOperatorIsCheckedChanged(object sender, EventArgs e)
        {
            if (IsChecked)
                _dateTimeA.DateUnitType = DateUnitTypes.ByEveryDay;
        }
    }

    /// <summary>
    /// 任意
    /// </summary>
    public class EveryTimeOperator : ObjectControl
    {
        private readonly MDateTimeAssist _dataTimeA;

        public EveryTimeOperator(MDateTimeAssist assist)
        {
            _dataTimeA = assist;
            _controlNameKey = "任意";
            IsChecked = _dataTimeA.DateUnitType == DateUnitTypes.ByEveryTime;
            IsCheckedChanged += EveryTimeOperator_IsCheckedChanged;
        }

        private void EveryTimeOperator_IsCheckedChanged(object sender, EventArgs e)
        {
            if (IsChecked)
                _dataTimeA.DateUnitType = DateUnitTypes.ByEveryTime;
        }
    }


    /// <summary>
    /// 某天
    /// </summary>
    public class OneDayOperator : ObjectControl
    {
        private readonly MDateTimeAssist _datetimeA;

        public OneDayOperator(MDateTimeAssist datetimeA)
        {
            _datetimeA = datetimeA;
            _controlNameKey = "某天";
            IsChecked = _datetimeA.DateUnitType == DateUnitTypes.ByOneDay;
            IsCheckedChanged += OneDayOperatorIsCheckedChanged;
        }

        /// <summary>
        /// 某一天
        /// </summary>
        public DateTime OneDay
        {
            get { return _datetimeA.OneDayA.OneDay; }
            set
            {
                // Changing the date also refreshes the parent's TimePrompt, so ParentObject must
                // be set before the date is edited.
                _datetimeA.OneDayA.OneDay = value;
                ParentObject.NotifyChange("TimePrompt");
                NotifyChange();
            }
        }

        private void OneDayOperatorIsCheckedChanged(object sender, EventArgs e)
        {
            if (_isChecked)
                _datetimeA.DateUnitType = DateUnitTypes.ByOneDay;
        }
    }
    #endregion
    }
