/*
 * Wraps one created OSD overlay handle so the overlay can be redrawn or released. SetOSD uses
 * reflection to pick a private SetOSD variant from the OSDType given at creation. That variant
 * rebuilds the struct with MOSD's static builders, marshals it and calls NP_PLAY_SetOSD on the
 * stored handle. CloseOSD releases the handle through NP_PLAY_ReleaseOSD.
 */
using System;
using System.Reflection;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MOSDControl : MIOSDControl
    {
        private readonly int _osdHandle;

        /// <summary>
        /// Chooses which SetOSD variant runs. Changing it after creation makes later updates send a
        /// different struct kind to the same overlay handle.
        /// </summary>
        public OSDTypes OSDType { get; set; }

        public MOSDControl(int osdHandle, OSDTypes osdType)
        {
            _osdHandle = osdHandle;
            OSDType = osdType;
        }

        public bool SetOSD(object osdObject, int color = 255)
        {
            // With a Rect type this resolves to SetOSDRect. If no method matches, result stays
            // null and SetOSD returns false.
            string methodName = "SetOSD" + OSDType;
            MethodInfo method = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
            object result = null;
            if (method != null)
                result = method.Invoke(this, new object[] { osdObject, color });
            if (result != null)
                return (bool)result;

            return false;
        }

        public bool CloseOSD()
        {
            int ret = NP_PlaySDK.NP_PLAY_ReleaseOSD(_osdHandle);
            // Returns true only when the release call reports success.
            return ErrorHelper.TestErrorNum(ret, "OSD关闭释放失败：");
        }

        private bool SetOSDLine(object osdObject, int color)
        {
            MOSDLine osdLine = (MOSDLine)osdObject;
            // Updates draw lines at width 2 in the given colour.
            return OnSetOSDLine(osdLine, 2, color);
        }

        private bool SetOSDRect(object osdObject, int color)
        {
            MOSDRect osdRect = (MOSDRect)osdObject;
            // Updates draw rectangles at width 2, unlike the width 5 that MOSD uses at creation.
            // The fill value is the same fixed one.
            return OnSetOSDRect(osdRect, 2, color, 16777215);
        }

        private bool SetOSDText(object osdObject, int color)
        {
            MOSDText osdText = (MOSDText)osdObject;
            // The colour argument plays no part for text, because OSDTextInfo always sets
            // automatic colour.
            return OnSetOSDText(osdText);
        }

        private bool OnSetOSDLine(MOSDLine osdLine, int lineWidth, int color)
        {
            object param = MOSD.OSDLineInfo(osdLine, lineWidth, color);
            int structSize;
            IntPtr structPtr = StructIntPtrHelper.StructToIntPtr(param, out structSize);
            int ret = NP_PlaySDK.NP_PLAY_SetOSD(_osdHandle, NPPlayOSDType.NPPLAY_OSD_LINE, structPtr);
            return ErrorHelper.TestErrorNum(ret);
        }

        private bool OnSetOSDRect(MOSDRect osdRect, int lineWidth, int color, int fillColor)
        {
            object param = MOSD.OSDRectInfo(osdRect, lineWidth, color, fillColor);
            int structSize;
            IntPtr structPtr = StructIntPtrHelper.StructToIntPtr(param, out structSize);
            int ret = NP_PlaySDK.NP_PLAY_SetOSD(_osdHandle, NPPlayOSDType.NPPLAY_OSD_RECT, structPtr);
            return ErrorHelper.TestErrorNum(ret);
        }

        private bool OnSetOSDText(MOSDText osdText)
        {
            object param = MOSD.OSDTextInfo(osdText);
            int structSize;
            IntPtr structPtr = StructIntPtrHelper.StructToIntPtr(param, out structSize);
            int ret = NP_PlaySDK.NP_PLAY_SetOSD(_osdHandle, NPPlayOSDType.NPPLAY_OSD_TEXT, structPtr);
            return ErrorHelper.TestErrorNum(ret);
        }
    }
}
