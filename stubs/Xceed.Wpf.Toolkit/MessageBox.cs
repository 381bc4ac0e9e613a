// Stand-in for Xceed.Wpf.Toolkit.MessageBox (Extended WPF Toolkit, not served here): the Show
// overloads the project calls, shown as a plain WPF message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }

        public static MessageBoxResult Show(string messageText, string caption)
        {
            return System.Windows.MessageBox.Show(messageText, caption);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageText)
        {
            return System.Windows.MessageBox.Show(owner, messageText);
        }
    }
}
