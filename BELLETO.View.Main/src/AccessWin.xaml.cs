/*
 * Shows a dialog that can locate, or retry opening, the file named by
 * GlobalBinding.Instance.AccessOper. The constructor builds a one-paragraph FlowDocument that
 * holds the file name as a link, and clicking it opens Explorer at that file. Retry re-runs
 * InitAccessObj and closes with DialogResult true on success. Exit closes without setting a
 * result.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;

namespace BELLETO.View.Main
{
    public partial class AccessWin : WPFWindow
    {
        public AccessWin()
        {
            InitializeComponent();

            var flowDoc = new FlowDocument();
            var hyperlink = new Hyperlink();

            hyperlink.Click += LookUpClick;
            hyperlink.Inlines.Add(GlobalBinding.Instance.AccessOper.FileName);
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(hyperlink);
            flowDoc.Blocks.Add(paragraph);

            FileBlock.Document = flowDoc;
        }

        private void LookUpClick(object sender, RoutedEventArgs e)
        {
            // The /e,/select, switch makes Explorer open the containing folder with the file
            // highlighted.
            var start = new ProcessStartInfo("Explorer.exe")
                            {
                                Arguments = "/e,/select," + GlobalBinding.Instance.AccessOper.FileName
                            };

            Process.Start(start);
        }

        private void RetryClick(object sender, RoutedEventArgs e)
        {
            if (GlobalBinding.Instance.AccessOper.InitAccessObj())
            {
                DialogResult = true;
                Close();
            }
            MsgBlock.Text = DateTime.Now + "    重试失败！";
        }

        private void ExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
