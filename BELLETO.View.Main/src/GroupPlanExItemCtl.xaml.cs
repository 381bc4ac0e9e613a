/*
 * Document content for one running plan: start and stop buttons over the plan's video windows or TV-wall layout. PlanDockOperator creates it by name and sets the plan as its DataContext.
 */
namespace BELLETO.View.Main
{
    public partial class GroupPlanExItemCtl
    {
        public GroupPlanExItemCtl()
        {
            InitializeComponent();
        }
    }
}
