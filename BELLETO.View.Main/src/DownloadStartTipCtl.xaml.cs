/*
 * Start-of-download tip that records its DownloadControl's status when the data context is set.
 * Once a later property change shows a different status, it hides the window that holds it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    public partial class DownloadStartTipCtl : UserControl
    {
        /// <summary>
        /// Status read when the data context is set, used as the baseline that later property
        /// changes are compared against.
        /// </summary>
        DownloadStatusTypes _controlType;
        public DownloadStartTipCtl()
        {
            DataContextChanged += DownloadStartTipCtlDataContextChanged;
            // Re-attaches the handler whenever the tip becomes visible again, since hiding the
            // window detaches it.
            IsVisibleChanged += (s, e) =>
            {
                DownloadControl shown = DataContext as DownloadControl;
                if (null != shown && IsVisible)
                {
                    // Removing before adding keeps a single subscription if the handler is already
                    // attached; removing an unattached handler does nothing.
                    shown.PropertyChanged -= ControlPropertyChanged;
                    shown.PropertyChanged += ControlPropertyChanged;
                }
            };
            InitializeComponent();
        }

        private void DownloadStartTipCtlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DownloadControl oldControl = e.OldValue as DownloadControl;
            if (null != oldControl)
            {
                // Detaching from the previous control stops its later changes from hiding this
                // tip's window.
                oldControl.PropertyChanged -= ControlPropertyChanged;
            }
            DownloadControl control = DataContext as DownloadControl;
            if (null != control)
            {
                _controlType = control.DownloadStatusType;
                control.PropertyChanged -= ControlPropertyChanged;
                control.PropertyChanged += ControlPropertyChanged;
            }
        }
        private void ControlPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                DownloadControl control = DataContext as DownloadControl;
                if (null != control)
                {
                    // Every property change on the control reaches this check, not only status
                    // changes, so the status itself is compared with the baseline.
                    if (control.DownloadStatusType != _controlType)
                    {
                        // Returns null when the tip is not inside a window; then nothing is hidden
                        // and the handler stays attached.
                        Window win = Window.GetWindow(this);
                        if (null != win)
                        {
                            // Hiding leaves the window object in place. Errors during the check
                            // are caught and ignored.
                            win.Hide();
                            // After hiding, further changes are ignored until the tip becomes
                            // visible again.
                            control.PropertyChanged -= ControlPropertyChanged;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
