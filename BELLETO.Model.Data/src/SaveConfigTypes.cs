namespace BELLETO.Model.Data
{
    /// <summary>
    /// 保存配置信息方式
    /// </summary>
    [System.Serializable]
    public enum SaveConfigTypes
    {
        /// <summary>
        /// 保存在本地
        /// </summary>
        Local,

        /// <summary>
        /// 保存在服务器
        /// </summary>
        Server,

        /// <summary>
        /// 保存在数据库
        /// </summary>
        DB
    }
}
