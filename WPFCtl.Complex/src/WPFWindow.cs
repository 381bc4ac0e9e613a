using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace WPFCtl.Complex
{
    /// <summary>
    /// Class WPFWindow
    /// </summary>
    [TemplatePart(Name = "PART_WinBarCtl", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_RestoreBT", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MaxBT", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ExitBT", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MinBT", Type = typeof(Button))]
    [TemplatePart(Name = "PART_WinActiveCtl", Type = typeof(Border))]
    public class WPFWindow : Window
    {
        /// <summary>
        /// The _part exit bt
        /// </summary>
        private Button _partExitBt = null;
        /// <summary>
        /// The _part max bt
        /// </summary>
        private Button _partMaxBt = null;
        /// <summary>
        /// The _part min bt
        /// </summary>
        private Button _partMinBt = null;
        /// <summary>
        /// The _part restore bt
        /// </summary>
        private Button _partRestoreBt = null;
        /// <summary>
        /// The _part win active control
        /// </summary>
        private Border _partWinActiveCtl = null;
        /// <summary>
        /// The _part win bar control
        /// </summary>
        private UIElement _partWinBarCtl = null;
        /// <summary>
        /// The corner radius property
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty;
        /// <summary>
        /// The win image property
        /// </summary>
        public static readonly DependencyProperty WinImageProperty;
        /// <summary>
        /// The win title thickness property
        /// </summary>
        public static readonly DependencyProperty WinTitleThicknessProperty;
        /// <summary>
        /// The win bar back property
        /// </summary>
        public static readonly DependencyProperty WinBarBackProperty;
        /// <summary>
        /// The is full screen property
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty;

        /// <summary>
        /// The WPF window style property
        /// </summary>
        public static readonly DependencyProperty WPFWindowStyleProperty;

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        /// <value>The corner radius.</value>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// Gets or sets the win image.
        /// </summary>
        /// <value>The win image.</value>
        public ImageSource WinImage
        {
            get { return (ImageSource)GetValue(WinImageProperty); }
            set { SetValue(WinImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the win title thickness.
        /// </summary>
        /// <value>The win title thickness.</value>
        public Thickness WinTitleThickness
        {
            get { return (Thickness)GetValue(WinTitleThicknessProperty); }
            set { SetValue(WinTitleThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the win bar back.
        /// </summary>
        /// <value>The win bar back.</value>
        public Brush WinBarBack
        {
            get { return (Brush)GetValue(WinBarBackProperty); }
            set { SetValue(WinBarBackProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is full screen.
        /// </summary>
        /// <value><c>true</c> if this instance is full screen; otherwise, <c>false</c>.</value>
        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }
        /// <summary>
        /// Is the full screen changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void IsFullScreenChanged(DependencyObject d,
                                                DependencyPropertyChangedEventArgs e)
        {
            var obj = d as WPFWindow;
            if (obj != null)
                obj.OnIsFullScreenChanged();
        }

        /// <summary>
        /// Called when [is full screen changed().
        /// </summary>
        private void OnIsFullScreenChanged()
        {
            if (!IsFullScreen)
            {

                MaxHeight = SystemParameters.WorkArea.Height;
                Height = SystemParameters.WorkArea.Height;
                if (IsVisible)
                {
                    Hide();
                    Show();
                }
            }
            else
            {
                MaxHeight = double.PositiveInfinity;
                Height = SystemParameters.PrimaryScreenHeight;
                if (IsVisible)
                {
                    Hide();
                    Show();
                }
            }
        }

        /// <summary>
        /// Gets or sets the WPF window style.
        /// </summary>
        /// <value>The WPF window style.</value>
        public WindowStyle WPFWindowStyle
        {
            get { return (WindowStyle)GetValue(WPFWindowStyleProperty); }
            set { SetValue(WPFWindowStyleProperty, value); }
        }

        /// <summary>
        /// Initializes static members of the <see cref="WPFWindow" /> class.
        /// </summary>
        static WPFWindow()
        {
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(WPFWindow));
            WinImageProperty = DependencyProperty.Register("WinImage", typeof(ImageSource), typeof(WPFWindow));
            WinTitleThicknessProperty = DependencyProperty.Register("WinTitleThickness", typeof(Thickness), typeof(WPFWindow), new PropertyMetadata(new Thickness(0)));
            WinBarBackProperty = DependencyProperty.Register("WinBarBack", typeof(Brush), typeof(WPFWindow), new UIPropertyMetadata(Brushes.DodgerBlue));
            IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(WPFWindow), new UIPropertyMetadata(true, IsFullScreenChanged));
            WPFWindowStyleProperty = DependencyProperty.Register("WPFWindowStyle", typeof(WindowStyle), typeof(WPFWindow), new UIPropertyMetadata(WindowStyle.SingleBorderWindow));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(WPFWindow), new FrameworkPropertyMetadata(typeof(WPFWindow)));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WPFWindow"/> class.
        /// </summary>
        public WPFWindow()
        {
            Loaded += WindowLoaded;
            if (double.IsNaN(MinHeight) || Math.Abs(MinHeight - 0) < double.Epsilon)
                MinHeight = 25;
            if (double.IsNaN(MinWidth) || Math.Abs(MinWidth - 0) < double.Epsilon)
                MinWidth = 150;
            var style = Application.Current.TryFindResource("WindowStyle") as Style;
            if (style != null && style.TargetType == typeof(WPFWindow))
                Style = style;
           
        }
        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            WindowUpdated();

            base.OnApplyTemplate();
        }
        /// <summary>
        /// Windows the updated.
        /// </summary>
        private void WindowUpdated()
        {
            var template = Template;

            _partMinBt = template.FindName("PART_MinBT", this) as Button;
            if (_partMinBt != null)
            {
                _partMinBt.Click += MinbuttonClick;
            }
            _partMaxBt = template.FindName("PART_MaxBT", this) as Button;
            if (_partMaxBt != null)
            {
                _partMaxBt.Click += MaxbuttonClick;
            }
            _partRestoreBt = template.FindName("PART_RestoreBT", this) as Button;
            if (_partRestoreBt != null)
            {
                _partRestoreBt.Click += RestorebuttonClick;
            }
            _partExitBt = template.FindName("PART_ExitBT", this) as Button;
            if (_partExitBt != null)
                _partExitBt.Click += ExitbuttonClick;

            _partWinBarCtl = template.FindName("PART_WinBarCtl", this) as UIElement;
            if (_partWinBarCtl != null)
            {
                _partWinBarCtl.MouseLeftButtonDown += WinbarMouseLeftButtonDown;
            }

            _partWinActiveCtl = template.FindName("PART_WinActiveCtl", this) as Border;

           
            if (_partMaxBt != null
                && _partRestoreBt != null)
            {
                if (WPFWindowStyle == WindowStyle.SingleBorderWindow
                    || WPFWindowStyle == WindowStyle.ThreeDBorderWindow)
                {
                    if (this.WindowState == WindowState.Maximized)
                    {
                        _partRestoreBt.Visibility = Visibility.Visible;
                        _partMaxBt.Visibility = Visibility.Collapsed;
                    }
                    else if (this.WindowState == WindowState.Normal)
                    {
                        _partRestoreBt.Visibility = Visibility.Collapsed;
                        _partMaxBt.Visibility = Visibility.Visible;
                    }
                }
            }


        }
        /// <summary>
        /// Windows the loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.Deactivated += WindowDeactivated;
            this.Activated += WindowActivated;

        }
        /// <summary>
        /// Windows the activated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WindowActivated(object sender, EventArgs e)
        {
            if (_partWinActiveCtl != null)
                _partWinActiveCtl.Opacity = 1;
        }
        /// <summary>
        /// Windows the deactivated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WindowDeactivated(object sender, EventArgs e)
        {
            if (_partWinActiveCtl != null)
                _partWinActiveCtl.Opacity = 0.8;
        }


        /// <summary>
        /// Winbars the mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void WinbarMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
                DragMove();
            else if (e.ClickCount == 2)
            {
                if (WPFWindowStyle == WindowStyle.ToolWindow)
                    return;
                MaxButtonStateChanged();
            }
        }
        /// <summary>
        /// Exitbuttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ExitbuttonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Maxbuttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MaxbuttonClick(object sender, RoutedEventArgs e)
        {
            MaxButtonStateChanged();
        }
        /// <summary>
        /// Restorebuttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void RestorebuttonClick(object sender, RoutedEventArgs e)
        {
            MaxButtonStateChanged();
        }
        /// <summary>
        /// Minbuttons the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MinbuttonClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            
        }
        /// <summary>
        /// Maxes the state of the button state changed.
        /// </summary>
        private void MaxButtonStateChanged()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                if (_partRestoreBt != null) _partRestoreBt.Visibility = Visibility.Collapsed;
                if (_partMaxBt != null) _partMaxBt.Visibility = Visibility.Visible;
            }
            else if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
                if (_partRestoreBt != null) _partRestoreBt.Visibility = Visibility.Visible;
                if (_partMaxBt != null) _partMaxBt.Visibility = Visibility.Collapsed;
            }
        }
    }
}
