namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 实体树的分类
    /// </summary>
    public enum EntityTreeTypes
    {
        PVG,
        ORG
    }
}
