/*
 * Shows one quarter of one image strip for the unchecked face and one quarter of a second strip
 * for the checked face of a toggle button. Changes to NormalImage, CheckedImage or
 * ButtonSizeToContent all run InitImage. InitImage passes the normal strip and then the checked
 * strip through the same helper. For each strip that is not null, the helper resizes the button,
 * cuts the strip into four pixel slices stored in that strip's own array, and publishes slice 0
 * through NormalSource or CheckedSource. StepCount then picks the same slice index from both
 * arrays at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFCtl.Simple
{
    [TemplatePart(Name = "PART_NormalImage", Type = typeof (NineGridImage))]
    [TemplatePart(Name = "PART_CheckedImage", Type = typeof (NineGridImage))]
    public class NineGridToggleButton : ToggleButton
    {
        /// <summary>
        /// Slices of NormalImage, indexed 0 to 3; all null until NormalImage has been cut.
        /// </summary>
        private readonly ImageSource[] NormalSourceArray = new ImageSource[4];
        /// <summary>
        /// Slices of CheckedImage, filled independently of the normal slices.
        /// </summary>
        private readonly ImageSource[] CheckedSourceArray = new ImageSource[4];
        static NineGridToggleButton()
        {
            // Makes the control look up a default style keyed by its own type instead of using the
            // ToggleButton style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NineGridToggleButton),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof(NineGridToggleButton)));
        }

        #region 依赖属性

        /// <summary>
        /// UnChecked图片
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(NineGridToggleButton),
                                        new PropertyMetadata(NormalImagePropertyChanged));

        /// <summary>
        /// UnChecked图片
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        private static void NormalImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridToggleButton;
            if (null != button)
            {
                button.InitImage();
            }
        }


        /// <summary>
        /// Checked图片
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(ImageSource), typeof(NineGridToggleButton),
                                        new PropertyMetadata(CheckedImagePropertyChanged));

        /// <summary>
        /// Checked图片
        /// </summary>
        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        private static void CheckedImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridToggleButton;
            if (null != button)
            {
                button.InitImage();
            }
        }

        /// <summary>
        /// Stored with no change callback, so changing it triggers no resizing or recutting.
        /// </summary>
        public static readonly DependencyProperty NineGridProperty =
            DependencyProperty.Register("NineGrid", typeof(Thickness), typeof(NineGridToggleButton),
                                        new PropertyMetadata(new Thickness(0), null));

        [Category("Common Properties")]
        public Thickness NineGrid
        {
            get { return (Thickness)GetValue(NineGridProperty); }
            set { SetValue(NineGridProperty, value); }
        }

        /// <summary>
        /// Defaults to WidthAndHeight; because both strips are sized in turn, this mode decides
        /// which dimensions the second strip overwrites.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeToContentProperty =
            DependencyProperty.Register("ButtonSizeToContent", typeof(ButtonSizeToContent), typeof(NineGridToggleButton),
                                        new PropertyMetadata(ButtonSizeToContent.WidthAndHeight,
                                                             NineGridSizeStatePropertyChanged));

        public ButtonSizeToContent ButtonSizeToContent
        {
            get { return (ButtonSizeToContent)GetValue(ButtonSizeToContentProperty); }
            set { SetValue(ButtonSizeToContentProperty, value); }
        }

        private static void NineGridSizeStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridToggleButton;
            if (null != button)
            {
                button.InitImage();
            }
        }

        /// <summary>
        /// Written by SetValue in the helper and by the StepCount callback; the private setter
        /// keeps outside code from assigning it.
        /// </summary>
        public static readonly DependencyProperty NormalSourceProperty =
            DependencyProperty.Register("NormalSource", typeof(ImageSource), typeof(NineGridToggleButton));

        public ImageSource NormalSource
        {
            get { return (ImageSource)GetValue(NormalSourceProperty); }
            private set { SetValue(NormalSourceProperty, value); }
        }



        /// <summary>
        /// Written in the same two places as NormalSource, from the checked slices.
        /// </summary>
        public static readonly DependencyProperty CheckedSourceProperty =
            DependencyProperty.Register("CheckedSource", typeof(ImageSource), typeof(NineGridToggleButton));

        public ImageSource CheckedSource
        {
            get { return (ImageSource)GetValue(CheckedSourceProperty); }
            private set { SetValue(CheckedSourceProperty, value); }
        }

        /// <summary>
        /// Shared by both arrays; the default is 0, and the callback runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty StepCountProperty =
            DependencyProperty.Register("StepCount", typeof(int), typeof(NineGridToggleButton),
                                        new PropertyMetadata(SetCountPropertyChanged));

        public int StepCount
        {
            get { return (int)GetValue(StepCountProperty); }
            set { SetValue(StepCountProperty, value); }
        }


        private static void SetCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridToggleButton;
            if (null != button)
            {
                // Both lookups index four-slot arrays, so values outside 0 to 3 throw; a strip
                // that was never set yields null for its source.
                button.NormalSource = button.NormalSourceArray[button.StepCount];
                button.CheckedSource = button.CheckedSourceArray[button.StepCount];
            }
        }

        private void InitImage()
        {
            // The checked strip is processed second, so when both images are set its sizes are the
            // ones left on Width and Height, and on the minimums in None mode.
            InitImage(NormalImage, NormalSourceArray, NormalSourceProperty);
            InitImage(CheckedImage, CheckedSourceArray, CheckedSourceProperty);
        }

        /// <summary>
        /// Takes the target array and the dependency property to publish to, so one body serves
        /// both strips; the caller's array is filled in place.
        /// </summary>
        private void InitImage(ImageSource sourceImage, ImageSource[] sourceSrray, DependencyProperty sourceProperty)
        {
            // A null strip leaves its array and its source untouched and does not resize the
            // button.
            if (null == sourceImage)
            {
                return;
            }
            // Sizes come from the strip's device-independent Width divided by four and its full
            // Height; a strip 200 wide and 40 high in WidthAndHeight mode makes the button 50 by
            // 40.
            switch (ButtonSizeToContent)
            {
                // NaN restores automatic sizing, while the minimums keep the button at least one
                // slice wide and one strip high.
                case ButtonSizeToContent.None:
                    Width = double.NaN;
                    Height = double.NaN;
                    MinWidth = sourceImage.Width / 4;
                    MinHeight = sourceImage.Height;
                    break;
                case ButtonSizeToContent.Height:
                    Width = double.NaN;
                    Height = sourceImage.Height;
                    break;
                case ButtonSizeToContent.Width:
                    Width = sourceImage.Width / 4;
                    Height = double.NaN;
                    break;
                case ButtonSizeToContent.WidthAndHeight:
                    Width = sourceImage.Width / 4;
                    Height = sourceImage.Height;
                    break;
            }
            for (int i = 0; i < 4; i++)
            {
                // Each pass reloads the image from the URI given by its string form, so the image
                // has to come from a URI that BitmapFrame.Create can open.
                BitmapFrame frame = BitmapFrame.Create(new Uri(sourceImage.ToString(), UriKind.RelativeOrAbsolute));
                // Integer slice bounds: with PixelWidth 160, each slice is 40 wide at offsets 0,
                // 40, 80 and 120; any remainder pixels at the right edge are not covered.
                sourceSrray[i] = new CroppedBitmap(frame,
                                                  new Int32Rect(frame.PixelWidth * i / 4, 0, frame.PixelWidth / 4, frame.PixelHeight));
            }
            // SetValue with the passed property writes NormalSource or CheckedSource directly, so
            // the private setters are not needed here; it resets to slice 0 whatever StepCount
            // holds.
            SetValue(sourceProperty, sourceSrray[0]);
        }

        #endregion
    }
}
