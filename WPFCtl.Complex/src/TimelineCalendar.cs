/*
 * The settings of a TimelineBand's scale: the calendar its dates are shown in, the unit of one
 * column, the 24-hour clock, and the range of dates the band shows.
 */
using System;

namespace WPFCtl.Complex
{
    public class TimelineCalendar
    {
        public TimelineCalendar()
        {
            MinDateTime = DateTime.MinValue;
            MaxDateTime = DateTime.MaxValue;
            IsTimeFormat24 = true;
        }

        public CalendarTypes CalendarType { get; set; }

        public TimeLineTypes TimeLineType { get; set; }

        public bool IsTimeFormat24 { get; set; }

        public DateTime MinDateTime { get; set; }

        public DateTime MaxDateTime { get; set; }
    }
}
