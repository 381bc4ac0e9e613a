/*
 * Shows a picture through a template whose image carries a Scale9Effect, and keeps the effect's
 * parameters in step with the NineGrid border widths and the current sizes of the control and its
 * image. Every trigger ends in Update: a Source or NineGrid change, a new template, or a resize of
 * the control or the template image. Update turns pixel sizes into the fractions, scales and
 * margins the effect reads. It does nothing until both template parts have been found.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFCtl.Simple
{
    /// <summary>
    /// The control template must name an Image and a Scale9Effect with these names, otherwise
    /// Update stays inactive.
    /// </summary>
    [TemplatePart(Name = "PART_Effect", Type = typeof(Scale9Effect))]
    [TemplatePart(Name = "PART_Image", Type = typeof(Image))]
    public class NineGridImage : Control
    {
        /// <summary>
        /// Set by OnApplyTemplate; both stay null until a template with matching parts is applied.
        /// </summary>
        private Scale9Effect _partEffect;
        private Image _partImage;

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(NineGridImage), new PropertyMetadata(SourceChanged));
        /// <summary>
        /// Border widths, in device-independent pixels, that keep their size; the default is 2 on
        /// every side.
        /// </summary>
        public static readonly DependencyProperty NineGridProperty =
            DependencyProperty.Register("NineGrid", typeof(Thickness), typeof(NineGridImage), new PropertyMetadata(new Thickness(2), NineGridChanged));

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Only reruns Update; this class does not pass the new source to the template image
        /// itself.
        /// </summary>
        public static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as NineGridImage;
            if (target != null)
            {
                target.Update();
            }
        }

        [Category("Common Properties")]
        public Thickness NineGrid
        {
            get
            {
                return (Thickness)GetValue(NineGridProperty);
            }
            set
            {
                SetValue(NineGridProperty, value);
            }
        }

        private static void NineGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as NineGridImage;
            if (target != null)
            {
                target.Update();
            }
        }

        /// <summary>
        /// Makes the control look up its default style, and with it the template, by its own type.
        /// </summary>
        static NineGridImage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NineGridImage), new FrameworkPropertyMetadata(typeof(NineGridImage)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _partImage = Template.FindName("PART_Image", this) as Image;
            if (_partImage != null)
            {
                _partImage.SizeChanged += PartImageSizeChanged;
            }

            // GetTemplateChild只能取得在template中直接引用的元素
            _partEffect = Template.FindName("PART_Effect", this) as Scale9Effect;

            // Catches up on Source, NineGrid and size values that were set before the parts
            // existed.
            Update();
        }

        private void PartImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Update();
        }
        
        /// <summary>
        /// A control resize changes the displayed size, so every fraction and scale must be
        /// recomputed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Update();
        }

        private void Update()
        {           
            if (_partEffect != null && _partImage != null)
            {
                Size imgSize = _partImage.RenderSize;
                Size actualSize = new Size(ActualWidth, ActualHeight);
                Size imgSize2 = actualSize;

                // Layout can report zero sizes before the first measure. Returning here keeps the
                // previous effect values and avoids dividing by zero below.
                if (imgSize.Width == 0 || imgSize.Height == 0 
                    || actualSize.Width == 0 || actualSize.Height == 0)
                {
                    return;
                }

                // imgSize2 takes the larger of the image and control size on each axis, so the
                // border fractions are measured against whichever is bigger.
                if (imgSize.Width > actualSize.Width)
                {
                    imgSize2.Width = imgSize.Width;
                }

                if (imgSize.Height > actualSize.Height)
                {
                    imgSize2.Height = imgSize.Height;
                }

                // For a 100 x 100 image in a 200 x 150 control with NineGrid 10 on every side,
                // Left = 10 / 200 = 0.05 and Top = 10 / 150 ≈ 0.067.
                _partEffect.Left = NineGrid.Left / imgSize2.Width; 
                _partEffect.Top = NineGrid.Top / imgSize2.Height;

                if (imgSize.Width > actualSize.Width)
                {
                    _partEffect.Right = (actualSize.Width - NineGrid.Right) / imgSize.Width;
                }
                else
                {
                    // In the example, Right = (200 - 10) / 200 = 0.95 and EdgeX is reset to 1.
                    // When the image is wider than the control, EdgeX keeps its previous value.
                    _partEffect.Right = (actualSize.Width - NineGrid.Right) / imgSize2.Width;
                    _partEffect.EdgeX = 1;
                }

                if (imgSize.Height > actualSize.Height)
                {
                    _partEffect.Bottom = (actualSize.Height - NineGrid.Bottom) / imgSize.Height;
                }
                else
                {
                    _partEffect.Bottom = (actualSize.Height - NineGrid.Bottom) / imgSize2.Height;
                    _partEffect.EdgeY = 1;
                }

                double horMarginValue = NineGrid.Left + NineGrid.Right;
                if (actualSize.Width - horMarginValue != 0)
                {
                    // Middle band of the image over middle band of the control: (100 - 20) / (200
                    // - 20) ≈ 0.444 in the example. A control middle band of zero width gives 0
                    // instead of a division by zero.
                    _partEffect.ScaleX = (imgSize.Width - horMarginValue) / (actualSize.Width - horMarginValue);
                }
                else
                {
                    _partEffect.ScaleX = 0;
                }

                double verMarginValue = NineGrid.Top + NineGrid.Bottom;
                if (actualSize.Height - verMarginValue != 0)
                {
                    _partEffect.ScaleY = (imgSize.Height - verMarginValue) / (actualSize.Height - verMarginValue);
                }
                else
                {
                    _partEffect.ScaleY = 0;
                }

                // The margins become the effect's padding. When the control is larger, the output
                // area grows by the difference, 100 to the right and 50 below in the example. When
                // the image is larger, the margin stays 0.
                if (imgSize.Width > actualSize.Width)
                {
                    _partEffect.MarginRight = 0;
                }
                else
                {
                    _partEffect.MarginRight = actualSize.Width - imgSize.Width;
                }

                if (imgSize.Height > actualSize.Height)
                {
                    _partEffect.MarginBottom = 0;
                }
                else
                {
                    _partEffect.MarginBottom = actualSize.Height - imgSize.Height;
                }
            }
        }
    }
}
