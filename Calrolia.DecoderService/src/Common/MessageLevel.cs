/*
 * Defines three message levels, numbered 0, 1 and 2 by default.
 */
namespace Calrolia.Common
{
    /// <summary>
    /// 服务输出消息的级别
    /// </summary>
    public enum MessageLevel
    {
        MessageLevel1,
        MessageLevel2,
        MessageLevel3
    }
}
