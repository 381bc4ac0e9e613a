using System;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 性能的类型
    /// </summary>
    public static class PerformanceCategory
    {
        /// <summary>
        /// 内存
        /// </summary>
        public static readonly string Memory = "Memory";

        /// <summary>
        /// 硬盘
        /// </summary>
        public static readonly string LogicalDisk = "LogicalDisk";

        /// <summary>
        /// 网络
        /// </summary>
        public static readonly string Network = "Network Interface";

        /// <summary>
        /// CPU
        /// </summary>
        public static readonly string Processor = "Processor";
    }


    /// <summary>
    /// 内存性能
    /// </summary>
    [Serializable]
    public static class MemoryCounter
    {
         /// <summary>
        /// 空闲内存
        /// </summary>
        public static readonly string AvalibleMB = "Available MBytes";

        /// <summary>
        /// 虚拟内存
        /// </summary>
        public static readonly string CommitedBytes = "Committed Bytes";


        /// <summary>
        /// 虚拟内存额度
        /// </summary>
        public static readonly string CommitLimit = "Commit Limit";

        /// <summary>
        /// 虚拟内存使用率
        /// </summary>
        public static readonly string CommitInUse = "% Committed Bytes In Use";
    }

    /// <summary>
    /// 硬盘性能
    /// </summary>
    [Serializable]
    public static class DriveCounter
    {
        public static readonly string FreeMB = "Free Megabytes";
        public static readonly string FreePercent = "% Free Space";
    }

    /// <summary>
    /// 网络性能
    /// </summary>
    [Serializable]
    public static class NetworkCounter
    {
        /// <summary>
        /// 下载速度
        /// </summary>
        public static readonly string BytesReceived = "Bytes Received/sec";

        /// <summary>
        /// 上传速度
        /// </summary>
        public static readonly string BytesSent = "Bytes Sent/sec";
    }

    /// <summary>
    /// CPU使用率
    /// </summary>
    [Serializable]
    public static class ProcessorCounter
    {
        /// <summary>
        /// CPU使用百分率
        /// </summary>
        public static readonly string ProcessorPersent = "% Processor Time";
    }
}
