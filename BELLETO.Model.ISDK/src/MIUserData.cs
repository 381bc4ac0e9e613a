/*
 * User data holding favorites and a settable Parent assist reference.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIUserData
    {
        MIFavorites Favorister { get; set; }

        MIUserDataAssist Parent { get; set; }
    }
}
