namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// OSD素材-文本信息
    /// </summary>
    public class MOSDText
    {
        public bool AutoColor;

        /// <summary>
        /// 背景色
        /// </summary>
        public uint BackColor;

        /// <summary>
        /// 文字颜色
        /// </summary>
        public uint Color;

        /// <summary>
        /// 字体
        /// </summary>
        public string FontFamily;

        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize;

        /// <summary>
        /// 文本起始位置x
        /// </summary>
        public double PointX;

        /// <summary>
        /// 文本起始位置y
        /// </summary>
        public double PointY;

        /// <summary>
        /// 文字
        /// </summary>
        public string Text;

        /// <summary>
        /// 文字对齐方式
        /// </summary>
        public OSDTextAlignTypes AlignType;
    }
}
