/*
 * Dialog content for the local-log alarm action; AAction opens it by the action type's name.
 */
namespace BELLETO.View.Main
{
    public partial class EALocalLogCtl
    {
        public EALocalLogCtl()
        {
            InitializeComponent();
        }
    }
}
