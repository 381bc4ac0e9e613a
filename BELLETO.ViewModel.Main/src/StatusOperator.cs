/*
 * Status-bar view model. Construction builds the CPU, memory, download and upload readings and
 * starts a one-second timer. Each tick samples the four readings in turn and then calls
 * NotifyChange. Stop halts the timer and clears it.
 */
using System;
using System.Timers;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 性能信息显示器
    /// </summary>
    public class StatusOperator : ViewModelBase
    {
        /// <summary>
        /// 性能采样计时器
        /// </summary>
        private Timer _threadTimer;

        /// <summary>
        /// 状态信息
        /// </summary>
        private StatusInfo _statusInfo;   

        /// <summary>
        /// 获取或设置状态信息
        /// </summary>
        public StatusInfo StatusInfo
        {
            get { return _statusInfo; }
            set
            {
                _statusInfo = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// CPU性能
        /// </summary>
        private readonly ProcessorPercent _cpu;

        /// <summary>
        /// CPU性能
        /// </summary>
        public ProcessorPercent CPU { get { return _cpu; }}

        /// <summary>
        /// 内存性能
        /// </summary>
        private readonly MemoryPercent _memory;
        
        /// <summary>
        /// 内存性能
        /// </summary>
        public MemoryPercent Memory { get { return _memory; } }

        /// <summary>
        /// 下载性能
        /// </summary>
        private readonly NetWorkReceived _download;

        /// <summary>
        /// 下载性能
        /// </summary>
        public NetWorkReceived Download { get { return _download; } }

        /// <summary>
        /// 更新性能
        /// </summary>
        private readonly NetWorkSend _update;

        /// <summary>
        /// 更新性能
        /// </summary>
        public NetWorkSend Update { get { return _update; } }

        /// <summary>
        /// 预警操作器
        /// </summary>
        private EventWarnOperator _eventWarnOper;

        /// <summary>
        /// 预警操作器
        /// </summary>
        public EventWarnOperator EventWarnOper
        {
            get { return _eventWarnOper; }
            set
            {
                _eventWarnOper = value;
                NotifyChange();
            }
        }

        public string SysTime
        {
            // Computed from the local clock on each read, with year, month and day markers and the
            // abbreviated weekday.
            get { return DateTime.Now.ToString("yyyy年MM月dd日 ddd HH:mm:ss"); }
        }

        public StatusOperator()
        {
            _cpu = new ProcessorPercent();
            _memory = new MemoryPercent();
            _download = new NetWorkReceived();
            _update = new NetWorkSend();
            // Sampling starts as soon as the object exists; System.Timers.Timer raises Elapsed on
            // a thread-pool thread, not the UI thread.
            Start();
        }

        /// <summary>
        /// 开启计时器
        /// </summary>
        private void Start()
        {
            // A call while a timer exists does nothing, so at most one timer samples at a time.
            if (_threadTimer != null)
                return;
            _threadTimer = new System.Timers.Timer();
            _threadTimer.Elapsed += ThreadProgressChanged;
            _threadTimer.Interval = 1000;
            _threadTimer.Start();
        }

        /// <summary>
        /// （1）1秒钟更新一次
        /// </summary>
        private void ThreadProgressChanged(object sender, EventArgs e)
        {
            // The first NextValue of a rate counter normally returns 0, so the network readings
            // become meaningful from the second tick.
            _cpu.NextValue();
            _memory.NextValue();
            _download.NextValue();
            _update.NextValue();
            NotifyChange();
        }

        /// <summary>
        /// 关闭计时器
        /// </summary>
        public void Stop()
        {
            if (_threadTimer == null)
                return;
            // Nulling the field lets Start create a new timer later, but Start is private and only
            // the constructor calls it.
            _threadTimer.Stop();
            _threadTimer = null;
        }
    }
}
