/*
 * Stand-in for the USB finger-vein reader's SDK that 011 FingerVeinImg calls (a device, not rebuilt).
 * It is compiled into BELLETO.Model.PVGSDK (011's project includes this file) and holds only the calls
 * FingerVeinImg makes. It acts as a plugged-in reader: it opens and closes, lights its LED while open,
 * and a finger placed on it is the image in the file finger.img beside this assembly: while the
 * reader is open, a grab reads that file's bytes, and with no such file it finds no image, so the
 * login screen's finger capture waits as it does at a real reader until a finger is placed. The
 * quality check passes an image with content and rejects a blank one (all of one value).
 */
using System;
using System.IO;
using System.Linq;

namespace BELLETO.Model.PVGSDK
{
    public static class FingerCollectionSDK
    {
        private static bool _isOpen;

        /// <summary>The file holding the image of the finger placed on the reader.</summary>
        private static string FingerFile => Path.Combine(Path.GetDirectoryName(typeof(FingerCollectionSDK).Assembly.Location), "finger.img");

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
            byte[] finger = _isOpen && File.Exists(FingerFile) ? File.ReadAllBytes(FingerFile) : new byte[0];
            if (finger.Length == 0 || finger.Length > img.Length)
            {
                length = 0;
                return false;
            }
            Array.Copy(finger, img, finger.Length);
            length = finger.Length;
            return true;
        }

        /// <summary>result 0: good enough to use; 1: a blank image (all of one value).</summary>
        public static bool fv_quality(byte[] img, int len, ref int quality, ref int result)
        {
            if (len <= 0 || len > img.Length) return false;
            bool blank = img.Take(len).All(b => b == img[0]);
            quality = blank ? 0 : 100;
            result = blank ? 1 : 0;
            return true;
        }
    }
}
