/*
 * Shows an about window. Its Loaded handler takes the build number from the running assembly's
 * version and copies it into the SysConfigOperator data context for binding.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class AboutWin : WPFWindow
    {
        public AboutWin()
        {
            InitializeComponent();
            Loaded += AboutWin_Loaded;
        }

        void AboutWin_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as SysConfigOperator;
            vm.PE3Version = PE3Version;
        }

        public string PE3Version
        {
            get
            {
                var name = Assembly.GetExecutingAssembly().GetName();
                var version = name.Version.ToString();
                // Keeps only the text after the last dot, so version 3.0.1.2045 yields 2045.
                return version.Substring(version.LastIndexOf('.') + 1);
            }
        }

    }
}
