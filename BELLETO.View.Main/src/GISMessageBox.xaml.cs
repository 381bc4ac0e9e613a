/*
 * Message box of the GIS module: a message, a link that opens the log file it names, and OK.
 * GISMapDataGroupOperator calls the static Show by reflection after an Excel import in which
 * some nodes failed.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace BELLETO.View.Main
{
    public partial class GISMessageBox
    {
        private string _logFile;

        public GISMessageBox()
        {
            InitializeComponent();
        }

        public static void Show(string message, string caption, string logFile)
        {
            var box = new GISMessageBox { Title = caption, _logFile = logFile, Owner = Application.Current.MainWindow };
            box.MessageRun.Text = message;
            box.ShowDialog();
        }

        private void LogClick(object sender, RoutedEventArgs e)
        {
            if (File.Exists(_logFile)) Process.Start(_logFile);
        }
    }
}
