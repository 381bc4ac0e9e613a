/*
 * A Grid that centres a current-time marker over its TimelineBand children and keeps
 * CurrentDateTime inside the range set by MinDateTime and MaxDateTime. During initialization it
 * walks the child tree once and collects the bands into BandList. At Loaded it instantiates
 * CurrentItemTemplate once, adds the result as a child and aligns it. From then on, _isInital lets
 * OrientationChanged and SizeChanged re-align the marker: half the tray's width from the left when
 * horizontal, or half its height from the top when vertical. When IsAutoOrientation is on, each
 * resize picks the orientation from the aspect ratio, and that change re-runs the alignment.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace WPFCtl.Complex
{
    /*
     用于托盘
     */
    public class TimelineTray : Grid
    {
        #region fields
        /// <summary>
        /// HookChildElements fills this once, during OnInitialized, so bands added to the tree
        /// after that walk are not picked up by it.
        /// </summary>
        private List<TimelineBand> _bandList;
        /// <summary>
        /// The element built from CurrentItemTemplate. BuildCurrent only loads the template while
        /// this is null, so at most one marker is created and added to Children.
        /// </summary>
        private FrameworkElement _currentElement;
        public static readonly DependencyProperty CurrentItemTemplateProperty;
        public static readonly DependencyProperty CurrentDateTimeProperty;
        public static readonly DependencyProperty MinDateTimeProperty;
        public static readonly DependencyProperty MaxDateTimeProperty;
        public static readonly DependencyProperty CalendarTypeProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty IsAutoOrientationProperty;
        #endregion

        #region get_set
        /// <summary>
        /// Exposes the list instance the constructor creates. Assigning a new list replaces it, and
        /// HookChildElements adds to whichever list is set when OnInitialized runs.
        /// </summary>
        public List<TimelineBand> BandList
        {
            get { return _bandList; }
            set { _bandList = value; }
        }
        #endregion

        #region CLR_Properties
        public DataTemplate CurrentItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TimelineTray.CurrentItemTemplateProperty);
            }
            set
            {
                SetValue(TimelineTray.CurrentItemTemplateProperty, value);
            }
        }
        /// <summary>
        /// False until the first Loaded has built the marker. OrientationChanged and SizeChanged
        /// skip marker alignment while it is false, because the marker may not exist yet.
        /// </summary>
        private bool _isInital = false;

        /// <summary>
        /// DateTimeConverter lets XAML set this from a string. CurrentDateTimeChanged keeps the
        /// value between MinDateTime and MaxDateTime.
        /// </summary>
        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime CurrentDateTime
        {
            get
            {
                return (DateTime)GetValue(TimelineTray.CurrentDateTimeProperty);
            }
            set
            {
                SetValue(TimelineTray.CurrentDateTimeProperty, value);
            }
        }

        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime MinDateTime
        {
            get
            {
                return (DateTime)GetValue(TimelineTray.MinDateTimeProperty);
            }
            set
            {
                SetValue(TimelineTray.MinDateTimeProperty, value);
            }
        }

        [TypeConverter(typeof(DateTimeConverter))]
        public DateTime MaxDateTime
        {
            get
            {
                return (DateTime)GetValue(TimelineTray.MaxDateTimeProperty);
            }
            set
            {
                SetValue(TimelineTray.MaxDateTimeProperty, value);
            }
        }

        public CalendarTypes CalendarType
        {
            get
            {
                return (CalendarTypes)GetValue(TimelineTray.CalendarTypeProperty);
            }
            set
            {
                SetValue(TimelineTray.CalendarTypeProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(TimelineTray.OrientationProperty);
            }
            set
            {
                SetValue(TimelineTray.OrientationProperty, value);
            }
        }

        public bool IsAutoOrientation
        {
            get
            {
                return (bool)GetValue(TimelineTray.IsAutoOrientationProperty);
            }
            set
            {
                SetValue(TimelineTray.IsAutoOrientationProperty, value);
            }
        }
        #endregion

        #region Propertie_Changes
        // Template
        public static void CurrentItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps by writing the limit back. That write re-enters this callback with an in-range
        /// value, so it stops after one extra pass. Example: a value one hour before MinDateTime is
        /// replaced by MinDateTime itself, while a value exactly at a limit is kept.
        /// </summary>
        public static void CurrentDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var volume = d as TimelineTray;
            if (volume != null)
            {
                if (e.NewValue != e.OldValue)
                {
                    if ((DateTime)e.NewValue < volume.MinDateTime)
                    {
                        volume.CurrentDateTime = volume.MinDateTime;
                    }
                    else if ((DateTime)e.NewValue > volume.MaxDateTime)
                    {
                        volume.CurrentDateTime = volume.MaxDateTime;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects a new minimum that is not strictly earlier than the current MaxDateTime, then
        /// pulls CurrentDateTime up to it if it lies below. Because each limit is checked against
        /// the other's current value, moving the range later needs MaxDateTime set first: setting
        /// MinDateTime first to a time past the old maximum throws.
        /// </summary>
        public static void MinDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var volume = d as TimelineTray;
            if (volume != null)
            {
                if (e.NewValue != e.OldValue)
                {
                    if ((DateTime)e.NewValue >= volume.MaxDateTime)
                    {
                        throw new ArgumentOutOfRangeException("MinDateTime cannot be more then MaxDateTime");
                    }

                    if (volume.CurrentDateTime < (DateTime)e.NewValue)
                    {
                        volume.CurrentDateTime = (DateTime)e.NewValue;
                    }
                }
            }
        }

        /// <summary>
        /// A maximum equal to MinDateTime is accepted, but an earlier one throws, so moving the
        /// range earlier needs MinDateTime set first. A CurrentDateTime at or past the new maximum
        /// is set to it.
        /// </summary>
        public static void MaxDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var volume = d as TimelineTray;
            if (volume != null)
            {
                if (e.NewValue != e.OldValue)
                {
                    if ((DateTime)e.NewValue < volume.MinDateTime)
                    {
                        throw new ArgumentOutOfRangeException("MaxDateTime cannot be less then MinDateTime");
                    }

                    if (volume.CurrentDateTime >= (DateTime)e.NewValue)
                    {
                        volume.CurrentDateTime = (DateTime)e.NewValue;
                    }
                }
            }
        }

        /// <summary>
        /// Re-aligns only after Loaded has built the marker. Before that, the first Loaded applies
        /// whatever Orientation is current.
        /// </summary>
        public static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeline = (TimelineTray)d;
            if (timeline != null)
            {
                if (timeline._isInital) timeline.BuildCurrent();
            }
        }
        // Auto
        public static void IsAutoOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeline = (TimelineTray)d;
            if (timeline != null)
            {
                // Acts only while the flag is on and uses the same ratio test as
                // TimelineTraySizeChanged. Example: 300 high by 200 wide gives 1.5, so Vertical; a
                // square gives 1, so Horizontal. With zero width, a positive height divides to
                // infinity and gives Vertical, while zero by zero gives NaN and Horizontal.
                if (timeline.IsAutoOrientation)
                {
                    if (timeline.ActualHeight / timeline.ActualWidth > 1)
                        timeline.Orientation = Orientation.Vertical;
                    else
                        timeline.Orientation = Orientation.Horizontal;
                }
            }
        }
        #endregion

        static TimelineTray()
        {
            // CurrentItemTemplate is registered without framework options, so unlike the other
            // properties it does not bind two-way by default.
            TimelineTray.CurrentItemTemplateProperty = DependencyProperty.Register("CurrentItemTemplate",
                                                                                           typeof(DataTemplate),
                                                                                           typeof(TimelineTray),
                                                                                           new PropertyMetadata(
                                                                                               CurrentItemTemplateChanged)
                                                                                           );
            // DateTime.Now is read once here, when the type is first used, so every tray shares
            // that moment as its default CurrentDateTime until one is set.
            TimelineTray.CurrentDateTimeProperty = DependencyProperty.Register("CurrentDateTime",
                                                                                        typeof(DateTime),
                                                                                        typeof(TimelineTray),
                                                                                        new FrameworkPropertyMetadata
                                                                                            (
                                                                                            DateTime.Now,
                                                                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                            new PropertyChangedCallback(
                                                                                                CurrentDateTimeChanged)
                                                                                            )
                                                                                        );
            // Together with MaxDateTime, the defaults span the whole DateTime range, so without
            // explicit limits CurrentDateTime is never clamped.
            TimelineTray.MinDateTimeProperty = DependencyProperty.Register("MinDateTime",
                                                                                       typeof(DateTime),
                                                                                       typeof(TimelineTray),
                                                                                       new FrameworkPropertyMetadata
                                                                                           (
                                                                                           DateTime.MinValue,
                                                                                           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                           new PropertyChangedCallback(
                                                                                               MinDateTimeChanged)
                                                                                           )
                                                                                       );
            TimelineTray.MaxDateTimeProperty = DependencyProperty.Register("MaxDateTime",
                                                                                       typeof(DateTime),
                                                                                       typeof(TimelineTray),
                                                                                       new FrameworkPropertyMetadata
                                                                                           (
                                                                                           DateTime.MaxValue,
                                                                                           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                           new PropertyChangedCallback(
                                                                                               MaxDateTimeChanged)
                                                                                           )
                                                                                       );
            TimelineTray.CalendarTypeProperty = DependencyProperty.Register("CalendarType",
                                                                                        typeof(CalendarTypes),
                                                                                        typeof(TimelineTray),
                                                                                        new FrameworkPropertyMetadata
                                                                                            (
                                                                                            CalendarTypes.Default,
                                                                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                                                                                            )
                                                                                        );
            // The default is Vertical, and the first Loaded aligns the marker for it unless
            // Orientation or IsAutoOrientation changes it first.
            TimelineTray.OrientationProperty = DependencyProperty.Register("Orientation",
                                                                                       typeof(Orientation),
                                                                                       typeof(TimelineTray),
                                                                                       new FrameworkPropertyMetadata
                                                                                           (
                                                                                           Orientation.Vertical,
                                                                                           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                           new PropertyChangedCallback(
                                                                                               OrientationChanged)
                                                                                           )
                                                                                       );
            TimelineTray.IsAutoOrientationProperty = DependencyProperty.Register("IsAutoOrientation",
                                                                                       typeof(bool),
                                                                                       typeof(TimelineTray),
                                                                                       new FrameworkPropertyMetadata
                                                                                           (
                                                                                           false,
                                                                                           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                           new PropertyChangedCallback(
                                                                                               IsAutoOrientationChanged)
                                                                                           )
                                                                                       );
            // Makes the tray look up its implicit theme style under the TimelineTray type instead
            // of Grid.
            Control.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TimelineTray),
                new FrameworkPropertyMetadata(typeof(TimelineTray))
                                                          );
        }

        public TimelineTray()
        {
            _bandList = new List<TimelineBand>();
            // Loaded builds the marker once; SizeChanged keeps it centred and drives auto
            // orientation.
            Loaded += TimelineTrayLoaded;
            SizeChanged += TimelineTraySizeChanged;
        }

        private void TimelineTraySizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recentres on the new size. Example: a horizontal tray resized to 600 wide puts the
            // marker's left edge at 300.
            if (_isInital && _currentElement != null)
            {
                if (Orientation == Orientation.Horizontal)
                    _currentElement.Margin = new Thickness(ActualWidth / 2, 0, 0, 0);
                else
                    _currentElement.Margin = new Thickness(0, ActualHeight / 2, 0, 0);
            }

            // Re-evaluated on every resize, so while IsAutoOrientation is true a manually set
            // Orientation is replaced at the next resize. A change here runs OrientationChanged,
            // whose BuildCurrent sets the margin again for the new axis.
            if (IsAutoOrientation)
            {
                if (ActualHeight / ActualWidth > 1)
                    Orientation = Orientation.Vertical;
                else
                    Orientation = Orientation.Horizontal;
            }
        }

        #region Override Methods
        /// <summary>
        /// The bands are collected before base.OnInitialized raises Initialized, so Initialized
        /// handlers already see a filled BandList.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            HookChildElements(Children);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Depth-first walk. A TimelineBand is added and not searched further, any other Panel is
        /// descended into, and non-Panel containers are not entered. Example: a band inside a
        /// StackPanel is found, but a band inside a Border is not.
        /// </summary>
        protected void HookChildElements(UIElementCollection col)
        {
            foreach (UIElement element in col)
            {
                if (element as TimelineBand != null)
                {
                    var theBuand = (TimelineBand)element;                    
                    _bandList.Add(theBuand);
                }
                else if (element as Panel != null)
                {
                    HookChildElements((element as Panel).Children);
                }
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Runs on every Loaded but builds only the first time, so unloading and reloading the tray
        /// does not add a second marker.
        /// </summary>
        private void TimelineTrayLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isInital)
            {
                BuildCurrent();
                _isInital = true;
            }
        }

        /// <summary>
        /// If CurrentItemTemplate is null at this point, or its root is not a FrameworkElement, no
        /// marker exists. A later BuildCurrent call from an orientation change tries again.
        /// </summary>
        private void BuildCurrent()
        {
            if (_currentElement == null && CurrentItemTemplate != null)
            {
                _currentElement = CurrentItemTemplate.LoadContent() as FrameworkElement;
                if (_currentElement != null) Children.Add(_currentElement);
            }
            SetCurrent();
        }

        /// <summary>
        /// Uses the template parts named LineRect and DateText when present. Either part can be
        /// missing, and the marker itself is still aligned.
        /// </summary>
        private void SetCurrent()
        {
            if (_currentElement == null) return;

            // Horizontal: the marker becomes a full-height column whose left edge sits at the
            // tray's centre. LineRect becomes a vertical line, one pixel wide unless the template
            // already gave it a width.
            if (Orientation == Orientation.Horizontal)
            {
                var shape = _currentElement.FindName("LineRect") as Rectangle;
                if (shape != null)
                {
                    shape.HorizontalAlignment = HorizontalAlignment.Left;
                    shape.VerticalAlignment = VerticalAlignment.Stretch;
                    if (double.IsNaN(shape.Width)) shape.Width = 1;
                    shape.Height = double.NaN;
                }

                var dayText = _currentElement.FindName("DateText") as TextBlock;
                if (dayText != null)
                {
                    dayText.VerticalAlignment = VerticalAlignment.Top;
                    dayText.HorizontalAlignment = HorizontalAlignment.Left;
                    Thickness margin = dayText.Margin;
                    // Shifts the text left by half its width so it centres on the line. Example: a
                    // 60-wide text with left margin 0 gets left margin -30. The shift starts from
                    // the current margin, and BlockSizeChanged keeps it centred whenever the text
                    // resizes.
                    margin.Left = dayText.Margin.Left - dayText.ActualWidth / 2;
                    dayText.Margin = margin;
                    dayText.SizeChanged -= BlockSizeChanged;
                    dayText.SizeChanged += BlockSizeChanged;
                }

                _currentElement.VerticalAlignment = VerticalAlignment.Stretch;
                _currentElement.HorizontalAlignment = HorizontalAlignment.Left;
                _currentElement.Margin = new Thickness(ActualWidth / 2, 0, 0, 0);
                // Spans every defined row, so the line runs the full height of a tray that has
                // rows.
                if (RowDefinitions.Count > 0)
                    _currentElement.SetValue(Grid.RowSpanProperty, RowDefinitions.Count);
            }
            else
            {
                // Vertical: the marker becomes a full-width row whose top edge sits at the tray's
                // centre. LineRect becomes a horizontal line, one pixel high unless a height was
                // given, and its Width is reset to NaN so it stretches.
                var shape = _currentElement.FindName("LineRect") as Rectangle;
                if (shape != null)
                {
                    shape.VerticalAlignment = VerticalAlignment.Top;
                    shape.HorizontalAlignment = HorizontalAlignment.Stretch;
                    if (double.IsNaN(shape.Height)) shape.Height = 1;
                    shape.Width = double.NaN;
                }

                var dayText = _currentElement.FindName("DateText") as TextBlock;
                if (dayText != null)
                {
                    dayText.VerticalAlignment = VerticalAlignment.Top;
                    dayText.HorizontalAlignment = HorizontalAlignment.Right;
                    // Replaces the whole margin, which also discards any left shift applied while
                    // horizontal.
                    dayText.Margin = new Thickness(2, 0, 0, 0);
                    dayText.SizeChanged -= BlockSizeChanged;
                }

                _currentElement.VerticalAlignment = VerticalAlignment.Top;
                _currentElement.HorizontalAlignment = HorizontalAlignment.Stretch;
                _currentElement.Margin = new Thickness(0, ActualHeight / 2, 0, 0);

                //当设置为grid内置的元素时才会生效
                if (ColumnDefinitions.Count > 0)
                    _currentElement.SetValue(Grid.ColumnSpanProperty, ColumnDefinitions.Count);
            }

        }

        /// <summary>
        /// Hooked only in the horizontal branch of SetCurrent. It moves the text by half the change
        /// in its width, starting from its existing margin.
        /// </summary>
        private void BlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock control = sender as TextBlock;
            if (control != null)
            {
                Thickness margin = control.Margin;
                margin.Left = control.Margin.Left + e.PreviousSize.Width / 2 - e.NewSize.Width / 2;
                control.Margin = margin;
            }
        }
        #endregion
    }
}
