/*
 * Drives digital zoom on the one player handle given at construction. SetDGZoom copies the
 * rectangle's position and size into a native OSD rect with the shared OsdRectLineColor and
 * applies it, while CloseDGZoom releases it. Both turn the SDK return code into true or false
 * through ErrorHelper.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDGZoomControl : MIDGZoomControl
    {
        private readonly int _dgHandle;
        public MDGZoomControl(int dgHandle)
        {
            _dgHandle = dgHandle;
        }
        public bool CloseDGZoom()
        {
            int ret = NP_PlaySDK.NP_PLAY_ReleaseZoomRect(_dgHandle);
            if (ErrorHelper.TestErrorNum(ret, ""))
                return true;
            return false;
        }

        public bool SetDGZoom(MOSDRect osdRect)
        {
            NPPlayOSDRect osd = new NPPlayOSDRect();
            osd.x1 = osdRect.X;
            osd.y1 = osdRect.Y;
            osd.w = osdRect.Width;
            osd.h = osdRect.Height;
            osd.color = OSDParams.OsdRectLineColor; 
            int ret = NP_PlaySDK.NP_PLAY_SetZoomRect(_dgHandle,ref osd);
            if (ErrorHelper.TestErrorNum(ret, ""))
                return true;
            return false;
        }

    }
}
