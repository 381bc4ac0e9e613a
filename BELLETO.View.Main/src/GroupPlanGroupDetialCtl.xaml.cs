/*
 * Document content for one group: its loop-test controls over the group's video windows. PlanDockOperator creates it by name and sets the group as its DataContext.
 */
namespace BELLETO.View.Main
{
    public partial class GroupPlanGroupDetialCtl
    {
        public GroupPlanGroupDetialCtl()
        {
            InitializeComponent();
        }
    }
}
