/*
 * ToolBar subclass with no added members, so it behaves as a plain WPF ToolBar under its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.View.Main
{
    public class ContentToolBar : ToolBar
    {
    }
}
