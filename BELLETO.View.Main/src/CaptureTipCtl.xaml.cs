/*
 * Pop-up notice shown after a snapshot: the picture with buttons to view it or open its folder. Opened through ShowMsgPopWithCtlEvent with RefStr CaptureTipCtl.
 */
namespace BELLETO.View.Main
{
    public partial class CaptureTipCtl
    {
        public CaptureTipCtl()
        {
            InitializeComponent();
        }
    }
}
