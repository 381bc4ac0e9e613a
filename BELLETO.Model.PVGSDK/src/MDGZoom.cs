/*
 * Creates a zoom rectangle on one playback handle through the play SDK. AddDGZoom copies the
 * caller's rectangle into the native struct with the configured outline colour. It then wraps the
 * returned zoom handle in a control object, or returns null when the SDK call reports an error.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDGZoom : MIDGZoom
    {
        private readonly int _playhandle;

        public MDGZoom(int playhandle)
        {
            _playhandle = playhandle;
        }
        public MIDGZoomControl AddDGZoom(int hwnd,MOSDRect OsdRect)
        {

            NPPlayOSDRect osdrect = new NPPlayOSDRect();
            osdrect.x1 = OsdRect.X;
            osdrect.y1 = OsdRect.Y;
            osdrect.w = OsdRect.Width;
            osdrect.h = OsdRect.Height; 
            osdrect.color = OSDParams.OsdRectLineColor;
            int zoomHandle;
            int ret = NP_PlaySDK.NP_PLAY_CreateZoomRect(_playhandle, out zoomHandle, ref osdrect, hwnd);
            MIDGZoomControl dgzc = null;
            if (ErrorHelper.TestErrorNum(ret, ""))
                 dgzc = new MDGZoomControl(zoomHandle);
            return dgzc;
        }
    }
}
