/*
 * Tip content that hides its host window when its DownloadControl's DownloadStatusType no longer
 * matches the value captured when that control became the data context. Every PropertyChanged from
 * the control repeats the comparison, whatever property changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    public partial class DownloadEndTipCtl : UserControl
    {
        DownloadStatusTypes _controlType;
        public DownloadEndTipCtl()
        {
            DataContextChanged+=DownloadEndTipCtlDataContextChanged;
            InitializeComponent();
        }

        private void DownloadEndTipCtlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DownloadControl control = DataContext as DownloadControl;
            if(null!=control)
            {
                _controlType = control.DownloadStatusType;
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
                    if (control.DownloadStatusType != _controlType)
                    {
                        Window win = Window.GetWindow(this);
                        if (null != win)
                        {
                            // Hide keeps the window object rather than closing it. Any exception
                            // from the check or the hide is swallowed.
                            win.Hide();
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
