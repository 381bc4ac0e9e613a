using System.Windows.Forms;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// The display screens of this computer.
    /// </summary>
    public static class ScreenHepler
    {
        public static Screen[] AllScreens
        {
            get { return Screen.AllScreens; }
        }
    }
}
