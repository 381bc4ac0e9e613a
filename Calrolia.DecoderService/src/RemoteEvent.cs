/*
 * Passes a remote reboot request to the local handlers subscribed to OnExecuteRebootCmd;
 * TvWallControl.ExecuteRebootCmd calls the trigger.
 */
namespace Calrolia.DecoderService
{
    public delegate void DelegateExecuteRebootCmd();
    public class RemoteEvent
    {
        /// <summary>
        /// 执行物理重启的事件
        /// </summary>
        private static event DelegateExecuteRebootCmd onExecuteRebootCmd = null;
        /// <summary>
        /// 执行物理重启的事件
        /// </summary>
        public static event DelegateExecuteRebootCmd OnExecuteRebootCmd
        {
            add
            {
                onExecuteRebootCmd += value;
            }
            remove
            {
                onExecuteRebootCmd -= value;
            }
        }

        /// <summary>
        /// 触发执行物理重启
        /// </summary>
        internal static void TriggerExecuteRebootCmd()
        {
            // Each subscriber is started separately with BeginInvoke, so the trigger returns at
            // once and no handler waits for another.
            if (onExecuteRebootCmd != null)
            {
                foreach (DelegateExecuteRebootCmd handler in onExecuteRebootCmd.GetInvocationList())
                    handler.BeginInvoke(null, null);
            }
        }
    }
}
