namespace BELLETO.Model.Data
{
    public enum NodeType
    {
        /// <summary>
        /// 下级
        /// </summary>
        Lower,
        /// <summary>
        /// 上级
        /// </summary>
        Superior
    }
}
