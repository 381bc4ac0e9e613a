using System;

namespace WPFCtl.Complex
{
    /// <summary>
    /// Enum CalendarTypes
    /// </summary>
    public enum CalendarTypes
    {
        /// <summary>
        /// The default
        /// </summary>
        Default,
        /// <summary>
        /// The gregorian
        /// </summary>
        Gregorian,
        /// <summary>
        /// The hebrew
        /// </summary>
        Hebrew,
        /// <summary>
        /// The hijri
        /// </summary>
        Hijri,
        /// <summary>
        /// The japanese
        /// </summary>
        Japanese,
        /// <summary>
        /// The korean
        /// </summary>
        Korean,
        /// <summary>
        /// The taiwan
        /// </summary>
        Taiwan,
        /// <summary>
        /// The thai buddhist
        /// </summary>
        ThaiBuddhist,
        /// <summary>
        /// The um al qura
        /// </summary>
        UmAlQura
    }
    /// <summary>
    /// Enum DateTimeFormat
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// The custom
        /// </summary>
        Custom,
        /// <summary>
        /// The full date time
        /// </summary>
        FullDateTime,
        /// <summary>
        /// The long date
        /// </summary>
        LongDate,
        /// <summary>
        /// The long time
        /// </summary>
        LongTime,
        /// <summary>
        /// The month day
        /// </summary>
        MonthDay,
        /// <summary>
        /// The RFC1123
        /// </summary>
        RFC1123,
        /// <summary>
        /// The short date
        /// </summary>
        ShortDate,
        /// <summary>
        /// The short time
        /// </summary>
        ShortTime,
        /// <summary>
        /// The sortable date time
        /// </summary>
        SortableDateTime,
        /// <summary>
        /// The universal sortable date time
        /// </summary>
        UniversalSortableDateTime,
        /// <summary>
        /// The year month
        /// </summary>
        YearMonth
    }
    /// <summary>
    /// Enum DateTimePart
    /// </summary>
    public enum DateTimePart
    {
        /// <summary>
        /// The day
        /// </summary>
        Day,
        /// <summary>
        /// The day name
        /// </summary>
        DayName,
        /// <summary>
        /// The am pm designator
        /// </summary>
        AmPmDesignator,
        /// <summary>
        /// The millisecond
        /// </summary>
        Millisecond,
        /// <summary>
        /// The hour12
        /// </summary>
        Hour12,
        /// <summary>
        /// The hour24
        /// </summary>
        Hour24,
        /// <summary>
        /// The minute
        /// </summary>
        Minute,
        /// <summary>
        /// The month
        /// </summary>
        Month,
        /// <summary>
        /// The month name
        /// </summary>
        MonthName,
        /// <summary>
        /// The other
        /// </summary>
        Other,
        /// <summary>
        /// The period
        /// </summary>
        Period,
        /// <summary>
        /// The time zone
        /// </summary>
        TimeZone,
        /// <summary>
        /// The second
        /// </summary>
        Second,
        /// <summary>
        /// The year
        /// </summary>
        Year
    }
    /// <summary>
    /// Enum SpinDirection
    /// </summary>
    public enum SpinDirection
    {
        /// <summary>
        /// The increase
        /// </summary>
        Increase,
        /// <summary>
        /// The decrease
        /// </summary>
        Decrease
    }
    /// <summary>
    /// Enum TimeFormat
    /// </summary>
    public enum TimeFormat
    {
        /// <summary>
        /// The custom
        /// </summary>
        Custom,
        /// <summary>
        /// The short time
        /// </summary>
        ShortTime,
        /// <summary>
        /// The long time
        /// </summary>
        LongTime
    }
    /// <summary>
    /// Enum TimeLineTypes
    /// </summary>
    public enum TimeLineTypes
    {
        /// <summary>
        /// The years
        /// </summary>
        Years,
        /// <summary>
        /// The months
        /// </summary>
        Months,
        /// <summary>
        /// The days
        /// </summary>
        Days,
        /// <summary>
        /// The hours
        /// </summary>
        Hours,
        /// <summary>
        /// The minutes10
        /// </summary>
        Minutes10,
        /// <summary>
        /// The minutes
        /// </summary>
        Minutes,
        /// <summary>
        /// The seconds
        /// </summary>
        Seconds
    }

    /// <summary>
    /// Enum ToolModes
    /// </summary>
    public enum ToolModes
    {
        /// <summary>
        /// The pan
        /// </summary>
        Pan,
        /// <summary>
        /// The region
        /// </summary>
        Region,
        /// <summary>
        /// The region zoom in
        /// </summary>
        RegionZoomIn,
        /// <summary>
        /// The region zoom out
        /// </summary>
        RegionZoomOut,
        /// <summary>
        /// The measure
        /// </summary>
        Measure
    }
    /// <summary>
    /// Enum ValidSpinDirections
    /// </summary>
    [Flags]
    public enum ValidSpinDirections
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The increase
        /// </summary>
        Increase = 1 << 0,
        /// <summary>
        /// The decrease
        /// </summary>
        Decrease = 1 << 1
    }

    /// <summary>
    /// Enum Win32ControlModes
    /// </summary>
    public enum Win32ControlModes
    {
        /// <summary>
        /// The normal
        /// </summary>
        Normal,
        /// <summary>
        /// The dg self
        /// </summary>
        DGSelf,
        /// <summary>
        /// The dg other
        /// </summary>
        DGOther
    }

    /// <summary>
    /// Enum ScaleModes
    /// </summary>
    public enum ScaleModes
    {
        /// <summary>
        /// The width
        /// </summary>
        Width,
        /// <summary>
        /// The height
        /// </summary>
        Height
    }
    /// <summary>
    /// Enum DrawModes
    /// </summary>
    public enum DrawModes
    {
        /// <summary>
        /// The none
        /// </summary>
        None,
        /// <summary>
        /// The rectangle
        /// </summary>
        Rectangle
    }
}
