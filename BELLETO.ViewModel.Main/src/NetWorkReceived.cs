/*
 * Total download rate. The constructor lists every instance of the network-interface category
 * except loopback and makes one NetReceived counter per adapter. NextValue adds up their
 * bytes-received-per-second readings into Value and formats Prompt in KB/S or MB/S. NetReceived is
 * the per-adapter reading and reuses the base class's create-on-first-call counter.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 网络接受
    /// </summary>
    [Serializable]
    public class NetWorkReceived : BasePerformance
    {
        private readonly NetReceived[] counters;

        /// <summary>
        /// 网络计数器类别
        /// </summary>
        private readonly PerformanceCounterCategory _performanceCounterCategory;

        public NetWorkReceived()
        {
            _performanceType = PerformanceCategory.Network;
            _controlNameKey = "DownloadPerformLabel";
            try
            {
                // If the category is missing, neither the category nor counters is set, and
                // NextValue returns 0 without sampling.
                if (PerformanceCounterCategory.Exists(_performanceType))
                {
                    //实例化性能计数器类别
                    _performanceCounterCategory = new PerformanceCounterCategory(_performanceType);
                    var strings = _performanceCounterCategory.GetInstanceNames();
                    // The loopback interface is dropped by its exact name; each remaining instance
                    // name becomes one per-adapter counter.
                    var listString = strings.Where(t => !t.Equals("MS TCP Loopback interface")).ToList();
                    counters = new NetReceived[listString.Count];
                    for (var i = 0; i < listString.Count; i++)
                    {
                        counters[i] = new NetReceived(listString[i]);
                    }
                }
                else
                    ControlToolTip = string.Format("【{0}】性能计数器创建失败，无法获取数据", ControlName);
            }
            catch (Exception)
            {
                ControlToolTip = string.Format("【{0}】性能计数器创建失败，无法获取数据", ControlName);
            }
        }

        /// <summary>
        /// 覆盖NextValue()方法
        /// </summary>
        /// <returns></returns>
        public override float NextValue()
        {
            if (_performanceCounterCategory == null) return 0;
            // Each adapter's NextValue also updates its own Value and Prompt, but only the sum is
            // used here; adapters at 300000 and 900000 bytes/s give 1200000.
            var value = counters.Sum(i => i.NextValue());
            Value = value;
            // Below 1048576 bytes/s the rate is shown in KB, otherwise in MB: 512000 gives
            // 500KB/S, 1200000 gives 1.1MB/S.
            Prompt = value < 1024*1024 ? string.Format("{0:0.#}KB/S", value/1024) : string.Format("{0:0.#}MB/S", value/1024/1024);
            return Value;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the per-adapter counters are disposed, because the aggregate overrides
            // NextValue and never opens its own base counter.
            if (counters == null) return;
            foreach (var i in counters)
            {
                i.Dispose();
            }
        }
    }

    /// <summary>
    /// 网络下载计数器（仅能用于NetWorkReceived类）
    /// （1）指定实例名称做缩残名称
    /// </summary>
    [Serializable]
    class NetReceived : BasePerformance
    {
        /// <summary>
        /// Per-adapter reading: the instance name selects the adapter, and the base class opens the
        /// counter on its first NextValue call.
        /// </summary>
        public NetReceived(string instanseType)
        {
            _controlNameKey = "DownLoadInfoLabel";
            _performanceType = PerformanceCategory.Network;
            _counterType = NetworkCounter.BytesReceived;
            _instanceType = instanseType;
            _formatStr = "{0:0.#}K/S";
        }
    }
}
