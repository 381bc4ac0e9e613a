/*
 * Holds a rule's time window and date mode. CheckHitTime tests a DateTime against them: the time
 * of day must fall between BeginTime and EndTime, and then the date must fit the mode.
 */
namespace BELLETO.Model.Data
{
    using System;

    [Serializable]
    public class MDateTimeAssist
    {
        private DateUnitTypes _dateUnitType;
        private MWeekDayAssist _weekDayA;
        private MOneDayAssist _oneDayA;

        /// <summary>
        /// The defaults give a whole-day window from "00:00:00" to "23:59:59" in ByEveryTime mode,
        /// and both helper objects are created so neither starts null.
        /// </summary>
        public MDateTimeAssist()
        {
            BeginTime = TimeSpan.FromDays(0d).ToString();
            EndTime = (TimeSpan.FromDays(1d) - TimeSpan.FromSeconds(1d)).ToString();
            DateUnitType = DateUnitTypes.ByEveryTime;
            OneDayA = new MOneDayAssist();
            WeekDayA = new MWeekDayAssist();
        }

        public DateUnitTypes DateUnitType { get => _dateUnitType; set => _dateUnitType = value; }
        public MWeekDayAssist WeekDayA { get => _weekDayA; set => _weekDayA = value; }
        public MOneDayAssist OneDayA { get => _oneDayA; set => _oneDayA = value; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }

        /// <summary>
        /// 检测是否在触发时间中
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool CheckHitTime(DateTime dt)
        {
            // Both bounds are inclusive and are parsed as TimeSpan on each call. For example, with
            // "08:00:00" to "18:00:00", 08:00:00 passes and 18:00:01 does not.
            if (dt.TimeOfDay < TimeSpan.Parse(BeginTime) || dt.TimeOfDay > TimeSpan.Parse(EndTime))
                return false;
            if (DateUnitType == DateUnitTypes.ByOneDay)
                return dt.Year == OneDayA.OneDay.Year && dt.Month == OneDayA.OneDay.Month && dt.Day == OneDayA.OneDay.Day;
            if (DateUnitType == DateUnitTypes.ByEveryDay)
                return true;
            if (DateUnitType == DateUnitTypes.ByWeekDay)
                return WeekDayA.CheckHitDay(dt);
            // ByEveryTime, and any mode not named above, passes once the time-of-day check has
            // passed.
            return true;
        }
    }
}
