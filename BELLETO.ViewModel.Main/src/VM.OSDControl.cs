/*
 * Holds an OSD shape's geometry as pixels in its source video window (PointX, PointY, Width,
 * Height). Each geometry change or selection change turns it into coordinates normalized by the
 * window size and sends it to the device control. The last object sent is stored in the shared
 * OSDData, and ResetWinSize reads it back to rebuild pixel geometry after a resize. Nothing is
 * sent until VideoWinSource is set, so the geometry set in the constructor is only stored.
 * Subclasses hook Rect updates and closing through the two protected virtual methods.
 */
using System;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using WPFCtl.Complex;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// OSD控制类。
    /// </summary>
    public class OSDControl : BELLETO.ViewModel.Base.ObjectControl
    {
        #region 字段

        /// <summary>
        /// OSD数据。
        /// </summary>
        private OSDData _osdData;

        /// <summary>
        /// OSD控制。
        /// </summary>
        private readonly MIOSDControl _osdCtrl;

        /// <summary>
        /// OSD来源视频窗口。
        /// </summary>
        protected VideoWin _videoWinSource;

        public OSDControlTypes OSDControlType;

        /// <summary>
        /// Geometry in pixels of the source window, converted to 0..1 fractions by dividing by
        /// WinWidth/WinHeight when sent.
        /// </summary>
        private double _pointX;
        private double _pointY;
        private double _width;
        private double _height;
        #endregion

        #region 属性

        /// <summary>
        /// 视频OSD来源视频窗口；
        /// </summary>
        public VideoWin VideoWinSource
        {
            set { _videoWinSource = value; }
        }

        /// <summary>
        /// While false, the four geometry setters store and notify but send nothing; ResetWinSize
        /// uses this to change all four values without sending partial shapes.
        /// </summary>
        public bool IsSetOSD
        {
            get { return _isSetOSD; }
            set { _isSetOSD = value; }
        }
        private bool _isSetOSD = true;
        #endregion

        #region 构造函数

        /// <summary>
        /// For Text overlays the geometry stays at zero; for other types it starts from the data's
        /// source rectangle.
        /// </summary>
        public OSDControl(OSDData osdData)
        {
            _osdData = osdData;
            _osdCtrl = _osdData.OSDControl;
            if (osdData.OSDType != OSDTypes.Text)
            {
                PointX = osdData.SourceRect.Left;
                PointY = osdData.SourceRect.Top;
                Width = osdData.SourceRect.Width;
                Height = osdData.SourceRect.Height;
            }
        }

        #endregion

        #region 接口实现

        public double PointX
        {
            get { return _pointX; }
            set
            {
                // Values within double.Epsilon count as unchanged, so reassigning the same value
                // neither resends the shape nor raises a notification.
                if (Math.Abs(_pointX - value) < double.Epsilon) return;
                _pointX = value;
                SetOSD(_isSetOSD);
                NotifyChange();
            }
        }

        public double PointY
        {
            get { return _pointY; }
            set
            {
                if (Math.Abs(_pointY - value) < double.Epsilon) return;
                _pointY = value;
                SetOSD(_isSetOSD);
                NotifyChange();
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                if (Math.Abs(_width - value) < double.Epsilon) return;
                _width = value;
                SetOSD(_isSetOSD);
                NotifyChange();
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (Math.Abs(_height - value) < double.Epsilon) return;
                _height = value;
                SetOSD(_isSetOSD);
                NotifyChange();
            }
        }

        /// <summary>
        /// Selection changes always resend, ignoring IsSetOSD, so the value chosen in SetOSD
        /// follows the new selection state.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();
            SetOSD(true);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Does nothing unless both the flag is set and a source window exists. Curve produces no
        /// object and Text yields null, so for those types nothing is stored or sent.
        /// </summary>
        private void SetOSD(bool isSetOSD)
        {
            if (isSetOSD && _videoWinSource != null)
            {
                object osdObject = null;
                switch (_osdCtrl.OSDType)
                {
                    case OSDTypes.Line:
                        osdObject = SetOSDLine();
                        break;
                    case OSDTypes.Rect:
                        osdObject = SetOSDRect();
                        ExtendSetOSDRect((MOSDRect) osdObject);
                        break;
                    case OSDTypes.Curve:
                        break;
                    case OSDTypes.Text:
                        osdObject = SetOSDText();
                        break;
                }
                if (osdObject != null)
                {
                    // Stored before sending so that ResetWinSize and SetOSDLine can read back the
                    // latest shape.
                    _osdData.OSDObj = osdObject;
                    // The first value is used only while the window's OSD exists, is not in
                    // drawing mode, and this control is selected; otherwise the second value is
                    // used.
                    if (_videoWinSource.OSD != null && !_videoWinSource.OSD.IsDraw && IsSelected)
                        _osdCtrl.SetOSD(osdObject, 42240);
                    else
                        _osdCtrl.SetOSD(osdObject, 255);
                }

            }
        }

        /// <summary>
        /// Reads IsDownToUp from the previously stored object, so OSDObj must already hold an
        /// MOSDLine. Example: PointX 100, Width 200, WinWidth 400 gives X1 0.25, X2 0.75. A
        /// down-to-up line swaps the Y ends, so it runs from the bottom-left to the top-right of
        /// the box.
        /// </summary>
        private MOSDLine SetOSDLine()
        {
            MOSDLine mLine;

            if (((MOSDLine)_osdData.OSDObj).IsDownToUp)
            {
                mLine = new MOSDLine
                {
                    X1 = PointX / _videoWinSource.WinWidth,
                    Y1 = (PointY + Height) / _videoWinSource.WinHeight,
                    X2 = (PointX + Width) / _videoWinSource.WinWidth,
                    Y2 = PointY / _videoWinSource.WinHeight,
                    IsDownToUp = true
                }; 
            }
            else
            {
                mLine = new MOSDLine
                {
                    X1 = PointX / _videoWinSource.WinWidth,
                    Y1 = PointY / _videoWinSource.WinHeight,
                    X2 = (PointX + Width) / _videoWinSource.WinWidth,
                    Y2 = (PointY + Height) / _videoWinSource.WinHeight,
                    IsDownToUp = false
                };
            }
            return mLine;
        }

        /// <summary>
        /// Example: PointX 100, Width 200 in a 400-wide window gives X 0.25, Width 0.5. The result
        /// is passed by reference to OSD.TestMOSDRectBound, which can alter it before it is
        /// returned.
        /// </summary>
        private MOSDRect SetOSDRect()
        {
            var mRect = new MOSDRect
            {
                X = PointX / _videoWinSource.WinWidth,
                Y = PointY / _videoWinSource.WinHeight,
                Width = Width / _videoWinSource.WinWidth,
                Height = Height / _videoWinSource.WinHeight
            };
            OSD.TestMOSDRectBound(ref mRect);
            return mRect;
        }

        private MOSDText SetOSDText()
        {
            return null;
        }

        /// <summary>
        /// Called with the rectangle just built, before it is stored and sent; the base does
        /// nothing.
        /// </summary>
        protected virtual void ExtendSetOSDRect(MOSDRect osdRect)
        {
            
        }

        /// <summary>
        /// Called last in CloseOSD; the base does nothing.
        /// </summary>
        protected virtual void ExtendCloseOSD()
        {

        }

        #endregion

        #region 成员方法

        /// <summary>
        /// 关闭OSD。
        /// </summary>
        public void CloseOSD()
        {
            // Closes the device overlay first, then removes this control from the source window's
            // OSD list, then runs the subclass hook. The source window and its OSD must be
            // non-null.
            _osdCtrl.CloseOSD();
            _videoWinSource.OSD.ObjectControlS.Remove(this);
            ExtendCloseOSD();
        }

        /// <summary>
        /// 重置窗口大小。
        /// </summary>
        public void ResetWinSize()
        {
            // Rebuilds pixel geometry from the stored normalized object using the current window
            // size; other types are left unchanged.
            switch (_osdCtrl.OSDType)
            {
                case OSDTypes.Line:
                    var mLine = (MOSDLine)_osdData.OSDObj;

                    // Because the flag is restored only after all four assignments, nothing is
                    // sent here; call ResetOSD afterwards to push the shape again.
                    IsSetOSD = false;
                    // Min and Abs make the box independent of the line's direction. Example: X1
                    // 0.75, X2 0.25, WinWidth 400 gives PointX 100, Width 200. SetOSDLine restores
                    // the direction from IsDownToUp.
                    PointX = Math.Min(mLine.X1, mLine.X2) * _videoWinSource.WinWidth;
                    PointY = Math.Min(mLine.Y1, mLine.Y2) * _videoWinSource.WinHeight;
                    Width = Math.Abs(mLine.X2 - mLine.X1) * _videoWinSource.WinWidth;
                    Height = Math.Abs(mLine.Y2 - mLine.Y1) * _videoWinSource.WinHeight;
                    IsSetOSD = true;
                    break;
                case OSDTypes.Rect:
                    var mRect = (MOSDRect) _osdData.OSDObj;

                    IsSetOSD = false;
                    PointX = mRect.X * _videoWinSource.WinWidth;
                    PointY = mRect.Y * _videoWinSource.WinHeight;
                    Width = mRect.Width * _videoWinSource.WinWidth;
                    Height = mRect.Height * _videoWinSource.WinHeight;
                    IsSetOSD = true;
                    break;
                case OSDTypes.Curve:
                    break;
                case OSDTypes.None:
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// 重置OSD。
        /// </summary>
        public void ResetOSD()
        {
            // Sends the current geometry even while IsSetOSD is false.
            SetOSD(true);
        }
        #endregion
    }
}
