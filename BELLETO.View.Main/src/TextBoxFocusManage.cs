/*
 * Gives keyboard focus to the first text input inside a control each time the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    public static class TextBoxFocusManage
    {
        public static void FocusManage(this FrameworkElement ctl)
        {
            ctl.Loaded += CtlLoaded;
        }
        private static void CtlLoaded(object sender, RoutedEventArgs e)
        {
            var ctl = (Visual)sender;
            var tb = ctl.FindFirstVisualChild<TextBox>();
            if (tb!=null)
            {
                Keyboard.Focus(tb);
                tb.SelectionStart = tb.Text.Length;
            }
            // The password box is focused after the text box, so it ends up with focus when both
            // exist; the text box caret is placed after its last character.
            var pb = ctl.FindFirstVisualChild<PasswordBox>();
            if (pb != null)
            {
                Keyboard.Focus(pb);
            }
        }
    }
}
