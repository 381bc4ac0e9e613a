/*
 * Group-plan module: plans and groups to browse or configure beside the documents of the plans
 * and groups that are open. The docking manager is handed to its ADockOperator view model when
 * that view model arrives as its DataContext.
 */
using System.Windows;
using AvalonDock;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class GroupPlanManageContent
    {
        public GroupPlanManageContent()
        {
            InitializeComponent();
        }

        private void DockingManagerDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dockOperator = ((FrameworkElement)sender).DataContext as ADockOperator;
            if (dockOperator != null) dockOperator.DockingManager = sender as DockingManager;
        }
    }
}
