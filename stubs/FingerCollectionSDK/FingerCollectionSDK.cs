/*
 * Stand-in for the USB finger-vein reader's SDK that 011 FingerVeinImg calls (a device, not rebuilt).
 * It is compiled into BELLETO.Model.PVGSDK (011's project includes this file) and holds only the calls
 * FingerVeinImg makes. It acts as a reader that is plugged in with no finger on it: it opens and
 * closes, lights its LED while open, and a grab finds no image, so the login screen's finger
 * capture waits as it does at a real reader until a finger is placed.
 */
namespace BELLETO.Model.PVGSDK
{
    public static class FingerCollectionSDK
    {
        private static bool _isOpen;

        public static bool isDevOpen()
        {
            return _isOpen;
        }

        public static bool fvdev_open(int index, System.IntPtr hwnd)
        {
            _isOpen = index == 0;
            return _isOpen;
        }

        public static bool fvdev_close()
        {
            bool wasOpen = _isOpen;
            _isOpen = false;
            return wasOpen;
        }

        public static bool fvdev_set_led(FingerColor color, bool isSet)
        {
            return _isOpen;
        }

        public static bool fvdev_grab(byte[] img, ref int length)
        {
            length = 0;
            return false;
        }

        public static bool fv_quality(byte[] img, int len, ref int quality, ref int result)
        {
            return false;
        }
    }
}
