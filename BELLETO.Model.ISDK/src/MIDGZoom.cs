/*
 * Gives a video window, by its handle, a zoom region and returns the control for it.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIDGZoom
    {
        MIDGZoomControl AddDGZoom(int videoWinHwd, MOSDRect osdRect);
    }
}
