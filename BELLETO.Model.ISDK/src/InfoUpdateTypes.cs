namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 信息变化的方式
    /// </summary>
    public enum InfoUpdateTypes
    {
        /// <summary>
        /// 为空,表示没有信息发生变化
        /// </summary>
        Empty = 0,


        UpdateList = 1,

        UpdateSingle = 2
    };
}
