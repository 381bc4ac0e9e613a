/*
 * Exposes the read-only SDK version text and SdkSVNRange strings.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIGlobalSDKInfos
    {
        string SdkVersion { get; }
        string SdkSVNRange { get; }
    }
}
