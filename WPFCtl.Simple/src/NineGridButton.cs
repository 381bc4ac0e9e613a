/*
 * A button that shows one of four equal slices cut from a horizontal image strip, with StepCount
 * choosing the slice. Setting NormalImage or ButtonSizeToContent runs InitImage. InitImage sizes
 * the control from the strip, reloads the strip into four cropped slices kept in SourceArray, and
 * shows the first slice through Source. Changing StepCount later only swaps Source to another
 * slot, so it relies on InitImage having filled the slots first; before that every slot is null.
 * NineGrid is stored without a change callback, so changing it rebuilds nothing here.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WPFCtl.Simple
{
    /// <summary>
    /// Declares that the control template is expected to hold an element with this name and type.
    /// </summary>
    [TemplatePart(Name = "PART_NormalImage", Type = typeof(NineGridImage))]
    public class NineGridButton : Button
    {
        /// <summary>
        /// Any change to the strip, whether set directly, by binding or by style, rebuilds the
        /// slices through InitImage.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(NineGridButton), new PropertyMetadata(new PropertyChangedCallback(NormalImagePropertyChanged)));

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        private static void NormalImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var nineGridButton = d as NineGridButton;
            if (nineGridButton != null)
            {
                nineGridButton.InitImage();
            }
        }

        public static readonly DependencyProperty NineGridProperty =
          DependencyProperty.Register("NineGrid", typeof(Thickness), typeof(NineGridButton), new PropertyMetadata(new Thickness(0), null));

        [System.ComponentModel.Category("Common Properties")]
        public Thickness NineGrid
        {
            get { return (Thickness)GetValue(NineGridProperty); }
            set { SetValue(NineGridProperty, value); }
        }

        /// <summary>
        /// Defaults to WidthAndHeight, so a button with only NormalImage set is sized to exactly
        /// one slice.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeToContentProperty =
           DependencyProperty.Register("ButtonSizeToContent", typeof(ButtonSizeToContent), typeof(NineGridButton), new PropertyMetadata(ButtonSizeToContent.WidthAndHeight, new PropertyChangedCallback(NineGridSizeStatePropertyChanged)));

        public ButtonSizeToContent ButtonSizeToContent
        {
            get { return (ButtonSizeToContent)GetValue(ButtonSizeToContentProperty); }
            set { SetValue(ButtonSizeToContentProperty, value); }
        }

        private static void NineGridSizeStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var nineGridButton = d as NineGridButton;
            if (nineGridButton != null)
            {
                nineGridButton.InitImage();
            }
        }

        /// <summary>
        /// One slot per slice, numbered 0 to 3 from left to right; only InitImage fills them, and
        /// StepCount is used directly as the index, so its meaningful range is 0 to 3.
        /// </summary>
        private readonly ImageSource[] SourceArray = new ImageSource[4];
        /// <summary>
        /// Holds the slice currently displayed; the setter is private, so only InitImage and the
        /// StepCount callback change it.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =  DependencyProperty.Register("Source", typeof(ImageSource), typeof(NineGridButton), null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            private set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty StepCountProperty = DependencyProperty.Register("StepCount", typeof(Int32), typeof(NineGridButton), new PropertyMetadata(SetCountPropertyChanged));
         
        public int StepCount
        {
            get { return (Int32)GetValue(StepCountProperty); }
            set { SetValue(StepCountProperty, value); }
        }

        /// <summary>
        /// Fires only when StepCount actually changes, so the default value 0 never triggers it;
        /// InitImage shows slice 0 instead.
        /// </summary>
        private static void SetCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var nineGridButton = d as NineGridButton;
            if (nineGridButton != null)
            {
                nineGridButton.Source = nineGridButton.SourceArray[nineGridButton.StepCount];
            }
        }
         
        /// <summary>
        /// Makes the control look up a default style keyed by NineGridButton rather than the one
        /// for Button.
        /// </summary>
        static NineGridButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NineGridButton), new FrameworkPropertyMetadata(typeof(NineGridButton)));
        }

        private void InitImage()
        {
            // With no strip, nothing is resized or sliced, and SourceArray and Source keep
            // whatever they held.
            if (NormalImage == null)
            {
                return;
            }

            // NormalImage.Width and Height are device-independent sizes, so Width / 4 is one
            // slice's layout width; for example, a 400 by 50 strip gives a 100 by 50 button under
            // WidthAndHeight, and NaN leaves that dimension to layout.
            switch (ButtonSizeToContent)
            {
                // Frees both dimensions but keeps one slice as the minimum size.
                case ButtonSizeToContent.None:
                    Width = double.NaN;
                    Height = double.NaN;
                    MinWidth = NormalImage.Width / 4;
                    MinHeight = NormalImage.Height;
                    break;
                case ButtonSizeToContent.Height:
                    Width = double.NaN;
                    Height = NormalImage.Height;
                    break;
                case ButtonSizeToContent.Width:
                    Width = NormalImage.Width / 4;
                    Height = double.NaN;
                    break;
                case ButtonSizeToContent.WidthAndHeight:
                    Width = NormalImage.Width / 4;
                    Height = NormalImage.Height;
                    break;
                // Any other value leaves the size as it was.
                default:
                    break;
            }

            // Each pass reloads the strip from the text of NormalImage.ToString() treated as a
            // URI, so this only works when that text is a loadable location.
            for (var i = 0; i < 4; i++)
            {
                var frame = BitmapFrame.Create(new Uri(NormalImage.ToString(), UriKind.RelativeOrAbsolute));
                // Offsets use pixel sizes with integer division; for a PixelWidth of 402, slices
                // start at 0, 100, 201 and 301, each 100 pixels wide and full height.
                SourceArray[i] = new CroppedBitmap(frame, new Int32Rect(frame.PixelWidth * i / 4, 0, frame.PixelWidth / 4, frame.PixelHeight));
            }
            // Resets the display to slice 0 whatever StepCount currently holds.
            Source = SourceArray[0];
        }
         
    }
}
