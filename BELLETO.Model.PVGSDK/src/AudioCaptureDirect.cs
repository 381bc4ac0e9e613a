/*
 * Pins each member to its integer so raw open-mode values cast directly.
 */
namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 对讲时声音的方向：取值与调用方传入的打开方式一致（说=0，听=1，听和说=2）
    /// </summary>
    public enum AudioCaptureDirect
    {
        Audio_OUT = 0,
        Audio_IN = 1,
        Audio_Repeater = 2
    }
}
