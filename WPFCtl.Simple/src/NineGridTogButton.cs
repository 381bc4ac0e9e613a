/*
 * Shows one quarter of a horizontal image strip as the face of a toggle button. Whenever
 * NormalImage or ButtonSizeToContent changes, InitImage sizes the button from the strip, cuts the
 * strip into four equal pixel slices held in SourceArray, and publishes slice 0 through the
 * read-only Source property. Setting StepCount afterwards swaps Source to the slice with that
 * index. StepCount therefore depends on an image having been cut first: before that every slot is
 * null, and selecting one makes Source null.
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
    /// <summary>
    /// 图片均匀分为4张，分别为normal,mouseover,(pressed),disable。以pressed态为最终按钮状态
    /// </summary>
    [TemplatePart(Name = "PART_NormalImage", Type = typeof (NineGridImage))]
    public class NineGridTogButton : ToggleButton
    {
        /// <summary>
        /// Four slots, one per quarter of the strip, indexed 0 to 3; filled by InitImage and read
        /// by the StepCount callback.
        /// </summary>
        private readonly ImageSource[] SourceArray = new ImageSource[4];

        static NineGridTogButton()
        {
            // Makes the control look up a default style keyed by its own type instead of using the
            // ToggleButton style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (NineGridTogButton),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof (NineGridTogButton)));
        }

        #region 依赖属性

        /// <summary>
        /// 图片（图片均匀分为4张，分别为
        /// normal,mouseover,(pressed),disable。
        /// 以pressed态为最终按钮状态）
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof (ImageSource), typeof (NineGridTogButton),
                                        new PropertyMetadata(NormalImagePropertyChanged));

        /// <summary>
        /// 图片（图片均匀分为4张，分别为
        /// normal,mouseover,pressed,disable。
        /// 以pressed态为最终按钮状态）
        /// </summary>
        public ImageSource NormalImage
        {
            get { return (ImageSource) GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        private static void NormalImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridTogButton;
            if (null != button)
            {
                button.InitImage();
            }
        }

        /// <summary>
        /// Stored with no change callback, so changing it neither resizes the button nor recuts the
        /// slices.
        /// </summary>
        public static readonly DependencyProperty NineGridProperty =
            DependencyProperty.Register("NineGrid", typeof (Thickness), typeof (NineGridTogButton),
                                        new PropertyMetadata(new Thickness(0), null));

        [Category("Common Properties")]
        public Thickness NineGrid
        {
            get { return (Thickness) GetValue(NineGridProperty); }
            set { SetValue(NineGridProperty, value); }
        }

        /// <summary>
        /// Defaults to WidthAndHeight, so a newly set NormalImage fixes both dimensions unless this
        /// is changed.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeToContentProperty =
            DependencyProperty.Register("ButtonSizeToContent", typeof (ButtonSizeToContent), typeof (NineGridTogButton),
                                        new PropertyMetadata(ButtonSizeToContent.WidthAndHeight,
                                                             NineGridSizeStatePropertyChanged));

        public ButtonSizeToContent ButtonSizeToContent
        {
            get { return (ButtonSizeToContent) GetValue(ButtonSizeToContentProperty); }
            set { SetValue(ButtonSizeToContentProperty, value); }
        }

        private static void NineGridSizeStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridTogButton;
            if (null != button)
            {
                button.InitImage();
            }
        }

        /// <summary>
        /// Registered without metadata, so it starts null and holds whatever InitImage or the
        /// StepCount callback last assigned.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof (ImageSource), typeof (NineGridTogButton));

        public ImageSource Source
        {
            get { return (ImageSource) GetValue(SourceProperty); }
            private set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// The default value is 0, and WPF raises the callback only on a real change, so setting 0
        /// on a fresh button does not refresh Source.
        /// </summary>
        public static readonly DependencyProperty StepCountProperty =
            DependencyProperty.Register("StepCount", typeof (int), typeof (NineGridTogButton),
                                        new PropertyMetadata(SetCountPropertyChanged));

        public int StepCount
        {
            get { return (int) GetValue(StepCountProperty); }
            set { SetValue(StepCountProperty, value); }
        }


        private static void SetCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as NineGridTogButton;
            if (null != button)
            {
                // StepCount indexes the four-slot array directly, so only 0 to 3 are valid; any
                // other value throws IndexOutOfRangeException inside the callback.
                button.Source = button.SourceArray[button.StepCount];
            }
        }

        private void InitImage()
        {
            // With no image there is nothing to size or cut, and the earlier slices and Source are
            // left as they were.
            if (null == NormalImage)
            {
                return;
            }
            // Layout sizes use a quarter of the image's device-independent Width, which matches
            // one slice, and the full Height, because every slice spans the whole height.
            switch (ButtonSizeToContent)
            {
                // NaN returns Width and Height to automatic sizing, while the minimums stop the
                // button from shrinking below one slice.
                case ButtonSizeToContent.None:
                    Width = double.NaN;
                    Height = double.NaN;
                    MinWidth = NormalImage.Width/4;
                    MinHeight = NormalImage.Height;
                    break;
                case ButtonSizeToContent.Height:
                    Width = double.NaN;
                    Height = NormalImage.Height;
                    break;
                case ButtonSizeToContent.Width:
                    Width = NormalImage.Width/4;
                    Height = double.NaN;
                    break;
                case ButtonSizeToContent.WidthAndHeight:
                    Width = NormalImage.Width/4;
                    Height = NormalImage.Height;
                    break;
            }
            for (int i = 0; i < 4; i++)
            {
                // Each pass reloads the image from the URI given by its string form, so the image
                // has to come from a URI that BitmapFrame.Create can open.
                var frame = BitmapFrame.Create(new Uri(NormalImage.ToString(), UriKind.RelativeOrAbsolute));
                // Integer division sets the slice bounds: for a strip 402 pixels wide, each slice
                // is 100 wide, and slice i starts at 402*i/4, which gives offsets 0, 100, 201 and
                // 301.
                SourceArray[i] = new CroppedBitmap(frame,
                                                   new Int32Rect(frame.PixelWidth * i / 4, 0,
                                                                 frame.PixelWidth / 4, frame.PixelHeight));
            }
            // Each recut shows slice 0 again, whatever StepCount holds, until StepCount next
            // changes.
            Source = SourceArray[0];
        }



        #endregion
    }
}
