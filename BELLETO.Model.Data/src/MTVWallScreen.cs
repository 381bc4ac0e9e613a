/*
 * Describes one screen placed in a TV-wall layout: its decoder type, the channel or decoder handle
 * it shows, the layout it belongs to, and its position and size. It is stored as a serializable
 * record inside MTVWallLayout.TVWallScreenList.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// TVWall布局具体数据屏幕类
    /// </summary>
    [System.Serializable]
    public class MTVWallScreen : MAConfigData
    {
        #region 构造方法

        /// <summary>
        /// Nothing is initialized here, so a new screen has ScreenType MultiDecord (the enum's zero
        /// value), ChannelID 0 rather than -1, LayoutIndex 0, null strings, and zero position and
        /// size.
        /// </summary>
        public MTVWallScreen()
        {
        }

        #endregion 构造方法

        #region 属性

        private TVWallScreenTypes screenType;

        /// <summary>
        /// 屏幕类型
        /// </summary>
        public TVWallScreenTypes ScreenType
        {
            get { return screenType; }
            set { screenType = value; }
        }

        private int channelID;
        /// <summary>
        /// 通道ID(-1代表解码器)
        /// </summary>
        public int ChannelID
        {
            get { return channelID; }
            set { channelID = value; }
        }

        /// <summary>
        /// Stored as plain text; nothing in this class parses or checks it.
        /// </summary>
        private string mdHandleString;

        /// <summary>
        /// 解码器句柄字符串
        /// </summary>
        public string MDHandleString
        {
            get { return mdHandleString; }
            set { mdHandleString = value; }
        }

        private string channelPath;

        /// <summary>
        /// 完整的父路径
        /// </summary>
        public string ChannelPath
        {
            get { return channelPath; }
            set { channelPath = value; }
        }

        private string layoutName;

        /// <summary>
        /// 布局Name
        /// </summary>
        public string LayoutName
        {
            get { return layoutName; }
            set { layoutName = value; }
        }

        /// <summary>
        /// Links the screen to a layout both by index and by LayoutName; these are separate fields,
        /// and nothing here keeps them consistent.
        /// </summary>
        private int layoutIndex;

        /// <summary>
        /// 布局索引(0为缺省的布局)
        /// </summary>
        public int LayoutIndex
        {
            get { return layoutIndex; }
            set { layoutIndex = value; }
        }

        /// <summary>
        /// PointX, PointY, Width and Height are plain doubles with no range checks, so negative or
        /// zero sizes are kept as given.
        /// </summary>
        private double pointX;

        /// <summary>
        /// X轴坐标
        /// </summary>
        public double PointX
        {
            get { return pointX; }
            set { pointX = value; }
        }

        private double pointY;

        /// <summary>
        /// Y轴坐标
        /// </summary>
        public double PointY
        {
            get { return pointY; }
            set { pointY = value; }
        }

        private double width;

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        private double height;

        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            get { return height; }
            set { height = value; }
        }
        #endregion
    }
}
