/*
 * Whenever the DesignBox resizes, its actual width and height are copied into the DataContext's
 * OSDTextConfigOperator, and the placed texts of the box are set again at their saved points for that size.
 * If the DataContext is any other type, nothing happens.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class OSDTextConfigCtl
    {
        public OSDTextConfigCtl()
        {
            InitializeComponent();
        }

        private void DesignBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var report = DataContext as OSDTextConfigOperator;
            if (report != null)
            {
                report.DesignerWith = ((DesignBox)sender).ActualWidth;
                report.DesignerHight = ((DesignBox)sender).ActualHeight;
                foreach (var text in ((OSDTextInfoOperator)((DesignBox)sender).DataContext).ObjectControlS) text.NotifyChange();
            }
        }
    }
}
