/*
 * Drives a finger-vein device: open it by index and window handle, set LED colors, grab image
 * bytes into a caller buffer and rate their quality.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIFingerVeinImg
    {
        bool FingerDevIsOpen();

        bool OpenFingerDev(int index, IntPtr hwnd);

        void CloseFingerDev();

        void SetLED(FingerColor color, bool isSet);

        bool GrabFingerData(byte[] img, ref int length);
        int FingerDataQulity(byte[] img, int len);
    }
}
