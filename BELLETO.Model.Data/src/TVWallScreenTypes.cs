namespace BELLETO.Model.Data
{
    /// <summary>
    /// 屏幕类型
    /// </summary>
    [System.Serializable]
    public enum TVWallScreenTypes
    {
        /// <summary>
        /// 数字解码器
        /// </summary>
        MultiDecord,

        /// <summary>
        /// 普通解码器
        /// </summary>
        Decoder
    }
}
