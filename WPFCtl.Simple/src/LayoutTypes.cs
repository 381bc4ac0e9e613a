/*
 * The layouts of a group of video windows. A grid layout's value is its pane count, so a layout and
 * its count convert into each other with a cast; L_Other + n is an n-pane layout that has no name here.
 * The other layouts (full, one window, map and videos, custom) set their pane count apart.
 */
namespace WPFCtl.Simple
{
    public enum LayoutTypes
    {
        /// <summary>无布局。</summary>
        L_None = -1,
        /// <summary>其它：L_Other + n 为 n 画面。</summary>
        L_Other = 0,
        L_1X1 = 1,
        L_2X2 = 4,
        /// <summary>一大七小。</summary>
        L_1x1X7 = 8,
        L_3X3 = 9,
        L_4X4 = 16,
        /// <summary>单个窗口全屏。</summary>
        FullPane = 17,
        OneWinFull,
        OneWinNone,
        OneDM,
        OneDM_Simple,
        /// <summary>地图与视频共五格。</summary>
        Grid5,
        WithOne,
        Custom,
    }
}
