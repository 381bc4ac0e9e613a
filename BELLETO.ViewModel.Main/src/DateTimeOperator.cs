/*
 * Drives the time-range step of the rule editor over one shared MDateTimeAssist. Four
 * sub-operators for every day, one day, weekly and any time are built on that same model. The
 * first three are listed in ObjectControlS, while the any-time option is exposed separately
 * through EveryTimeOper. Their IsCheckedChanged events all run OperIsCheckedChanged, which keeps
 * the enabled state and the default choice in step. Begin and end times live in the model as time
 * strings that are parsed back on each read, and TestDateTime checks the choice before
 * NextStepEvent moves on.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 选择时间操作类
    /// </summary>
    public class DateTimeOperator
        : OperatorControl
    {
        #region 私有字段
        /// <summary>
        /// 选择时间集合
        /// </summary>
        readonly MDateTimeAssist _dateTimeA;

        /// <summary>
        /// 单日选择控制对象
        /// </summary>
        OneDayOperator _oneDayOper;

        /// <summary>
        /// 每周选择控制对象
        /// </summary>
        WeekDayOperator _weekDayOper;

        /// <summary>
        /// 每天选择控制对象
        /// </summary>
        EveryDayOperator _everyDayOper;

        /// <summary>
        /// 任意选择控制对象
        /// </summary>
        EveryTimeOperator _everyTimeOper;

        string _timePrompt;
        #endregion

        #region 公共波操作
        /// <summary>
        /// 构造日期选择控制
        /// </summary>
        public DateTimeOperator(MDateTimeAssist datetimeA)
        {
            _dateTimeA = datetimeA;
            InitData();
        }

        /// <summary>
        /// 初始化基本数据
        /// </summary>
        protected override sealed void InitData()
        {
            _controlCommand = new DelegateCommand(param => ExNextStepCommand());

            _everyDayOper = new EveryDayOperator(_dateTimeA);
            _everyDayOper.IsCheckedChanged += OperIsCheckedChanged;
            ObjectControlS.Add(_everyDayOper);

            _oneDayOper = new OneDayOperator(_dateTimeA) { ParentObject = this };
            _oneDayOper.IsCheckedChanged += OperIsCheckedChanged;
            ObjectControlS.Add(_oneDayOper);

            // The weekly operator calls ParentObject.NotifyChange("TimePrompt") whenever a day is
            // toggled, so it needs this parent set.
            _weekDayOper = new WeekDayOperator(_dateTimeA) { ParentObject = this };
            _weekDayOper.IsCheckedChanged += OperIsCheckedChanged;
            ObjectControlS.Add(_weekDayOper);

            // Not added to ObjectControlS, so the any-time choice sits outside the list of the
            // other three options.
            _everyTimeOper = new EveryTimeOperator(_dateTimeA);
            _everyTimeOper.IsCheckedChanged += OperIsCheckedChanged;

            // Applies the rule once at startup, so a model with none of the options checked starts
            // on every day.
            OperIsCheckedChanged(null, null);
        }
        #endregion

        /// <summary>
        /// 获取开始时间
        /// </summary>
        public DateTime BeginDateTime
        {
            get
            {
                // The model holds only a time string, so parsing yields that time on today's date;
                // a malformed string makes DateTime.Parse throw.
                return DateTime.Parse(_dateTimeA.BeginTime);
            }
            set
            {
                // Only the time part is kept, written in the current culture's long time format,
                // so the date part of value is discarded.
                _dateTimeA.BeginTime = value.ToLongTimeString();
                NotifyChange();
            }
        }

        /// <summary>
        /// 获取结束时间
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                return DateTime.Parse(_dateTimeA.EndTime);
            }
            set
            {
                _dateTimeA.EndTime = value.ToLongTimeString();
                NotifyChange();
            }
        }

        /// <summary>
        /// 随便时间控制对象
        /// </summary>
        public EveryTimeOperator EveryTimeOper
        {
            get { return _everyTimeOper; }
            set 
            {
                _everyTimeOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 时间提示
        /// </summary>
        public string TimePrompt
        {
            get
            {
                // Any time takes precedence over the other options; when none of them is checked,
                // the previously built text is returned unchanged.
                if (_everyTimeOper.IsChecked)
                {
                    _timePrompt = "任意时间";
                }
                else
                {
                    if (_oneDayOper.IsChecked)
                    {
                        // TimeOfDay prints as hh:mm:ss. A one-day rule thus gives the date as
                        // yyyy-MM-dd on the first line and a range such as 08:00:00--18:00:00 on
                        // the second.
                        _timePrompt = string.Format("{0}\n{1}--{2}", _oneDayOper.OneDay.ToString("yyyy-MM-dd"),BeginDateTime.TimeOfDay,EndDateTime.TimeOfDay);
                    }
                    else if (_weekDayOper.IsChecked)
                    {
                        _timePrompt = string.Format("{0}\n{1}--{2}", _weekDayOper.WeekDayPrompt, BeginDateTime.TimeOfDay, EndDateTime.TimeOfDay);
                    }
                    else if (_everyDayOper.IsChecked)
                    {
                        _timePrompt = string.Format("每天\n{0}--{1}", BeginDateTime.TimeOfDay, EndDateTime.TimeOfDay);
                    }
                }
                return _timePrompt;
            }
        }

        private void OperIsCheckedChanged(object sender, EventArgs e)
        {
            // The panel is disabled while any time is checked. When it is enabled and none of the
            // three options is checked, every day is checked as the default.
            IsEnabled = !_everyTimeOper.IsChecked;
            if (!_oneDayOper.IsChecked && !_weekDayOper.IsChecked && !_everyDayOper.IsChecked && IsEnabled)
                _everyDayOper.IsChecked = true;
            NotifyChange();
        }

        #region 公共事件
        /// <summary>
        /// 下一步事件
        /// </summary>
        public event EventHandler NextStepEvent;
        private void ExNextStepCommand()
        {
            // Raises NextStepEvent with the boxed integer 1 as sender and null arguments.
            if (NextStepEvent != null)
                NextStepEvent(1, null);
        }

        /// <summary>
        /// 测试添加时间段
        /// </summary>
        /// <returns></returns>
        public bool TestDateTime()
        {
            if (_everyTimeOper.IsChecked) return true;
            // A one-day date more than a day before now is rejected. With now at 10:00, yesterday
            // at 00:00 gives about -1.42 days and fails, while today at 00:00 gives -0.42 and
            // passes.
            var vmTimeSpan = _dateTimeA.OneDayA.OneDay - DateTime.Now;
            if (_oneDayOper.IsSelected && vmTimeSpan.TotalDays < -1)
            {
                MessageBox.Show("不能小于当天时间！");
                return false;
            }
            if (_weekDayOper.IsChecked && string.IsNullOrEmpty(_weekDayOper.WeekDayPrompt))
            {
                MessageBox.Show("请选择星期项！");
                return false;
            }
            // Both times are parsed onto today's date, so this compares times of day only; equal
            // begin and end times pass.
            if (BeginDateTime.CompareTo(EndDateTime) > 0)
            {
                MessageBox.Show("开始时间必须小于结束时间！");
                return false;
            }
            return true;
        }
        #endregion
    }
}
