/*
 * An ItemsControl that lays a span of time along its height or width, centred on CurrentDateTime,
 * and turns mouse input into times and drag events. Its dependency properties hold the scale.
 * Changes to MinDateTime, MaxDateTime, CalendarType and TimeLineType are copied into the Calendar
 * object, and changes to CalendarType, TimeLineType and TimelineCount raise NotifyBand so
 * listeners can reload. The span shown is TimelineCount units of Calendar.TimeLineType, spread
 * over ActualHeight when vertical or ActualWidth otherwise. Presses set MouseDateTime, left-button
 * drags raise DragStart, DragMove and DragStop with pixel points, and a template behavior's drawn
 * region is turned into an ordered start and end time.
 */
namespace WPFCtl.Complex
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using WPFCtl.Simple;

    ///<summary>
    /// Timeline band
    ///</summary>
    [TemplatePart(Name = "PART_LineCanvas", Type = typeof(Canvas))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(ItemsBase))]
    public class TimelineBand : ItemsControl
    {
        #region 依赖属性       
        /// <summary>
        /// CurrentDateTime 依赖属性
        /// </summary>
        public static readonly DependencyProperty CurrentDateTimeProperty =
            DependencyProperty.Register("CurrentDateTime",
            typeof(DateTime),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// 当前显示时间轴部分
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime CurrentDateTime
        {
            // CurrentDateTime is the time at the middle of the band: PointToDateTime adds pointer
            // offsets to it or subtracts them from it, so changing it shifts every mapped time.
            // Its default is DateTime.Now, read once when the type is initialised, so every
            // instance shares that same default until it is set.
            get { return (DateTime)GetValue(CurrentDateTimeProperty); }
            set { SetValue(CurrentDateTimeProperty, value); }
        }

        /// <summary>
        /// MinDateTime 依赖属性
        /// </summary>
        public static readonly DependencyProperty MinDateTimeProperty =
            DependencyProperty.Register("MinDateTime",
            typeof(DateTime),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, MinDateTimeChanged));
        /// <summary>
        /// 最小时间，小于此值则不显示
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime MinDateTime
        {
            get { return (DateTime)GetValue(MinDateTimeProperty); }
            set { SetValue(MinDateTimeProperty, value); }
        }

        /// <summary>
        /// Copies the new lower bound into Calendar, reading it back through the property so
        /// Calendar gets the effective value after the change.
        /// </summary>
        private static void MinDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineBand timelineBand = d as TimelineBand;
            if (timelineBand != null) timelineBand.Calendar.MinDateTime = timelineBand.MinDateTime;
        }

        /// <summary>
        /// MaxDateTime 依赖属性
        /// </summary>
        public static readonly DependencyProperty MaxDateTimeProperty =
            DependencyProperty.Register("MaxDateTime",
            typeof(DateTime),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(DateTime.MaxValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaxDateTimeChanged));
        /// <summary>
        /// 最大时间，大于此值则不显示
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime MaxDateTime
        {
            get { return (DateTime)GetValue(MaxDateTimeProperty); }
            set { SetValue(MaxDateTimeProperty, value); }
        }

        /// <summary>
        /// Keeps Calendar.MaxDateTime equal to the effective MaxDateTime after each change.
        /// </summary>
        private static void OnMaxDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineBand timelineBand = d as TimelineBand;
            if (timelineBand != null) timelineBand.Calendar.MaxDateTime = timelineBand.MaxDateTime;
        }

        /// <summary>
        /// MouseDateTime 依赖属性
        /// </summary>
        public static readonly DependencyProperty MouseDateTimeProperty =
            DependencyProperty.Register("MouseDateTime",
            typeof(DateTime),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// 鼠标指向为此时间（中线）
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime MouseDateTime
        {
            // Written by TimelineBandPreviewMouseDown on every press of any button; because it
            // binds two-way by default, the computed time flows back to a bound source.
            get { return (DateTime)GetValue(MouseDateTimeProperty); }
            set { SetValue(MouseDateTimeProperty, value); }
        }

        /// <summary>
        /// CalendarType 依赖属性
        /// </summary>
        public static readonly DependencyProperty CalendarTypeProperty =
            DependencyProperty.Register("CalendarType",
            typeof(CalendarTypes),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(CalendarTypes.Default, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CalendarTypeChanged));
        /// <summary>
        /// 时间刻度显示类型
        /// </summary>
        public CalendarTypes CalendarType
        {
            get { return (CalendarTypes)GetValue(CalendarTypeProperty); }
            set { SetValue(CalendarTypeProperty, value); }
        }

        /// <summary>
        /// Calendar is updated before NotifyBand fires, so a listener that reads Calendar during
        /// the event sees the new type.
        /// </summary>
        private static void CalendarTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineBand timelineBand = d as TimelineBand;
            if (timelineBand != null)
            {
                timelineBand.Calendar.CalendarType = timelineBand.CalendarType;
                timelineBand.OnNotifyBand();
            }
        }

        /// <summary>
        /// TimeLineType 依赖属性
        /// </summary>
        public static readonly DependencyProperty TimeLineTypeProperty =
            DependencyProperty.Register("TimeLineType",
            typeof(TimeLineTypes),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(TimeLineTypes.Years, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TimeLineTypeChanged));
        /// <summary>
        /// 显示时间单位
        /// </summary>
        public TimeLineTypes TimeLineType
        {
            get { return (TimeLineTypes)GetValue(TimeLineTypeProperty); }
            set { SetValue(TimeLineTypeProperty, value); }
        }

        /// <summary>
        /// GetTotalTimeSpan reads Calendar.TimeLineType rather than this property, so this copy is
        /// what actually changes the band's scale before listeners are notified.
        /// </summary>
        private static void TimeLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineBand timeLineBand = (TimelineBand)d;
            if (timeLineBand != null)
            {
                timeLineBand.Calendar.TimeLineType = timeLineBand.TimeLineType;
                timeLineBand.OnNotifyBand();
            }
        }

        /// <summary>
        /// TimelineCount 依赖属性
        /// </summary>
        public static readonly DependencyProperty TimelineCountProperty =
            DependencyProperty.Register("TimelineCount",
            typeof(int),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(10, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TimelineCountChanged), IsValidTimelineCount);
        /// <summary>
        /// 显示单元个数
        /// </summary>
        public int TimelineCount
        {
            // The number of units across the band. It multiplies the unit length in
            // GetTotalTimeSpan and divides the pixel length in ColumnPixelWidth and
            // ColumnPixelHeight; the default is 10.
            get { return (int)GetValue(TimelineCountProperty); }
            set { SetValue(TimelineCountProperty, value); }
        }

        /// <summary>
        /// TimelineCount改变Changed事件处理
        /// </summary>
        public static void TimelineCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineBand timeLineBand = (TimelineBand)d;
            if (timeLineBand != null)
            {
                int n = (int)e.NewValue;
                if (n < 2)
                {
                    throw new ArgumentException("TimelineCount should be greater than 2");
                }
                timeLineBand.OnNotifyBand();
            }
        }


        /// <summary>
        /// Validation callback: WPF rejects a value below 2 with an ArgumentException before
        /// storing it, so TimelineCount stays at least 2 and the divisions by it have a non-zero
        /// divisor.
        /// </summary>
        private static bool IsValidTimelineCount(object value)
        {
            return (int)value >= 2;
        }

        /// <summary>
        /// TimeLineItemTemplate 依赖属性
        /// </summary>
        public static readonly DependencyProperty TimeLineItemTemplateProperty =
            DependencyProperty.Register("TimeLineItemTemplate",
            typeof(DataTemplate),
            typeof(TimelineBand),
                new PropertyMetadata(TimeLineItemTemplateChanged));
        /// <summary>
        /// 每一个时间单位的ControlTemplate
        /// </summary>
        public DataTemplate TimeLineItemTemplate
        {
            get { return (DataTemplate)GetValue(TimeLineItemTemplateProperty); }
            set { SetValue(TimeLineItemTemplateProperty, value); }
        }

        private static void TimeLineItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Orientation 依赖属性
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
            typeof(Orientation),
            typeof(TimelineBand),
            new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OrientationChanged));
        /// <summary>
        /// 时间刻度布局方向
        /// </summary>
        public Orientation Orientation
        {
            // Chooses the axis used for mapping: Vertical, the default, reads Y against
            // ActualHeight in the mouse and draw handlers, and any other value reads X against
            // ActualWidth. TimeSpanToPixels tests for Horizontal instead.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// IsRegionDraw 依赖属性
        /// </summary>
        public static readonly DependencyProperty IsRegionDrawProperty =
            DependencyProperty.Register("IsRegionDraw",
            typeof(bool),
            typeof(TimelineBand),
                new PropertyMetadata(false));
        /// <summary>
        /// 是否拖动设置范围
        /// </summary>
        public bool IsRegionDraw 
        {
            // When true, ElementMouseMove raises no DragMove and leaves _point1 at the press
            // point; capture, DragStart and DragStop still happen as in a normal drag.
            get { return (bool)GetValue(IsRegionDrawProperty); }
            set { SetValue(IsRegionDrawProperty, value); }
        }
        #endregion

        static TimelineBand()
        {
            // Makes the default style lookup use TimelineBand as its key, so the theme style for
            // this type, and the template it sets, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimelineBand),
                new FrameworkPropertyMetadata(typeof(TimelineBand))
                );
        }

        /// <summary>
        /// _manualDragging is true from a single left press until the button is released. _point1
        /// holds the press point, then the point of the last DragMove, then the release point.
        /// </summary>
        private bool _manualDragging;
        private Point _point1;

        public TimelineBand()
        {
            // PreviewMouseDown tunnels, so this handler runs before the bubbling
            // MouseLeftButtonDown and still updates MouseDateTime when a child element marks the
            // bubbling event handled.
            this.PreviewMouseDown += new MouseButtonEventHandler(TimelineBandPreviewMouseDown);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ElementMouseLeftButtonDown);
            this.MouseMove += new MouseEventHandler(ElementMouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(ElementMouseLeftButtonUp);
            this.MouseWheel += new MouseWheelEventHandler(ElementMouseWheel);
            // Calendar is seeded from the properties' current values, here their defaults, because
            // the change callbacks only copy later changes.
            this.Calendar = new TimelineCalendar { CalendarType = CalendarType, TimeLineType = TimeLineType, };
        }

        /// <summary>
        /// 业务类
        /// </summary>
        public TimelineCalendar Calendar { get; set; }

        public bool IsTimeFormat24
        {
            // The value lives only on Calendar and has no dependency property behind it, so it
            // cannot be the target of a binding.
            get => Calendar.IsTimeFormat24;
            set
            {
                if (Calendar != null)
                {
                    Calendar.IsTimeFormat24 = value;
                }
            }
        }

        /// <summary>
        /// 宽度，只读
        /// </summary>
        public double PixelWidth => ActualWidth;

        /// <summary>
        /// 高度，只读
        /// </summary>
        public double PixelHeight => ActualHeight;

        /// <summary>
        /// 每个单位的宽度，只读
        /// </summary>
        public double ColumnPixelWidth => PixelWidth / TimelineCount;

        /// <summary>
        /// 每个单位的高度，只读
        /// </summary>
        public double ColumnPixelHeight => PixelHeight / TimelineCount;

        #region 控件事件处理
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The draw behavior is optional: if the template holds no element named
            // PART_DrawBehavior of that type, drawn regions never reach DrawTime and
            // DrawTimeCompleted is not raised. BehaviorDrawCompleted passes the behavior's two
            // pixel endpoints on to DrawTime.
            var drawBehavior = Template.FindName("PART_DrawBehavior", this) as TimeLineDrawBehavior;
            if (drawBehavior != null) drawBehavior.DrawCompleted += BehaviorDrawCompleted;
        }

        private void BehaviorDrawCompleted(object sender, DrawCompletedArgs e)
        {
            DrawTime(e.StartPoint, e.EndPoint);
        }

        /// <summary>
        /// Converts the press position to a time. Example: a vertical band 400 px high in Days with
        /// TimelineCount 10 spans 864,000,000 ms. A press at Y=300 is 100 px below the centre at
        /// 200, so MouseDateTime = CurrentDateTime + 100*864,000,000/400 ms, which is 216,000,000
        /// ms or 2.5 days.
        /// </summary>
        private void TimelineBandPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var pWidth = PixelWidth / 2d;
            var pHeight = PixelHeight / 2d;
            var element = sender as FrameworkElement;
            var p = e.GetPosition(element);
            TimeSpan totalTimeSpan = GetTotalTimeSpan();
            MouseDateTime = Orientation == Orientation.Vertical ? PointToDateTime(pHeight, p.Y, totalTimeSpan.TotalMilliseconds, PixelHeight)
                                                                : PointToDateTime(pWidth, p.X, totalTimeSpan.TotalMilliseconds, PixelWidth);
        }

        private void ElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            // A double click goes only to DoubleClick and starts no drag. The first click of the
            // pair arrives with ClickCount 1 and has already started and ended an ordinary drag.
            if (e.ClickCount >= 2)
            {
                OnDoubleClick(e.GetPosition(element));
            }
            else
            {
                _point1 = e.GetPosition(element);
                // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to this element
                // after the pointer leaves it; both of those handlers act only while the capture
                // is held.
                if (element != null) element.CaptureMouse();
                _manualDragging = true;
                OnMouseLeftButtonDown(_point1);
                e.Handled = true;
            }
        }

        private void ElementMouseMove(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null && element.IsMouseCaptured && _manualDragging)
            {
                var point2 = e.GetPosition(element);
                if (!IsRegionDraw) // 不是拖动设置范围
                {
                    // DragMove gets only the step since the previous move, because _point1 is
                    // advanced to point2 each time; a listener that pans by the difference of the
                    // two points adds up to the whole drag.
                    OnCanvasMouseMove(_point1, point2);
                    _point1 = point2;
                }
            }
        }

        private void ElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null && element.IsMouseCaptured && _manualDragging)
            {
                // _point1 is set to the release point so that DragStop, raised from Release,
                // reports where the button went up.
                _manualDragging = false;
                _point1 = e.GetPosition(element);
                Release();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 绘制刻度完成事件
        /// </summary>
        public event TimeLineDrawCompletedHandler DrawTimeCompleted;

        /// <summary>
        /// 绘制刻度
        /// </summary>
        private void DrawTime(Point point1, Point point2)
        {
            // Both ends are mapped with the same scale as TimelineBandPreviewMouseDown and then
            // ordered, so the event's start is never after its end. On the 400 px, 10-day band, a
            // drag from Y=300 up to Y=100 gives a start of CurrentDateTime minus 2.5 days and an
            // end of CurrentDateTime plus 2.5 days.
            var pWidth = PixelWidth / 2d;
            var pHeight = PixelHeight / 2d;
            TimeSpan totalTimeSpan = GetTotalTimeSpan();
            DateTime dateTime1, dateTime2;
            if (Orientation == Orientation.Vertical)
            {
                dateTime1 = PointToDateTime(pHeight, point1.Y, totalTimeSpan.TotalMilliseconds, PixelHeight);
                dateTime2 = PointToDateTime(pHeight, point2.Y, totalTimeSpan.TotalMilliseconds, PixelHeight);
            }
            else
            {
                dateTime1 = PointToDateTime(pWidth, point1.X, totalTimeSpan.TotalMilliseconds, PixelWidth);
                dateTime2 = PointToDateTime(pWidth, point2.X, totalTimeSpan.TotalMilliseconds, PixelWidth);
            }

            DateTime startTime, endTime;
            if (dateTime1 < dateTime2)
            {
                startTime = dateTime1;
                endTime = dateTime2;
            }
            else
            {
                startTime = dateTime2;
                endTime = dateTime1;
            }
            if (DrawTimeCompleted != null) DrawTimeCompleted(this, new TimeLineDrawCompletedArgs(startTime, endTime)); //触发事件
        }

        /// <summary>
        /// The distance from the reference coordinate, which callers pass as the band's centre, is
        /// scaled by total milliseconds over band length. Points past the centre move forward in
        /// time, and points before or at it move back, so a point at the centre gives
        /// CurrentDateTime itself. The result is not clamped to MinDateTime or MaxDateTime, and
        /// AddMilliseconds throws ArgumentOutOfRangeException if the sum leaves the DateTime range.
        /// </summary>
        private DateTime PointToDateTime(double pReferCoordinate, double pCompare, double totolValue, double timeBlendLength)
        {
            DateTime result;
            var value = Math.Abs(pCompare - pReferCoordinate) * totolValue / timeBlendLength;
            if (pCompare > pReferCoordinate)
                result = CurrentDateTime.AddMilliseconds((value));
            else
                result = CurrentDateTime.AddMilliseconds(-(value));
            return result;
        }

        /// <summary>
        /// Ends a drag: it clears the flag, drops the mouse capture, then restores the arrow cursor
        /// and raises DragStop with _point1.
        /// </summary>
        private void Release()
        {
            _manualDragging = false;
            ReleaseMouseCapture();
            OnMouseLeftButtonUp(_point1);
        }

        private void ElementMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel input with exactly Control held is not forwarded. Any other modifier state
            // raises NormalWheel with the raw delta, which is commonly ±120 per notch.
            if (!(Keyboard.Modifiers == ModifierKeys.Control))
                OnNormalWheel(e.Delta);
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        public event Action<Point> DragStart;

        /// <summary>
        /// Shows the hand cursor for the length of the drag; OnMouseLeftButtonUp puts the arrow
        /// back.
        /// </summary>
        private void OnMouseLeftButtonDown(Point p)
        {
            // 修改鼠标样式
            Cursor = Cursors.Hand;
            if (DragStart != null)
                DragStart(p);
        }

        /// <summary>
        /// 鼠标释放事件
        /// </summary>
        public event Action<Point> DragStop;

        private void OnMouseLeftButtonUp(Point p)
        {
            Cursor = Cursors.Arrow;
            if (DragStop != null)
                DragStop(p);
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        public event Action<Point, Point> DragMove;

        /// <summary>
        /// Receives the previous and the current pointer positions, in that order.
        /// </summary>
        private void OnCanvasMouseMove(Point pPrev, Point pNew)
        {
            if (DragMove != null)
                DragMove(pPrev, pNew);
        }

        /// <summary>
        /// 双击事件
        /// </summary>
        public event Action<Point> DoubleClick;
        private void OnDoubleClick(Point point)
        {
            if (DoubleClick != null)
                DoubleClick(point);
        }
        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        public event Action<int> NormalWheel;
        private void OnNormalWheel(int change)
        {
            if (NormalWheel != null)
                NormalWheel(change);
        }
        #endregion

        /// <summary>
        /// TimeSpan 转换为 Pixel单位
        /// </summary>
        public double TimeSpanToPixels(TimeSpan span)
        {
            // Uses the same scale as PointToDateTime in the other direction. Example: a horizontal
            // 600 px band in Hours with TimelineCount 10 spans 36,000,000 ms, so a 90-minute span
            // (5,400,000 ms) is 600*5,400,000/36,000,000 = 90 px.
            TimeSpan totalTimeSpan = GetTotalTimeSpan();
            if (Orientation == Orientation.Horizontal)
                return PixelWidth * span.TotalMilliseconds / totalTimeSpan.TotalMilliseconds;
            else
                return PixelHeight * span.TotalMilliseconds / totalTimeSpan.TotalMilliseconds;
        }

        /// <summary>
        /// Years and Months use fixed units of 365 and 31 days, so the scale ignores leap years and
        /// real month lengths. Any TimeLineType value not listed falls to the default branch and is
        /// read as TimelineCount milliseconds.
        /// </summary>
        private TimeSpan GetTotalTimeSpan()
        {
            switch (Calendar.TimeLineType)
            {
                case TimeLineTypes.Years:
                    return new TimeSpan(365 * TimelineCount, 0, 0, 0);
                case TimeLineTypes.Months:
                    return new TimeSpan(31 * TimelineCount, 0, 0, 0);
                case TimeLineTypes.Days:
                    return new TimeSpan(TimelineCount, 0, 0, 0);
                case TimeLineTypes.Hours:
                    return new TimeSpan(0, TimelineCount, 0, 0);
                case TimeLineTypes.Minutes10:
                    // Each unit here is ten minutes, so the default TimelineCount of 10 spans 100
                    // minutes.
                    return new TimeSpan(0, 0, TimelineCount * 10, 0, 0);
                case TimeLineTypes.Minutes:
                    return new TimeSpan(0, 0, TimelineCount, 0, 0);
                case TimeLineTypes.Seconds:
                    return new TimeSpan(0, 0, 0, TimelineCount, 0);
                default:
                    return new TimeSpan(0, 0, 0, 0, TimelineCount);
            }
        }

        /// <summary>
        /// 通知数据重新加载（CalendarType || TimeLineType || TimelineCount 改变）
        /// </summary>
        public event Action<object> NotifyBand;
        /// <summary>
        /// Passes the band itself as the argument, so one handler can serve several bands and
        /// rebuild items for the new scale after a CalendarType, TimeLineType or TimelineCount
        /// change.
        /// </summary>
        private void OnNotifyBand()
        {
            NotifyBand?.Invoke(this);
        }
    }
}
