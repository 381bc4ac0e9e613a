/*
 * Turns line, rectangle and text shape objects into the playback library's OSD structures and
 * creates overlays on one player handle. DrawOSD finds a private Draw method by reflection from
 * the OSD type name. That method sets colours and builds the struct, and CreateOSDControl marshals
 * the struct to a pointer, calls NP_PLAY_CreateOSD and wraps the new overlay handle in an
 * MOSDControl. The static struct builders are internal or public so that MOSDControl can rebuild
 * the same structs, with its own widths and colours, when an overlay is updated.
 */
using System;
using System.Reflection;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MOSD : MIOSD
    {
        /// <summary>
        /// Player handle that every overlay from this instance is created on. It is set once in the
        /// constructor.
        /// </summary>
        private readonly int _playHandle;

        public MOSD(int playHandle)
        {
            _playHandle = playHandle;
        }

        public MIOSDControl DrawOSD(object osdObject, OSDTypes osdType)
        {
            // The name is "Draw" plus the enum member's name, so a member named Line resolves to
            // DrawLine. Renaming either side breaks the match without an exception.
            string methodName = "Draw" + osdType;
            // Only non-public instance methods are searched, which matches the three private Draw
            // methods below.
            MethodInfo method = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
            object result = null;
            if (method != null)
                result = method.Invoke(this, new object[] { osdObject, osdType });
            // Returns null when no matching method exists or when the overlay could not be
            // created.
            return (MIOSDControl)result;
        }

        private MIOSDControl DrawLine(object osdObject, OSDTypes osdType)
        {
            MOSDLine osdLine = (MOSDLine)osdObject;
            // The line colour is set to the configured rectangle line colour before the struct is
            // built.
            osdLine.Color = OSDParams.OsdRectLineColor;
            object param = OSDLineInfo(osdLine);
            return CreateOSDControl(param, NPPlayOSDType.NPPLAY_OSD_LINE, osdType);
        }

        private MIOSDControl DrawRect(object osdObject, OSDTypes osdType)
        {
            MOSDRect osdRect = (MOSDRect)osdObject;
            osdRect.Strokecolor = OSDParams.OsdRectLineColor;
            // The single-argument builder applies the creation defaults: width 5, the configured
            // colour and a fixed fill.
            object param = OSDRectInfo(osdRect);
            return CreateOSDControl(param, NPPlayOSDType.NPPLAY_OSD_RECT, osdType);
        }

        private MIOSDControl DrawText(object osdObject, OSDTypes osdType)
        {
            MOSDText osdText = (MOSDText)osdObject;
            object param = OSDTextInfo(osdText);
            return CreateOSDControl(param, NPPlayOSDType.NPPLAY_OSD_TEXT, osdType);
        }

        private MIOSDControl CreateOSDControl(object param, NPPlayOSDType npOSDType, OSDTypes osdType)
        {
            int structSize;
            // The struct is copied to a pointer because the native create call takes it untyped,
            // with its kind given by npOSDType.
            IntPtr structPtr = StructIntPtrHelper.StructToIntPtr(param, out structSize);
            int osdHandle;
            int ret = NP_PlaySDK.NP_PLAY_CreateOSD(_playHandle, out osdHandle, npOSDType, structPtr);
            MIOSDControl result = null;

            // TestErrorNum judges the return code, using the prefix as its failure message. Only
            // on success is the handle wrapped, so callers get null on failure.
            if (ErrorHelper.TestErrorNum(ret, "OSD叠加失败："))
                result = new MOSDControl(osdHandle, osdType);

            return result;
        }

        internal static NPPlayOSDLine OSDLineInfo(MOSDLine osdRect)
        {
            // Creation default for lines: width 2 with the configured colour.
            return OSDLineInfo(osdRect, 2, OSDParams.OsdRectLineColor);
        }

        internal static NPPlayOSDLine OSDLineInfo(MOSDLine osdRect, int lineWidth, int color)
        {
            NPPlayOSDLine osdLine = new NPPlayOSDLine
            {
                x1 = osdRect.X1,
                x2 = osdRect.X2,
                y1 = osdRect.Y1,
                y2 = osdRect.Y2,
                lineWidth = lineWidth,
                color = color
            };
            return osdLine;
        }

        internal static NPPlayOSDRect OSDRectInfo(MOSDRect osdRect)
        {
            return OSDRectInfo(osdRect, 5, OSDParams.OsdRectLineColor, 16777215);
        }

        internal static NPPlayOSDRect OSDRectInfo(MOSDRect osdRect, int lineWidth, int color, int fillColor)
        {
            NPPlayOSDRect osdRectInfo = new NPPlayOSDRect
            {
                x1 = osdRect.X,
                y1 = osdRect.Y,
                w = osdRect.Width,
                h = osdRect.Height,
                lineWidth = lineWidth,
                color = color,
                fillColor = fillColor
            };
            return osdRectInfo;
        }

        public static NPPlayOSDText OSDTextInfo(MOSDText osdText)
        {
            // Text always uses automatic colour and a fixed font family, and the caller's point
            // and text are copied in.
            NPPlayOSDText osdTextInfo = new NPPlayOSDText
                {
                    autoColor = true,
                    fontFamily = "宋体",
                    point = new NPPlayPoint { x1 = osdText.PointX, y1 = osdText.PointY },
                    text = osdText.Text
                };
            // Left maps to 1 and Right to 2. Any other align type leaves alignment at the struct's
            // default.
            if (osdText.AlignType == OSDTextAlignTypes.Left)
                osdTextInfo.alignment = 1;
            else if (osdText.AlignType == OSDTextAlignTypes.Right)
                osdTextInfo.alignment = 2;
            return osdTextInfo;
        }
    }
}
