namespace BELLETO.Model.Data
{
    /// <summary>
    /// 文件下载状态枚举
    /// </summary>
    public enum DownloadStatusTypes
    {
        /// <summary>
        /// 等待
        /// </summary>
        Waiting,

        /// <summary>
        /// 下载中
        /// </summary>
        Downloading,

        /// <summary>
        /// 下载失败
        /// </summary>
        Error,

        /// <summary>
        /// 取消下载
        /// </summary>
        Cancle,

        /// <summary>
        /// 下载完成
        /// </summary>
        Completed,
    }
}
