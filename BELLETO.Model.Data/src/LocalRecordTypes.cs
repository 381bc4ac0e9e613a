namespace BELLETO.Model.Data
{
    /// <summary>
    /// 本地记录类型
    /// </summary>
    [System.Serializable]
    public enum LocalRecordTypes
    {
        /// <summary>
        /// 空记录
        /// </summary>
        Empty,

        /// <summary>
        /// 客户端录像产生记录
        /// </summary>
        Client,

        /// <summary>
        /// 文件下载产生记录
        /// </summary>
        Download,

        /// <summary>
        /// 报警产生记录
        /// </summary>
        Event,

        /// <summary>
        /// 手动添加
        /// </summary>
        Added
    }
}
