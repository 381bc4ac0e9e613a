namespace BELLETO.Model.Data
{
    /// <summary>
    /// 实体类型
    /// </summary>
    public enum EntityDataTypes
    {
        /// <summary>
        /// 默认
        /// </summary>
        None,

        /// <summary>
        /// 编码器
        /// </summary>
        Encoder,

        /// <summary>
        /// 报警输入
        /// </summary>
        AlarmIn,

        /// <summary>
        /// 报警输出
        /// </summary>
        AlarmOut,

        /// <summary>
        /// 子图
        /// </summary>
        ChildMap,

        /// <summary>
        /// 其他
        /// </summary>
        Other,

        /// <summary>
        /// 聚合符号
        /// </summary>
        ClusterSymbol,
        /// <summary>
        /// 解码器（放到地图上的实体按其 EntityTypes 的名称取值）
        /// </summary>
        Decoder,
        /// <summary>
        /// 对讲
        /// </summary>
        AudioTwoWay
    }
}
