/*
 * Client kinds for log records; their explicit numbers stay fixed if members are reordered.
 */
namespace BELLETO.Model.ISDK
{
    public enum LogClientTypeDef
    {
        LCTD_PVG_CMS = 1,
        LCTD_PVG_FS = 2,
        LCTD_PVG_SS = 3,
        LCTD_PVG_SIP = 4,
        LCTD_BELLETO = 5,
        LCTD_OTHER = 99
    }
}
