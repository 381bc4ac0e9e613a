/*
 * Dialog content for adding or editing a plan: name, plan type and its window or TV-wall settings. Opened through ShowWindowWithCtlEvent with RefStr PlanConfigCtl.
 */
namespace BELLETO.View.Main
{
    public partial class PlanConfigCtl
    {
        public PlanConfigCtl()
        {
            InitializeComponent();
        }
    }
}
