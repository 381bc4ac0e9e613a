/*
 * Holds one checkable day-of-week item; changing WeekType raises a change notification for
 * bindings.
 */
using System;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 星期选择项
    /// </summary>
    public class WeekDay : ObjectControl
    {
        #region 私有字段
        /// <summary>
        /// 星期类型
        /// </summary>
        DayOfWeek _weekType;
        #endregion

        /// <summary>
        /// 星期类型
        /// </summary>
        public DayOfWeek WeekType
        {
            get { return _weekType; }
            set
            {
                _weekType = value;
                NotifyChange();
            }
        }
    }
}
