/*
 * Draws an overlay from an untyped object and an OSDTypes value, and returns its control.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIOSD
    {
        MIOSDControl DrawOSD(object osdObject, OSDTypes osdType);
    }
}
