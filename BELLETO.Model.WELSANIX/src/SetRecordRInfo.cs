/*
 * A set-record reply type that adds no members to RInfoBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetRecordRInfo : RInfoBase
    {
    }
}
