/*
 * An information window on a PlanarMap: shown while IsOpen. Mouse presses inside it don't pan the map.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public class PlanarInfoWin : ContentControl
    {
        /// <summary>
        /// Bindings on IsOpen are two-way unless they say otherwise, so a window closed in code
        /// writes false back to its source.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen",
            typeof(bool), typeof(PlanarInfoWin), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenChanged));

        static PlanarInfoWin()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlanarInfoWin), new FrameworkPropertyMetadata(typeof(PlanarInfoWin)));
            // Starts collapsed to match IsOpen's default of false, since the change callback
            // doesn't run for the default value.
            VisibilityProperty.OverrideMetadata(typeof(PlanarInfoWin), new FrameworkPropertyMetadata(Visibility.Collapsed));
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Sets Visibility as a local value, so whatever is written to Visibility last, directly or
        /// through IsOpen, wins.
        /// </summary>
        private static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlanarInfoWin)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
