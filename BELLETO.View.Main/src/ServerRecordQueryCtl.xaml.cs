/*
 * Query view that sets GlobalVMData.KeyboardPlaybackRecord to whether the latest key pressed
 * inside it was the space bar.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class ServerRecordQueryCtl : UserControl
    {
        public ServerRecordQueryCtl()
        {
            InitializeComponent();
        }

        private void SerialButton_PreviewKeyDown_Slow(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                GlobalVMData.KeyboardPlaybackRecord = true;
            }
            else
            {
                // Any other key resets the flag.
                GlobalVMData.KeyboardPlaybackRecord = false;
            }
        }
    }
}
