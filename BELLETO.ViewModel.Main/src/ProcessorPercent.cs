/*
 * CPU reading: the base counter logic samples the processor-time percentage for the _Total
 * instance, which covers all processors, shown with one decimal and a percent sign.
 */
using System;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// CPU使用率
    /// </summary>
    [Serializable]
    public class ProcessorPercent : BasePerformance
    {
        public ProcessorPercent()
        {
            // 初始化
            _performanceType = PerformanceCategory.Processor;
            _counterType = ProcessorCounter.ProcessorPersent;
            _instanceType = "_Total";
            ControlNameKey = "ProcessorPerformLabel";
            _formatStr = "{0:0.#} %";
        }
    }
}
