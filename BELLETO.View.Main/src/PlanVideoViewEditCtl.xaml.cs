/*
 * Code-behind for the plan video view editor; the constructor only builds the component tree
 * defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    /// <summary>
    /// PlanVideoViewEditCtl.xaml 的交互逻辑
    /// </summary>
    public partial class PlanVideoViewEditCtl
    {
        public PlanVideoViewEditCtl()
        {
            InitializeComponent();
        }
    }
}
