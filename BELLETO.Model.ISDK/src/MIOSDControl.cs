
/*
 * Updates or closes a drawn overlay; if SetOSD is called without a color, the color is 255.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIOSDControl
    {
        OSDTypes OSDType { get; set; }
        bool SetOSD(object osdObject, int color = 255);
        bool CloseOSD();
    }
}
