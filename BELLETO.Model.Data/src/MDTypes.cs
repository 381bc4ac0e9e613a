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
        MDNew,

        /// <summary>
        /// 不需要解码器
        /// </summary>
        不需要,

        /// <summary>
        /// HTTP解码器
        /// </summary>
        HTTP,

        MDN,

        BestV5,

        MD2x2,

        MD3x3
    }
}
