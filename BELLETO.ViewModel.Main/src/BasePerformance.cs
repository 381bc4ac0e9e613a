/*
 * Base for the status-bar performance readings. A subclass constructor sets the category, counter
 * and instance names and a format string. Each NextValue call opens a system PerformanceCounter
 * from those names on first use, samples it into Value and formats Prompt from Value. Value and
 * Prompt raise change notifications only when they actually change, so a steady reading does not
 * refresh bindings. Dispose releases the counter if one was opened.
 */
using System;
using System.Diagnostics;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public abstract class BasePerformance : ControlData, IDisposable
    {
        /// <summary>
        /// 性能计数器
        /// </summary>
        protected PerformanceCounter _performance;

        /// <summary>
        /// 格式字符串
        /// </summary>
        protected string _formatStr;

        /// <summary>
        /// 获取性能数据的值
        /// </summary>
        protected float _value;
        public float Value
        {
            get { return _value; }
            protected set
            {
                // A difference larger than float.Epsilon counts as a change; an equal reading
                // skips NotifyChange.
                if (Math.Abs(_value - value) > float.Epsilon)
                {
                    _value = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// 使用值得到一个提示
        /// </summary>
        protected string _prompt;
        public string Prompt
        {
            get { return _prompt; }
            protected set
            {
                if (_prompt != value)
                {
                    _prompt = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// 性能项目
        /// </summary>
        protected string _performanceType;
        public string PerformanceType
        {
            get { return _performanceType; }
            set { _performanceType = value; }
        }
        /// <summary>
        /// 实例名称
        /// </summary>
        protected string _instanceType;
        public string InstanceType
        {
            get { return _instanceType; }
            set { _instanceType = value; }
        }

        /// <summary>
        /// 计数器类型
        /// </summary>
        protected string _counterType;
        public string CounterType
        {
            get { return _counterType; }
            set { _counterType = value; }
        }

        /// <summary>
        /// 下一个值
        /// </summary>
        /// <returns></returns>
        public virtual float NextValue()
        {
            try
            {
                // The counter is created on first use rather than in a constructor, so the names a
                // subclass constructor sets are already in place. If the category is missing, the
                // field stays null, the tooltip reports the failure, and the next call tries
                // again.
                if (_performance == null)
                {
                    if (PerformanceCounterCategory.Exists(_performanceType))
                        _performance = new PerformanceCounter(_performanceType, _counterType, _instanceType);
                    else
                        ControlToolTip = string.Format("【{0}】性能计数器创建失败，无法获取数据", ControlName);
                }
                if (_performance != null)
                    Value = _performance.NextValue();
            }
            catch (Exception ex)
            {
                // On any failure the reading drops to 0 before the exception goes to
                // GlobalManager.ThrowException, so Prompt below is still formatted.
                Value = 0;
                GlobalManager.ThrowException(ex);
            }
            // This runs on every path, including after an error. With a format of "{0:0.#} %", a
            // Value of 12.345 gives "12.3 %".
            Prompt = string.Format(_formatStr, Value);
            return Value;
        }

        /// <summary>
        /// Only the counter is released; the disposing flag is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_performance!=null)
                _performance.Dispose();
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
