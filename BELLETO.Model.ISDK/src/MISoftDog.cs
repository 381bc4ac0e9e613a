/*
 * Reports, as a single bool check, whether a key is present.
 */
namespace BELLETO.Model.ISDK
{
    public interface MISoftDog
    {
        bool CheckIsExistKey();
    }
}
