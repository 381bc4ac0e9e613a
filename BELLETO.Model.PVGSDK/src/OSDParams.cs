namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 叠加图形的参数
    /// </summary>
    internal static class OSDParams
    {
        /// <summary>
        /// 叠加线条和矩形框的颜色，低三个字节为R、G、B：红色（与MIOSDControl.SetOSD的默认颜色相同）
        /// </summary>
        public const int OsdRectLineColor = 255;
    }
}
