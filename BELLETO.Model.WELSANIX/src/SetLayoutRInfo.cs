/*
 * Layout data for one screen. For example, a layout of "4x3" means four columns by three rows. The
 * string is not parsed or checked here.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetLayoutRInfo : RInfoBase
    {
        private int _screen;
        private string _layout;
        public int screen
        {
            get => _screen;
            set => _screen = value;
        }
        /// <summary>
        ///格式为 widthxheight width代表列数 height代表行数
        /// </summary>
        public string layout
        {
            get => _layout;
            set => _layout = value;
        }
    }
}
