/*
 * Scales an input brush through a pixel shader so that the border bands keep their size while the
 * middle band stretches or shrinks, and supplies a matching coordinate mapping. The Top, Bottom,
 * Left, Right, ScaleX, ScaleY, EdgeX and EdgeY dependency properties are copied into shader
 * constant registers 0 to 7. MarginRight and MarginBottom are not sent to the shader; they enlarge
 * the effect's output through its padding instead. Scale9EffectMapping and its paired inverse read
 * those same properties from the owning effect on every call, so they never need rebuilding when a
 * property changes. The compiled shader is loaded once per process from a pack URI built by
 * Global.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WPFCtl.Simple
{    
    public class Scale9Effect : ShaderEffect
    {
        /// <summary>
        /// Sampler register 0. When Input is not assigned, WPF supplies the rendered image of the
        /// element the effect is applied to.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(Scale9Effect), 0);
        /// <summary>
        /// Top and Bottom are fractions of the height, and Left and Right are fractions of the
        /// width; the defaults are 0.25 and 0.75. The number passed to PixelShaderConstantCallback
        /// is the shader register the value is copied into whenever it changes.
        /// </summary>
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.Register("Top", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.25, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty BottomProperty =
            DependencyProperty.Register("Bottom", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.75, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.Register("Left", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.25, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty RightProperty =
            DependencyProperty.Register("Right", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.75, PixelShaderConstantCallback(3)));
        /// <summary>
        /// A ratio of the source middle band to the displayed middle band; 1 leaves the middle
        /// unscaled. NineGridImage sets it to 0 when the displayed middle band has no size.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register("ScaleX", typeof(double), typeof(Scale9Effect), new PropertyMetadata(1.0, PixelShaderConstantCallback(4)));
        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register("ScaleY", typeof(double), typeof(Scale9Effect), new PropertyMetadata(1.0, PixelShaderConstantCallback(5)));
        /// <summary>
        /// EdgeX and EdgeY limit the coordinates the mappings accept; a point past them makes
        /// TryTransform return false.
        /// </summary>
        public static readonly DependencyProperty EdgeXProperty =
            DependencyProperty.Register("EdgeX", typeof(double), typeof(Scale9Effect), new PropertyMetadata(1.0, PixelShaderConstantCallback(6)));
        public static readonly DependencyProperty EdgeYProperty =
            DependencyProperty.Register("EdgeY", typeof(double), typeof(Scale9Effect), new PropertyMetadata(1.0, PixelShaderConstantCallback(7)));
        /// <summary>
        /// Their change handlers copy the margins into PaddingRight and PaddingBottom, which let
        /// the effect draw beyond the element's own right and bottom edges.
        /// </summary>
        public static readonly DependencyProperty MarginRightProperty =
            DependencyProperty.Register("MarginRight", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.0, HandleMarginRightChanged));
        public static readonly DependencyProperty MarginBottomProperty =
            DependencyProperty.Register("MarginBottom", typeof(double), typeof(Scale9Effect), new PropertyMetadata(0.0, HandleMarginBottomChanged));

        /// <summary>
        /// One shader object shared by every instance, created in the static constructor.
        /// </summary>
        private static readonly PixelShader pixelShader;


        /// <summary>
        /// Chosen once in the constructor, so the design-mode decision lasts for the instance's
        /// lifetime.
        /// </summary>
        private readonly GeneralTransform _mapping;

        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }
        public double Top
        {
            get
            {
                return (double)GetValue(TopProperty);
            }
            set
            {
                SetValue(TopProperty, value);
            }
        }
        public double Bottom
        {
            get
            {
                return (double)GetValue(BottomProperty);
            }
            set
            {
                SetValue(BottomProperty, value);
            }
        }
        public double Left
        {
            get
            {
                return (double)GetValue(LeftProperty);
            }
            set
            {
                SetValue(LeftProperty, value);
            }
        }
        public double Right
        {
            get
            {
                return (double)GetValue(RightProperty);
            }
            set
            {
                SetValue(RightProperty, value);
            }
        }
        public double ScaleX
        {
            get
            {
                return (double)GetValue(ScaleXProperty);
            }
            set
            {
                SetValue(ScaleXProperty, value);
            }
        }
        public double ScaleY
        {
            get
            {
                return (double)GetValue(ScaleYProperty);
            }
            set
            {
                SetValue(ScaleYProperty, value);
            }
        }
        public double EdgeX
        {
            get
            {
                return (double)GetValue(EdgeXProperty);
            }
            set
            {
                SetValue(EdgeXProperty, value);
            }
        }
        public double EdgeY
        {
            get
            {
                return (double)GetValue(EdgeYProperty);
            }
            set
            {
                SetValue(EdgeYProperty, value);
            }
        }
        public double MarginRight
        {
            get
            {
                return (double)GetValue(MarginRightProperty);
            }
            set
            {
                SetValue(MarginRightProperty, value);
            }
        }

        private static void HandleMarginRightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((Scale9Effect)sender).OnMarginRightChanged(e);
        }

        /// <summary>
        /// The base version only mirrors the new margin into PaddingRight; an override that skips
        /// the base call leaves the padding unchanged.
        /// </summary>
        protected virtual void OnMarginRightChanged(DependencyPropertyChangedEventArgs e)
        {
            this.PaddingRight = MarginRight;
        }

        public double MarginBottom
        {
            get
            {
                return (double)GetValue(MarginBottomProperty);
            }
            set
            {
                SetValue(MarginBottomProperty, value);
            }
        }

        private static void HandleMarginBottomChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((Scale9Effect)sender).OnMarginBottomChanged(e);
        }

        /// <summary>
        /// Same pattern as the right margin: the bottom margin becomes PaddingBottom.
        /// </summary>
        protected virtual void OnMarginBottomChanged(DependencyPropertyChangedEventArgs e)
        {
            this.PaddingBottom = MarginBottom;
        }

        /// <summary>
        /// Runs before any instance exists, so every constructor can assign the same PixelShader.
        /// </summary>
        static Scale9Effect()
        {
            pixelShader = new PixelShader { UriSource = Global.MakePackUri("Scale9.ps") };
        }

        public Scale9Effect()
        {
            PixelShader = pixelShader;

            // Designer hosts get an identity MatrixTransform instead of the live mapping.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _mapping = new Scale9EffectMapping(this);
            }
            else
            {                
                _mapping = new MatrixTransform();
            }

            // Property-changed callbacks fire only on changes, so the default values, including
            // the implicit input in register 0, must be pushed to the shader here. Without these
            // calls the shader would not receive the defaults until each property was set.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(TopProperty);
            UpdateShaderValue(BottomProperty);
            UpdateShaderValue(LeftProperty);
            UpdateShaderValue(RightProperty);
            UpdateShaderValue(ScaleXProperty);
            UpdateShaderValue(ScaleYProperty);
            UpdateShaderValue(EdgeXProperty);
            UpdateShaderValue(EdgeYProperty);
        }

        /// <summary>
        /// WPF uses this transform and its Inverse to convert points and bounds between the element
        /// and the effect's output, for example during hit testing.
        /// </summary>
        protected override GeneralTransform EffectMapping
        {
            get
            {
                return _mapping;
            }
        }

        internal static class Global
        {
            /// <summary>
            /// Builds an application pack URI into the component resources of the assembly that
            /// holds this code, under the NineGridImage/Effect folder.
            /// </summary>
            public static Uri MakePackUri(string relativeFile)
            {
                string uriString = "pack://application:,,,/" + AssemblyShortName + ";component/NineGridImage/Effect/" + relativeFile;
                return new Uri(uriString);
            }

            static string _assemblyShortName;
            /// <summary>
            /// Computed on first use and then cached. Assembly.ToString returns the full display
            /// name, whose first comma-separated field is the simple name; the Version, Culture and
            /// PublicKeyToken parts are dropped.
            /// </summary>
            static string AssemblyShortName
            {
                get
                {
                    if (_assemblyShortName == null)
                    {
                        Assembly a = typeof(Global).Assembly;

                        // Pull out the short name.
                        _assemblyShortName = a.ToString().Split(',')[0];
                    }

                    return _assemblyShortName;
                }
            }

        }

#region Scale9EffectMapping Class

        /// <summary>
        /// The forward mapping returned as EffectMapping. It reads the effect's current values on
        /// every call. It owns one inverse instance that points back to it, so Inverse.Inverse
        /// returns this same object.
        /// </summary>
        private class Scale9EffectMapping : GeneralTransform
        {
            private readonly Scale9Effect _effect;
            private readonly Scale9EffectMappingInverse _inverse;            

            public Scale9EffectMapping(Scale9Effect effect)
            {
                _effect = effect;
                _inverse = new Scale9EffectMappingInverse(this);
            }

            /// <summary>
            /// Freezable cloning needs a fresh instance. The clone shares the same effect, so it
            /// reports the same live values.
            /// </summary>
            protected override Freezable CreateInstanceCore()
            {
                return new Scale9EffectMapping(_effect);
            }

            public override GeneralTransform Inverse
            {
                get
                {
                    return _inverse;
                }
            }

            public override Rect TransformBounds(Rect rect)
            {
                Point p;
                Point uv = new Point(rect.Left, rect.Top);
                TryTransform(uv, out p);
                Point uv2 = new Point(rect.Right, rect.Bottom);
                Point uv3;
                TryTransform(uv2, out uv3);
                return new Rect(p, uv3);
            }

            /// <summary>
            /// Maps each axis on its own through three bands. Up to Left or Top the point is
            /// unchanged. In the middle band the offset is divided by the scale. Past that band the
            /// point keeps its distance beyond Right or Bottom. Points are compared directly with
            /// the fractional Left, Right, Top and Bottom values.
            /// </summary>
            public override bool TryTransform(Point uv, out Point p)
            {
                p = new Point();
                if (uv.X <= Left)
                {
                    p.X = uv.X;
                }
                else if (uv.X > Left && uv.X < Right)
                {
                    // With Left 0.25, Right 0.75 and ScaleX 0.5, the band ends at Right = 0.75,
                    // and uv.X 0.5 maps to (0.25 / 0.5) + 0.25 = 0.75.
                    p.X = ((uv.X - Left) / ScaleX) + Left;
                }
                else if (uv.X <= EdgeX)
                {
                    // The end of the scaled middle band is (Right - Left) / ScaleX + Left, and the
                    // overshoot past Right is added to it. With the values above, uv.X 0.9 gives
                    // 1.0 + 0.25 + 0.15 = 1.4.
                    p.X = ((Right - Left) / ScaleX) + Left + (uv.X - Right);
                }
                else
                {
                    // X is checked first, so a failing X returns before p.Y is set.
                    return false;
                }
                if (uv.Y <= Top)
                {
                    p.Y = uv.Y;
                }
                else if (uv.Y < Bottom)
                {
                    // The vertical middle band ends at Bottom itself. With Top 0.25 and ScaleY
                    // 0.5, uv.Y 0.5 gives (0.25 / 0.5) + 0.25 = 0.75.
                    p.Y = ((uv.Y - Top) / ScaleY) + Top;
                }
                else if (uv.Y <= EdgeY)
                {
                    p.Y = ((Bottom - Top) / ScaleY) + Top + (uv.Y - Bottom);
                }
                else
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Lets the inverse reach the same effect through its mapping.
            /// </summary>
            public Scale9Effect Effect
            {
                get
                {
                    return _effect;
                }
            }

            /// <summary>
            /// These forwarders re-read the effect each time, so the mapping never holds stale
            /// values.
            /// </summary>
            private double Left
            {
                get
                {
                    return this.Effect.Left;
                }
            }

            private double Right
            {
                get
                {
                    return this.Effect.Right;
                }
            }

            private double Top
            {
                get
                {
                    return this.Effect.Top;
                }
            }

            private double Bottom
            {
                get
                {
                    return this.Effect.Bottom;
                }
            }

            private double ScaleX
            {
                get
                {
                    return this.Effect.ScaleX;
                }
            }

            private double ScaleY
            {
                get
                {
                    return this.Effect.ScaleY;
                }
            }

            private double EdgeX
            {
                get
                {
                    return this.Effect.EdgeX;
                }
            }

            private double EdgeY
            {
                get
                {
                    return this.Effect.EdgeY;
                }
            }
        }

#endregion

#region Scale9EffectMappingInverse Class

        /// <summary>
        /// Undoes the forward mapping by multiplying by the scale where that mapping divides. It
        /// holds only the forward mapping and reaches the effect through it. Its own Inverse
        /// returns that mapping.
        /// </summary>
        private class Scale9EffectMappingInverse : GeneralTransform
        {
            private readonly Scale9EffectMapping mapping;

            public Scale9EffectMappingInverse(Scale9EffectMapping mapping)
            {
                this.mapping = mapping;
            }

            protected override Freezable CreateInstanceCore()
            {
                // The clone shares the same forward mapping and therefore the same effect.
                return new Scale9EffectMappingInverse(mapping);
            }

            public override GeneralTransform Inverse
            {
                get
                {
                    return mapping;
                }
            }

            public override Rect TransformBounds(Rect rect)
            {
                Point p;
                Point uv = new Point(rect.Left, rect.Top);
                TryTransform(uv, out p);
                Point uv2 = new Point(rect.Right, rect.Bottom);
                Point uv3;
                TryTransform(uv2, out uv3);
                return new Rect(p, uv3);
            }

            private double Left
            {
                get
                {
                    return this.mapping.Effect.Left;
                }
            }

            private double Right
            {
                get
                {
                    return this.mapping.Effect.Right;
                }
            }

            private double Top
            {
                get
                {
                    return this.mapping.Effect.Top;
                }
            }

            private double Bottom
            {
                get
                {
                    return this.mapping.Effect.Bottom;
                }
            }

            private double ScaleX
            {
                get
                {
                    return this.mapping.Effect.ScaleX;
                }
            }

            private double ScaleY
            {
                get
                {
                    return this.mapping.Effect.ScaleY;
                }
            }

            private double EdgeX
            {
                get
                {
                    return this.mapping.Effect.EdgeX;
                }
            }

            private double EdgeY
            {
                get
                {
                    return this.mapping.Effect.EdgeY;
                }
            }

            /// <summary>
            /// Uses the same three bands on each axis, but the middle band ends at Right or Bottom
            /// and its offsets are multiplied by ScaleX or ScaleY. A coordinate past EdgeX or EdgeY
            /// returns false.
            /// </summary>
            public override bool TryTransform(Point uv, out Point p)
            {
                p = new Point();
                if (uv.X <= Left)
                {
                    p.X = uv.X;
                }
                else if (uv.X > Left && uv.X < Right)
                {
                    // With Left 0.25, Right 0.75 and ScaleX 2, uv.X 0.5 maps to 0.25 * 2 + 0.25 =
                    // 0.75.
                    p.X = ((uv.X - Left) * ScaleX) + Left;
                }
                else if (uv.X <= EdgeX)
                {
                    // The whole middle band is scaled and the overshoot past Right is added
                    // unscaled. With the same values, uv.X 0.8 gives 0.5 * 2 + 0.25 + 0.05 = 1.3.
                    p.X = (Right - Left) * ScaleX + Left + (uv.X - Right);
                }
                else
                {
                    return false;
                }
                if (uv.Y <= Top)
                {
                    p.Y = uv.Y;
                }
                else if (uv.Y < Bottom)
                {
                    // The offset below Top is multiplied, so ScaleY 0 folds the whole middle band
                    // onto Top.
                    p.Y = ((uv.Y - Top) * ScaleY) + Top;
                }
                else if (uv.Y <= EdgeY)
                {
                    p.Y = (Bottom - Top) * ScaleY + Top + (uv.Y - Bottom);
                }
                else
                {
                    return false;
                }
                return true;
            }
        }

#endregion
    }
}
