/*
 * Dialog content for adding or editing a group: name, loop interval and the chosen devices. Opened through ShowWindowWithCtlEvent with RefStr GroupConfigCtl.
 */
namespace BELLETO.View.Main
{
    public partial class GroupConfigCtl
    {
        public GroupConfigCtl()
        {
            InitializeComponent();
        }
    }
}
