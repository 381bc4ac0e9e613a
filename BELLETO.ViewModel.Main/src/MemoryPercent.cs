/*
 * Memory reading: it points the base counter logic at the committed-bytes-in-use percentage, which
 * has no instance, and shows one decimal with a percent sign.
 */
using System;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 内存使用率
    /// </summary>
    [Serializable]
    public class MemoryPercent : BasePerformance
    {
        public MemoryPercent()
        {
            _performanceType = PerformanceCategory.Memory;
            _counterType = MemoryCounter.CommitInUse;
            _instanceType = string.Empty;
            _controlNameKey = "MemoryPerformLabel";
            _formatStr = "{0:0.#} %";
        }
    }
}
