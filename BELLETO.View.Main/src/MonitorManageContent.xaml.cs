/*
 * Code-behind for a panel that puts three dock buttons beside a DockingManager. It hands that
 * DockingManager to the view model when the view model is an ADockOperator, and undocks a button
 * when the tab beside it is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class MonitorManageContent : UserControl
    {
        public MonitorManageContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the DataContextChanged event of the DockingManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DockingManagerDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if(null==fe) return;

            // Any other kind of data context is ignored, and the view model's DockingManager
            // property is left as it was.
            ADockOperator adocker = fe.DataContext as ADockOperator;
            if (null != adocker) adocker.DockingManager = fe as DockingManager;
        }
        /// <summary>
        /// These three handlers run on PreviewMouseDown of the tab control listed after each button
        /// in the XAML. A press anywhere in that tab undocks its button, and a button that is
        /// already undocked is left alone.
        /// </summary>
        private void ControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(ControlBT.IsDock)
                ControlBT.IsDock = false;
        }
        private void LoopTestMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LoopTestBT.IsDock) 
                LoopTestBT.IsDock = false;
        }
        private void FavoritesMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (FavoritesBT.IsDock)
                FavoritesBT.IsDock = false;
        }
    }
}
