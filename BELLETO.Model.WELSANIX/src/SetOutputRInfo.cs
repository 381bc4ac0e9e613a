/*
 * A set-output reply type that adds no members to RInfoBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetOutputRInfo : RInfoBase
    {
    }
}
