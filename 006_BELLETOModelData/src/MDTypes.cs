namespace BELLETO.Model.Data
{
    public enum MDTypes
    {
        /// <summary>
        /// 880解码器
        /// </summary>
        MD880,

        /// <summary>
        /// 8001解码器
        /// </summary>
        MDNew
    }
}
