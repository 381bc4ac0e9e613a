/*
 * Repeat button that sizes itself to one quarter-step of the image in its template and exposes
 * that step as Step. After OnApplyTemplate captures PART_Image and PART_Container, SetSize
 * recomputes the step, Width, Height and Step whenever NormalImage or BorderWidth changes or the
 * image part is resized. Each resize of the button clips the container to the container's own
 * bounds. Repeated Click while held comes from RepeatButton; this class adds only sizing and
 * clipping.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 继承自RepeatButton
    /// </summary>
    [TemplatePart(Name="PART_Image",Type=typeof(Image))]
    [TemplatePart(Name = "PART_Container", Type = typeof(Panel))]
    public class SerialRepeatButton : RepeatButton
    {

        #region Fields

        /// <summary>
        /// Most recent step width; replaced by each SetSize call that finds an image part.
        /// </summary>
        private double _oneSize;

        private Panel _partContainer;
        private Image _partImage;

        #endregion Fields

        #region Constructors

        static SerialRepeatButton()
        {
            // Makes the control look up a default style keyed by its own type instead of the
            // RepeatButton style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SerialRepeatButton),
                                                                      new FrameworkPropertyMetadata(typeof(SerialRepeatButton)));
        }

        public SerialRepeatButton()
        {
            // Registered once per instance; it does nothing until the template has supplied
            // PART_Container.
            SizeChanged += SerialButtonSizeChanged;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// DependencyProperty for NormalImage property.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register(
                "NormalImage",
                typeof(ImageSource),
                typeof(SerialRepeatButton),
                new PropertyMetadata(NormalImagePropertyChanged));

        /// <summary>
        /// Gets or sets the NormalImage property.
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// Handles changes to the NormalImage property.
        /// </summary>
        private static void NormalImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as SerialRepeatButton;
            if (null != button)
            {
                // Reads the image part's current ActualWidth; a later resize of that part runs
                // SetSize again through ImageSizeChanged.
                button.SetSize();
            }
        }

        /// <summary>
        /// DependencyProperty for BorderWidth property.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty =
            DependencyProperty.Register(
                "BorderWidth",
                typeof(double),
                typeof(SerialRepeatButton),
                new PropertyMetadata((double)0, BorderWidthPropertyChanged));

        /// <summary>
        /// Gets or sets the BorderWidth property.
        /// </summary>
        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        /// <summary>
        /// Handles changes to the BorderWidth property.
        /// </summary>
        private static void BorderWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as SerialRepeatButton;
            if (null != button)
            {
                button.SetSize();
            }
        }

        /// <summary>
        /// Starts null and is first set by a SetSize call that finds an image part.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(StepChange), typeof(SerialRepeatButton), new UIPropertyMetadata(null));

        public StepChange Step
        {
            get { return (StepChange)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        #endregion Public Properties

        #region Private Methods

        public override void OnApplyTemplate()
        {
            // The as casts yield null for a missing or wrongly typed part, and the methods that
            // use these fields then skip their work.
            _partContainer = Template.FindName("PART_Container", this) as Panel;
            _partImage = Template.FindName("PART_Image", this) as Image;
            if (null != _partImage)
            {
                // Subscribing here means the step is recomputed after layout, when the image's
                // rendered size is known.
                _partImage.SizeChanged += ImageSizeChanged;
            }

            base.OnApplyTemplate();
        }

        private void ImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetSize();
        }

        private void SerialButtonSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null != _partContainer)
            {
                // Clipping to the container's own actual rectangle keeps content wider than the
                // container, such as the remaining steps of the image, from being drawn outside
                // it.
                _partContainer.Clip = new RectangleGeometry(new Rect(0, 0, _partContainer.ActualWidth, _partContainer.ActualHeight));
            }
        }

        private void SetSize()
        {
            var partImage = _partImage;
            if (null == partImage)
            {
                // Property changes made before the template exists do nothing here and are applied
                // once the image part reports a size change.
                return;
            }

            // For an image 120 wide and BorderWidth 0 the step is 120 / 4 = 30; with BorderWidth 4
            // it is (120 + 12) / 4 = 33.
            _oneSize = (partImage.ActualWidth + BorderWidth * 3) / 4;

            // Width is one step plus left and right padding and border thickness, for example 30 +
            // 0 + 2 = 32 with no padding and a border of 1 on each side.
            Width = _oneSize + Padding.Left + Padding.Right + BorderThickness.Left + BorderThickness.Right;
            // Height is the full image height plus top and bottom padding and border thickness.
            Height = partImage.ActualHeight + Padding.Bottom + Padding.Top + BorderThickness.Bottom + BorderThickness.Top;
            // Replaced by a new StepChange on every call, carrying the step and the BorderWidth it
            // was computed with.
            Step = new StepChange { StepSize = _oneSize, BorderWidth = BorderWidth };
        }
        #endregion Private Methods

    }
}
