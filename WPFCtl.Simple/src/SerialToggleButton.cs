/*
 * Sizes a toggle button to one frame of a four-frame image strip, using either a normal strip or a
 * checked strip from the template. Each template image reports its own size changes, and SetSize
 * measures whichever image triggered it. The frame width derived from that measurement sets Width,
 * Height and Step. Because both images write the same properties, whichever image was sized last
 * sets the button's size. Resizing the button re-clips the template container so that only the
 * visible frame draws.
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
    [TemplatePart(Name = "PART_CheckedImage", Type = typeof(Image))]
    public class SerialToggleButton : ToggleButton
    {
        #region Fields
        private Panel _partContainer;
        private Image _partNormalImage;
        private Image _partCheckedImage;
        /// <summary>
        /// Width of one frame from the most recently measured image. It is shared by both images,
        /// so each call overwrites it.
        /// </summary>
        private double _oneSize;
        public static DependencyProperty NormalImageProperty;
        public static DependencyProperty CheckedImageProperty;
        public static DependencyProperty BorderWidthProperty;
        /// <summary>
        /// Written by SetSize for the template to offset its strip; the last image measured decides
        /// its value.
        /// </summary>
        public static readonly DependencyProperty StepProperty;
        #endregion
        #region  依赖

        static SerialToggleButton()
        {
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource),
                typeof(SerialToggleButton), new PropertyMetadata(NormalImagePropertyChanged));
            CheckedImageProperty = DependencyProperty.Register("CheckedImage", typeof(ImageSource),
                typeof(SerialToggleButton), new PropertyMetadata(CheckedImagePropertyChanged));
            BorderWidthProperty = DependencyProperty.Register("BorderWidth", typeof(double),
                typeof(SerialToggleButton), new PropertyMetadata((double)0, BorderWidthPropertyChanged));

            StepProperty = DependencyProperty.Register("Step", typeof(StepChange),
                typeof(SerialToggleButton), new UIPropertyMetadata());

            // Points the control at the style keyed by this type, which supplies the named parts
            // looked up in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SerialToggleButton),
                new FrameworkPropertyMetadata(typeof(SerialToggleButton)));
        }
        public SerialToggleButton()
        {
            // Re-clips the container after every button resize, including those caused by SetSize
            // setting Width and Height.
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
            var ctl = d as SerialToggleButton;
            if (ctl != null)
            {
                // The part field is null before the template is applied, and SetSize returns early
                // on null. The image's later SizeChanged supplies the real measurement.
                ctl.SetSize(ctl._partNormalImage);
            }
        }

        /// <summary>
        /// 获取或设置选中后显示的图片。
        /// </summary>
        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        private static void CheckedImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as SerialToggleButton;
            if (ctl != null)
            {
                // Measures the checked image, which still has its previous layout size here; its
                // own SizeChanged recomputes once layout catches up.
                ctl.SetSize(ctl._partCheckedImage);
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
            var ctl = d as SerialToggleButton;
            if (ctl != null)
            {
                // Each present image is measured in turn. With both present the checked image runs
                // second, so its size is the one the button keeps.
                if (ctl._partNormalImage != null)
                {
                    ctl.SetSize(ctl._partNormalImage);
                }
                if (ctl._partCheckedImage != null)
                {
                    ctl.SetSize(ctl._partCheckedImage);
                }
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

        #region 窗口事件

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
            // Both images share one handler; the sender tells SetSize which image to measure.
            if (_partNormalImage != null)
            {
                _partNormalImage.SizeChanged += PartImageSizeChanged;
            }
            //PART_CheckedImage
            _partCheckedImage = Template.FindName("PART_CheckedImage", this) as Image;
            // A template may omit the checked image. Only the normal image then drives sizing.
            if (_partCheckedImage != null)
            {
                _partCheckedImage.SizeChanged += PartImageSizeChanged;
            }
            base.OnApplyTemplate();
        }

        private void PartImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ActualWidth is zero until layout, so this handler is where a meaningful size first
            // arrives.
            SetSize(sender);
        }

        /// <summary>
        /// button的大小改变事件
        /// </summary>
        private void SerialButtonSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_partContainer != null)
            {
                // Clip matches the container's current bounds, hiding the parts of the wider strip
                // that lie outside the button.
                _partContainer.Clip = new RectangleGeometry(new Rect(0, 0,
                    _partContainer.ActualWidth, _partContainer.ActualHeight));
            }
        }

        /// <summary>
        /// 设置按钮的大小
        /// </summary>
        private void SetSize(object sender)
        {
            // Accepts the sender as object so that both event handlers and property callbacks can
            // pass a part through; anything that is not an Image is ignored.
            var img = sender as Image;
            if (img == null)
                return;
            // For example, a 400-wide strip with BorderWidth 0 gives 100 per frame. With
            // BorderWidth 2 it gives (400 + 6) / 4 = 101.5.
            _oneSize = (img.ActualWidth + BorderWidth * 3) / 4.0;
            // Adds padding and border on both sides, so the frame area stays exactly one frame
            // wide.
            Width = _oneSize + Padding.Left + Padding.Right + BorderThickness.Left + BorderThickness.Right;
            // Uses the full image height, since the four frames lie in a single row.
            Height = img.ActualHeight + Padding.Bottom + Padding.Top + BorderThickness.Bottom + BorderThickness.Top;
            Step = new StepChange
                       {
                           StepSize = _oneSize,
                           BorderWidth = BorderWidth
                       };
        }

        #endregion
    }
}
