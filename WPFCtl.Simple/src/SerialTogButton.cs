/*
 * Shows one quarter of a four-frame image strip as a toggle button and sizes the button to fit
 * that frame. Frame width is computed from the measured template image and BorderWidth, then
 * written into Width, Height and Step. Step hands the template the frame width and border width.
 * SetSize runs when NormalImage or BorderWidth change and whenever the template image is resized.
 * Resizing the button re-clips the template container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
namespace WPFCtl.Simple
{
    [TemplatePart(Name = "PART_Container", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_NormalImage", Type = typeof(Image))]
    public class SerialTogButton : ToggleButton
    {
        #region Fields
        private Panel _partContainer;
        private Image _partNormalImage;
        /// <summary>
        /// Width of one frame. It is recomputed on every SetSize call and published through Step.
        /// </summary>
        private double _oneSize;
        public static DependencyProperty NormalImageProperty;
        public static DependencyProperty BorderWidthProperty;
        /// <summary>
        /// Set only by SetSize; the template reads it to position the strip, so callers do not
        /// normally set it.
        /// </summary>
        public static readonly DependencyProperty StepProperty;
        #endregion
        #region 依赖

        static SerialTogButton()
        {
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource),
                typeof(SerialTogButton), new PropertyMetadata(NormalImagePropertyChanged));

            BorderWidthProperty = DependencyProperty.Register("BorderWidth", typeof(double),
                typeof(SerialTogButton), new PropertyMetadata((double)0, BorderWidthPropertyChanged));

            StepProperty = DependencyProperty.Register("Step", typeof(StepChange),
                typeof(SerialTogButton), new UIPropertyMetadata());

            // Makes the control take its look from the style keyed by this type, which is where
            // the named template parts come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SerialTogButton),
                new FrameworkPropertyMetadata(typeof(SerialTogButton)));
        }
        public SerialTogButton()
        {
            // Re-clips the container each time the button itself is resized, including the resizes
            // that SetSize causes.
            SizeChanged += SerialButtonSizeChanged;
        }
        /// <summary>
        /// 获取或设置普通图片。
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        private static void NormalImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as SerialTogButton;
            if (ctl != null)
            {
                // At this point the image usually still holds its old measured size, so this
                // result can be stale. The image's own SizeChanged runs SetSize again once layout
                // has measured the new source.
                ctl.SetSize();
            }
        }
        /// <summary>
        /// 获取或设置图片的宽度。
        /// </summary>
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        private static void BorderWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as SerialTogButton;
            if (ctl != null)
            {
                ctl.SetSize();
            }
        }
        /// <summary>
        /// 获取或设置panel的起点偏移。
        /// </summary>
        public StepChange Step
        {
            get { return (StepChange)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
        #endregion

        #region other event


        /// <summary>
        /// When override in a derived class, is invoked whenever application code or
        /// internal processes (such as a rebuilding layout pass) call ApplyTemplate.
        /// 创建并初始化template parts. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            //PART_Container
            _partContainer = Template.FindName("PART_Container", this) as Panel;
            //PART_NormalImage
            _partNormalImage = Template.FindName("PART_NormalImage", this) as Image;
            // Both parts are optional: a template without them leaves the fields null, and SetSize
            // and the clip then do nothing.
            if (_partNormalImage != null)
            {
                // Image ActualWidth is zero until layout runs, so sizing has to follow the image's
                // real size changes and not only property changes.
                _partNormalImage.SizeChanged += PartImageSizeChanged;
            }
            base.OnApplyTemplate();
        }

        private void PartImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetSize();
        }

        /// <summary>
        /// button的大小改变事件
        /// </summary>
        private void SerialButtonSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_partContainer != null)
            {
                // Clipping to the container's own bounds stops the full-width strip from drawing
                // outside the button, so only the current frame is seen.
                _partContainer.Clip = new RectangleGeometry(new Rect(0, 0,
                    _partContainer.ActualWidth, _partContainer.ActualHeight));
            }
        }
        /// <summary>
        /// 设置按钮的大小
        /// </summary>
        private void SetSize()
        {
            var sender = _partNormalImage;
            // Before OnApplyTemplate there is no image to measure, so property changes made in
            // markup are deferred to the image's first SizeChanged.
            if (sender == null)
                return;
            // With a 200-wide strip and BorderWidth 4 this gives (200 + 4*3) / 4 = 53 per frame.
            _oneSize = (sender.ActualWidth + BorderWidth * 3) / 4.0;
            // Padding and border thickness are added on top of the frame, so the frame keeps its
            // full width inside the chrome.
            Width = _oneSize + Padding.Left + Padding.Right + BorderThickness.Left + BorderThickness.Right;
            // Height is the whole image height, because the frames sit side by side.
            Height = sender.ActualHeight + Padding.Bottom + Padding.Top + BorderThickness.Bottom + BorderThickness.Top;
            // Replaced as a whole on each call, carrying the same two numbers used above.
            Step = new StepChange
                       {
                           StepSize = _oneSize,
                           BorderWidth = BorderWidth
                       };
        }

        #endregion
    }
}
