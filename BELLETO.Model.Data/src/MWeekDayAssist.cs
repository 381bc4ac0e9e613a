/*
 * Weekly schedule mask with one flag per weekday, all false on creation. CheckHitDay reports
 * whether a given date falls on a selected day, for example so callers can test whether an entry
 * applies today.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MWeekDayAssist
    {
        private Boolean _monday;
        private Boolean _tuesday;
        private Boolean _wednesday;
        private Boolean _thursday;
        private Boolean _friday;
        private Boolean _saturday;
        private Boolean _sunday;
        public Boolean Monday
        {
            get { return _monday; }
            set { _monday = value; }
        }
        public Boolean Tuesday
        {
            get { return _tuesday; }
            set { _tuesday = value; }
        }
        public Boolean Wednesday
        {
            get { return _wednesday; }
            set { _wednesday = value; }
        }
        public Boolean Thursday
        {
            get { return _thursday; }
            set { _thursday = value; }
        }
        public Boolean Friday
        {
            get { return _friday; }
            set { _friday = value; }
        }
        public Boolean Saturday
        {
            get { return _saturday; }
            set { _saturday = value; }
        }
        public Boolean Sunday
        {
            get { return _sunday; }
            set { _sunday = value; }
        }

        /// <summary>
        /// Looks only at dt.DayOfWeek, so the time of day and Kind do not matter. For example, a
        /// Saturday date returns the Saturday flag, which is false unless it was set. Any value
        /// outside the seven named days returns false.
        /// </summary>
        public bool CheckHitDay(DateTime dt)
        {
            if (dt.DayOfWeek == System.DayOfWeek.Monday)
                return Monday;
            else if (dt.DayOfWeek == System.DayOfWeek.Tuesday)
                return Tuesday;
            else if (dt.DayOfWeek == System.DayOfWeek.Wednesday)
                return Wednesday;
            else if (dt.DayOfWeek == System.DayOfWeek.Thursday)
                return Thursday;
            else if (dt.DayOfWeek == System.DayOfWeek.Friday)
                return Friday;
            else if (dt.DayOfWeek == System.DayOfWeek.Saturday)
                return Saturday;
            else if (dt.DayOfWeek == System.DayOfWeek.Sunday)
                return Sunday;
            else
                return false;
        }
    }
}
