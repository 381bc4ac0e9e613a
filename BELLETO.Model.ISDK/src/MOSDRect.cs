namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// OSD素材-矩形信息
    /// </summary>
    public class MOSDRect
    {
        /// <summary>
        /// 矩形左上角坐标x
        /// </summary>
        public double X;

        /// <summary>
        /// 矩形左上角坐标y
        /// </summary>
        public double Y;

        /// <summary>
        /// 矩形宽度
        /// </summary>
        public double Width;

        /// <summary>
        /// 矩形高度
        /// </summary>
        public double Height;

        /// <summary>
        /// 矩形边框色
        /// </summary>
        public uint Strokecolor;

        /// <summary>
        /// 矩形填充色
        /// </summary>
        public uint FillColor;

        /// <summary>
        /// 矩形边框宽度
        /// </summary>
        public uint LineWidth;
    }
}
