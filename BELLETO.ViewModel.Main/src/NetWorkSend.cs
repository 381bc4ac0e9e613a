/*
 * Total upload rate, built like the download reading. There is one NetSend for each non-loopback
 * network adapter. Each NextValue adds up their readings into Value and sets a KB/S or MB/S
 * Prompt.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 网络上传
    /// </summary>
    [Serializable]
    public class NetWorkSend : BasePerformance
    {
        private readonly NetSend[] _counters;

        /// <summary>
        /// 网络计数器类别
        /// </summary>
        private readonly PerformanceCounterCategory _performanceCounterCategory;

        public NetWorkSend()
        {
            _performanceType = PerformanceCategory.Network;
            _controlNameKey = "UpdataPerformLabel";
            // With no category, neither the category nor _counters is set, and NextValue returns
            // 0.
            if (PerformanceCounterCategory.Exists(_performanceType))
            {
                //实例化性能计数器类别
                _performanceCounterCategory = new PerformanceCounterCategory(_performanceType);
                var strings = _performanceCounterCategory.GetInstanceNames();
                //获取网卡实例名称
                var listString = strings.Where(t => !t.Equals("MS TCP Loopback interface")).ToList();
                _counters = new NetSend[listString.Count];
                for (var i = 0; i < listString.Count; i++)
                {
                    _counters[i] = new NetSend(listString[i]);
                }
            }
            else
                ControlToolTip = string.Format("【{0}】性能计数器创建失败，无法获取数据", ControlName);
        }

        /// <summary>
        /// 覆盖NextValue()方法
        /// </summary>
        /// <returns></returns>
        public override float NextValue()
        {
            if (_performanceCounterCategory == null) return 0;
            // Bytes sent per second are added up across adapters; 200000 plus 100000 gives 300000,
            // shown as 293KB/S.
            var value = _counters.Sum(i => i.NextValue());
            Value = value;
            // The switch from KB/S to MB/S comes at 1048576 bytes/s.
            Prompt = value < 1024*1024 ? string.Format("{0:0.#}KB/S", value/1024) : string.Format("{0:0.#}MB/S", value/1024/1024);
            return Value;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the per-adapter counters hold system counters; the aggregate's own base counter
            // is never opened.
            if (_counters == null) return;
            foreach (var i in _counters)
            {
                i.Dispose();
            }
        }
    }

    /// <summary>
    /// 网络上传计数器（仅能用于NetWorkSend类）
    /// （1）指定实例名称做缩残名称
    /// </summary>
    [Serializable]
    class NetSend : BasePerformance
    {
        /// <summary>
        /// Per-adapter upload reading; its format string only affects its own Prompt, while the
        /// aggregate builds its Prompt separately.
        /// </summary>
        public NetSend(string instanseType)
        {
            _controlNameKey = "UpdataInfoLabel";
            _performanceType = PerformanceCategory.Network;
            _counterType = NetworkCounter.BytesSent;
            _instanceType = instanseType;
            _formatStr = "{0:0.#} KB";
        }
    }
}
