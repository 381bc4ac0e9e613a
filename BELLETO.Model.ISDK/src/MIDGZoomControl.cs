/*
 * Resizes or closes a zoom region made by MIDGZoom.AddDGZoom, and reports success as a bool.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIDGZoomControl
    {
        bool SetDGZoom(MOSDRect osdRect);
        bool CloseDGZoom();
    }
}
