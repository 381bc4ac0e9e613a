namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 指纹颜色
    /// </summary>
    public enum FingerColor
    {
        COLOR_RED,
        COLOR_GREEN
    } ;
}
