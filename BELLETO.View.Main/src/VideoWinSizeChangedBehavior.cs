/*
 * Forwards the attached element's size changes to a resize command taken from its DataContext,
 * passing the element itself as the parameter. A RealTimeControl context supplies WinSizeChanged,
 * and a VideoWin context supplies WinSizeChangedCmd. The command runs once as soon as it is picked
 * up, then again on every SizeChanged.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class VideoWinSizeChangedBehavior : Behavior<DependencyObject>
    {
        /// <summary>
        /// Null until a matching DataContext arrives; it is kept when the context changes to a type
        /// that matches neither.
        /// </summary>
        ICommand SizeChangedCommand;
        protected override void OnAttached()
        {
            base.OnAttached();
            var ele = AssociatedObject as FrameworkElement;
            if (ele != null)
            {
                ele.DataContextChanged += ElementDataContextChanged;
                ele.SizeChanged += ElementSizeChanged;
            }
        }

        protected override void OnDetaching()
        {
            var ele = AssociatedObject as FrameworkElement;
            if (ele != null)
            {
                ele.DataContextChanged -= ElementDataContextChanged;
                ele.SizeChanged -= ElementSizeChanged;
            }
            base.OnDetaching();
        }

        private void ElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (SizeChangedCommand != null) SizeChangedCommand.Execute(sender);
        }

        private void ElementDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var c = sender as FrameworkElement;
            if (c != null)
            {
                var con = c.DataContext as RealTimeControl;
                if (con != null)
                {
                    SizeChangedCommand = con.WinSizeChanged;
                    // Running it right away reports the current size without waiting for the next
                    // resize.
                    SizeChangedCommand.Execute(sender);
                }
                else
                {
                    var vc = c.DataContext as VideoWin;
                    if (vc != null)
                    {
                        SizeChangedCommand = vc.WinSizeChangedCmd;
                        SizeChangedCommand.Execute(sender);
                    }
                }
            }
        }

    }
}
