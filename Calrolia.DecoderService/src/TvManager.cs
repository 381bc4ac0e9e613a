/*
 * Keeps a process-wide first-in, first-out queue of command objects. TvWallControlEx adds commands
 * through EnQueueCmd, and a consumer polls DeQueueCmd. Both methods take the same lock.
 */
using System.Collections.Generic;
using System.Collections;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// TV墙管理类
    /// </summary>
    public sealed class TvManager
    {
        /// <summary>
        /// 用于保护资源的锁定对象
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// The non-generic Queue holds any object, so checking the type of each command is left to
        /// the consumer.
        /// </summary>
        private static Queue _cmdQueue = new Queue();

        /// <summary>
        /// 取得下一个消息，取出队列
        /// </summary>
        public static object DeQueueCmd()
        {
            object cmdObj = null;
            lock (_syncRoot)
            {
                if (_cmdQueue.Count > 0)
                {
                    cmdObj = _cmdQueue.Dequeue();
                }
            }
            return cmdObj;
        }

        internal static void EnQueueCmd(object  cmdObj)
        {
            // Null commands are dropped, so a null from DeQueueCmd always means the queue was
            // empty.
            if (cmdObj == null) return;
            lock (_syncRoot)
            {
                _cmdQueue.Enqueue(cmdObj);
            }
        }
    }
}
