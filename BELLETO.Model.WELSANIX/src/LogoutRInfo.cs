/*
 * A logout reply type that adds no members to RInfoBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class LogoutRInfo : RInfoBase
    {
    }
}
