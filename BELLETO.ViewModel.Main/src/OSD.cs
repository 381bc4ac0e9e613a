/*
 * Manages the drawing overlay of one video window. While the user drags, the view sends DrawPoints
 * in window pixels through DrawingCmd, then sends DrawComplateCmd on release. Both commands
 * convert the pixels to coordinates relative to the window (0 to 1) and ask the model MIOSD to
 * draw. OSDUseType states the purpose, and DrawOSDType derives the shape from it. On completion
 * the result goes to its owner by purpose: zoom rectangles to VideoWin.DGZoom, marks to Mark, and
 * 3D or point clicks to the PTZ control. _mOSDControl holds the preview, which is closed on every
 * new drag event and released at the end of completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 绘制过程中起始结束坐标点
    /// </summary>
    public struct DrawPoints
    {
        /// <summary>
        /// Start and end of the drag, in pixels of the video window.
        /// </summary>
        public Point Point1;
        public Point Point2;
        public DrawPoints(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
    }
    /// <summary>
    /// 视频窗体插件信息
    /// </summary>
    public class OSD : ObjectControl
    {
        private readonly MIOSD _osdItemItem;
        private readonly VideoWin _relationVideoWin;

        /// <summary>
        /// 当前OSD叠加，所属模型API中的正对窗口
        /// </summary>
        public VideoWin RelationVideoWin
        {
            get { return _relationVideoWin; }
        }

        /// <summary>
        /// Only one of the two text operators is created, depending on the window's play type.
        /// CloseOSD unsubscribes and disposes whichever exists.
        /// </summary>
        private OSDTextOperator _osdTextRealTimeOper;
        private OSDTextOperator _osdTextPlaybackOper;
        private readonly Mark _videoMark;

        public Mark VideoMark
        {
            get { return _videoMark; }
        }


        /// <summary>
        /// Play types other than RealTime and Playback subscribe to no text event. The Mark is
        /// built last because it takes this OSD.
        /// </summary>
        public OSD(MIOSD osdControl, VideoWin relatedVideoWin)
        {
            _osdItemItem = osdControl;
            _relationVideoWin = relatedVideoWin;
            if (relatedVideoWin.VideoPlayType == VideoPlayTypes.RealTime)
            {
                _osdTextRealTimeOper = new OSDTextOperator(osdControl, relatedVideoWin);
                GlobalManager.EventAggreator.GetEvent<OSDTextRealTimeChangeEvent>().Subscribe(_osdTextRealTimeOper.OnNotity);
            }
            else if (relatedVideoWin.VideoPlayType == VideoPlayTypes.Playback)
            {
                _osdTextPlaybackOper = new OSDTextOperator(osdControl, relatedVideoWin);
                GlobalManager.EventAggreator.GetEvent<OSDTextPlaybackChangeEvent>().Subscribe(_osdTextPlaybackOper.OnNotity);
            }
            _videoMark = new Mark(this);
        }

        private OSDUseTypes _osdUseType;
        public OSDUseTypes OSDUseType
        {
            get { return _osdUseType; }
            set
            {
                _osdUseType = value;
                // The change notice is raised for DrawOSDType rather than this property, so a view
                // bound to DrawOSDType re-reads its getter and refreshes _drawOSDType.
                NotifyChange("DrawOSDType");
            }
        }
        private bool _isDraw;
        public bool IsDraw
        {
            get { return _isDraw; }
            set
            {
                // Every existing control is reset before the change notice goes out.
                _isDraw = value;
                SetSelectedStatus();
                NotifyChange();
            }
        }

        private OSDTypes _drawOSDType;
        /// <summary>
        /// 当前绘制的OSD类型
        /// 理论上，当前绘制的OSD与已经绘制OSD的类型是对应的
        /// </summary>
        public OSDTypes DrawOSDType
        {
            // The flags are tested in a fixed order, so the first match wins; for example
            // DigitalRect yields Rect. If no flag matches, the previous value is returned. The
            // commands read the stored _drawOSDType, not this getter.
            get
            {
                if ((_osdUseType & OSDUseTypes.MarkLine) == OSDUseTypes.MarkLine)
                    _drawOSDType = OSDTypes.Line;
                else if ((_osdUseType & (OSDUseTypes.DigitalRect | OSDUseTypes.PTZ3DRect|OSDUseTypes.MarkRect)) != 0)
                    _drawOSDType = OSDTypes.Rect;
                else if ((_osdUseType & OSDUseTypes.MarkRound) == OSDUseTypes.MarkRound)
                    _drawOSDType = OSDTypes.Round;
                else if ((_osdUseType & OSDUseTypes.MarkText) == OSDUseTypes.MarkText)
                    _drawOSDType = OSDTypes.Text;
                else if ((_osdUseType & OSDUseTypes.InterestPoint) == OSDUseTypes.InterestPoint)
                    _drawOSDType = OSDTypes.Point;
                return _drawOSDType;
            }
        }
        private bool _isShowDesign;
        public bool IsShowDesign
        {
            get { return _isShowDesign; }
            set
            {
                _isShowDesign = value;
                NotifyChange();
            }
        }
        private const OSDUseTypes _rectType = OSDUseTypes.DigitalRect | OSDUseTypes.PTZ3DRect|OSDUseTypes.MarkRect;
        private const OSDUseTypes _lineType = OSDUseTypes.MarkLine;
        private const OSDUseTypes _roundType = OSDUseTypes.MarkRound;
        private const OSDUseTypes _textType = OSDUseTypes.MarkText;
        private const OSDUseTypes _pointType = OSDUseTypes.InterestPoint;
        /// <summary>
        /// Control drawn by the model for the current drag. It is closed and replaced on every drag
        /// event.
        /// </summary>
        private MIOSDControl _mOSDControl;

        private ICommand _drawingCmd;

        public ICommand DrawingCmd
        {
            get { return _drawingCmd ?? (_drawingCmd = new DelegateCommand(ExDrawingCmd)); }
            set { _drawingCmd = value; }
        }

        /// <summary>
        /// Live preview while dragging: the previous preview is closed before a new one is drawn.
        /// </summary>
        private void ExDrawingCmd(object obj)
        {
            if (_mOSDControl != null)
                _mOSDControl.CloseOSD();
            DrawPoints drawPoints = (DrawPoints)obj;
            //窗口大小
            Rect sourceRect = new Rect(new Point(0, 0), new Size(_relationVideoWin.WinWidth, _relationVideoWin.WinHeight));
            //拖动的绘制构成的矩形大小
            Rect destRect = new Rect(drawPoints.Point1, drawPoints.Point2);
            // Rect normalises the two points, so width and height are never negative. A purely
            // horizontal or vertical drag gives a zero side and draws nothing.
            if (Math.Abs(destRect.Height - 0) < double.Epsilon || Math.Abs(destRect.Width - 0) < double.Epsilon) return;
            object osdObject=null;
            OSDTypes type = _drawOSDType;
            switch(_drawOSDType)
            {
                case OSDTypes.Line:
                    osdObject = GetOSDLineByPoint(drawPoints, sourceRect);
                    break;
                case OSDTypes.Rect:
                    osdObject = GetOSDRectByRect(destRect, sourceRect);
                    break;
                case OSDTypes.Round:
                    break;
                case OSDTypes.Text:
                    // Text is previewed as a plain rectangle; the text itself is configured only
                    // on completion.
                    type = OSDTypes.Rect;
                    osdObject = GetOSDRectByRect(destRect, sourceRect);
                    break;
            }
            if (osdObject != null)
                _mOSDControl = _osdItemItem.DrawOSD(osdObject, type);
            // Reports the model's last error when no control is held after the draw attempt.
            if(_mOSDControl==null)
                GlobalMethod.SetModelErrorInfo();
        }

        private ICommand _drawComplateCmd;

        public ICommand DrawComplateCmd
        {
            get { return _drawComplateCmd ?? (_drawComplateCmd = new DelegateCommand(ExDrawComplateCmd)); }
            set { _drawComplateCmd = value; }
        }

        private void ExDrawComplateCmd(object obj)
        {
            if (_mOSDControl != null)
                _mOSDControl.CloseOSD();
            DrawPoints drawPoints = (DrawPoints)obj;
            //窗口大小
            Rect sourceRect = new Rect(new Point(0, 0), new Size(_relationVideoWin.WinWidth, _relationVideoWin.WinHeight));
            //拖动的绘制构成的矩形大小
            Rect destRect = new Rect(drawPoints.Point1, drawPoints.Point2);
            // Here SourceRect is the dragged rectangle and WinRect is the whole window, the
            // reverse of the local variable names.
            OSDData isdkData = new OSDData
            {
                Points = drawPoints,
                SourceRect = destRect,
                WinRect = sourceRect,
                OSDType = _drawOSDType
            };
            switch (_drawOSDType)
            {
                case OSDTypes.Line:
                    if (Math.Abs(destRect.Height - 0) < double.Epsilon || Math.Abs(destRect.Width - 0) < double.Epsilon) return;
                    MOSDLine osdLine = GetOSDLineByPoint(drawPoints, sourceRect);
                    isdkData.OSDObj = osdLine;
                    // Only the MarkLine purpose turns a finished line into a mark.
                    switch (_osdUseType)
                    {
                        case OSDUseTypes.MarkLine:
                            _mOSDControl = _osdItemItem.DrawOSD(osdLine, _drawOSDType);
                            isdkData.OSDControl = _mOSDControl;
                            VideoMark.OnDrawComplate(isdkData);
                            break;
                    }
                    break;
                case OSDTypes.Rect:
                    MOSDRect osdRect = GetOSDRectByRect(destRect, sourceRect);
                    isdkData.OSDObj = osdRect;
                    switch (_osdUseType)
                    {
                        // The drawn control is handed to DGZoom.OnDrawComplate, which wraps it as
                        // a zoom control.
                        case OSDUseTypes.DigitalRect:
                            if (Math.Abs(destRect.Height - 0) < double.Epsilon || Math.Abs(destRect.Width - 0) < double.Epsilon) return;
                            _mOSDControl = _osdItemItem.DrawOSD(osdRect, _drawOSDType);
                            isdkData.OSDControl = _mOSDControl;
                            _relationVideoWin.DGZoom.OnDrawComplate(isdkData);
                            break;
                        // A zero-size rectangle is not rejected here, because a plain click is a
                        // valid 3D positioning request.
                        case OSDUseTypes.PTZ3DRect:
                            bool isClick = false;
                            if (OSDUseType == OSDUseTypes.PTZ3DRect)
                            {
                                // Both sides must be zero to count as a click; a drag with only
                                // one zero side is treated as a drag.
                                if (Math.Abs(destRect.Height - 0) < double.Epsilon && Math.Abs(destRect.Width - 0) < double.Epsilon) isClick = true;
                            }
                            if (isClick)
                                _relationVideoWin.VideoPlayCtrl.RelationEncoder.EncoderCtrl.PTZControl.PTZControlBy3D(osdRect);
                            else
                            {
                                // True when the drag ran left to right; passed along so the PTZ
                                // call can tell the drag direction.
                                bool isCenterXBigger = drawPoints.Point1.X < drawPoints.Point2.X;
                                _relationVideoWin.VideoPlayCtrl.RelationEncoder.EncoderCtrl.PTZControl.PTZControlBy3D(isCenterXBigger, osdRect);
                            }
                            break;
                        case OSDUseTypes.MarkRect:
                            if (Math.Abs(destRect.Height - 0) < double.Epsilon || Math.Abs(destRect.Width - 0) < double.Epsilon) return;
                            _mOSDControl = _osdItemItem.DrawOSD(osdRect, _drawOSDType);
                            isdkData.OSDControl = _mOSDControl;
                            VideoMark.OnDrawComplate(isdkData);
                            break;
                    }
                    break;
                case OSDTypes.Round:
                    break;
                case OSDTypes.Text:
                    if (Math.Abs(destRect.Height - 0) < double.Epsilon || Math.Abs(destRect.Width - 0) < double.Epsilon) return;
                    // The configuration dialog gets the drag data. IsConfigSucceed is read as soon
                    // as Publish returns, so only a result set during the publish counts.
                    OSDTextMark osdText = new OSDTextMark(isdkData);
                    WindowData wData = new WindowData
                    {
                        WinName = "文字标注配置",
                        RefStr = "AddOSDTextMarkCtl",
                        DataContext = osdText
                    };
                    GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(wData);
                    if (osdText.IsConfigSucceed)
                    {
                        // The configured text item is drawn in place of the rectangle and replaces
                        // OSDObj before the mark is recorded.
                        _mOSDControl = _osdItemItem.DrawOSD(osdText.OSDTextItem, _drawOSDType);
                        isdkData.OSDControl = _mOSDControl;
                        isdkData.OSDObj = osdText.OSDTextItem;
                        VideoMark.OnDrawComplate(isdkData);
                    }
                    break;
                case OSDTypes.Point:
                    // Sends the top-left of the normalised rectangle in window pixels, not
                    // relative values; for a click both points are equal.
                    string clickPoint = destRect.X + "," + destRect.Y;
                    _relationVideoWin.VideoPlayCtrl.RelationEncoder.EncoderCtrl.PTZControl.PTZControlByPoint(clickPoint);
                    break;
            }
            // Hands the finished control over to its owner, so the next drag event no longer
            // closes it as a preview.
            _mOSDControl = null;
        }

        /// <summary>
        /// Example: window 400x300, drag (100,200) to (300,50) gives X1 0.25, Y1 about 0.667, X2
        /// 0.75, Y2 about 0.167. Since X grows and Y shrinks, IsDownToUp is true; screen Y grows
        /// downward, so the line rises.
        /// </summary>
        private static MOSDLine GetOSDLineByPoint(DrawPoints points, Rect win)
        {
            MOSDLine osdLine = new MOSDLine
            {
                X1 = points.Point1.X / win.Width,
                Y1 = points.Point1.Y / win.Height,
                X2 = points.Point2.X / win.Width,
                Y2 = points.Point2.Y / win.Height
            };
            if (points.Point1.X < points.Point2.X)
            {
                osdLine.IsDownToUp = points.Point1.Y > points.Point2.Y;
            }
            else
                osdLine.IsDownToUp = points.Point1.Y < points.Point2.Y;
            return osdLine;
        }

        /// <summary>
        /// Example: window 400x300, rectangle Left 300 and Width 200 gives X 0.75 and Width 0.5.
        /// Since 1.25 exceeds 1, the bound check moves X to 0.5 and keeps the width.
        /// </summary>
        private static MOSDRect GetOSDRectByRect(Rect rect, Rect win)
        {
            MOSDRect osdRect = new MOSDRect
            {
                X = rect.Left / win.Width,
                Y = rect.Top / win.Height,
                Width = rect.Width / win.Width,
                Height = rect.Height / win.Height
            };
            TestMOSDRectBound(ref osdRect);
            return osdRect;
        }
        
        /// <summary>
        /// 设置数字放大区域或3D定位区域选中状态
        /// </summary>
        private void SetSelectedStatus()
        {
            // Each element must be an OSDControl, because foreach casts to that type.
            foreach (OSDControl osdCtrl in  ObjectControlS)
            {
                osdCtrl.ResetOSD();
            }
        }

        /// <summary>
        /// Stops drawing and selects the first control for editing. With no controls it only stops
        /// drawing.
        /// </summary>
        public void SetOSDSet()
        {
            _relationVideoWin.OSD.IsDraw = false;
            if (ObjectControlS.Count != 0)
            {
                CurrentObject = ObjectControlS[0] as OSDControl;
            }
        }

        /// <summary>
        /// None closes every control; any other type closes only controls of that type. Drawing and
        /// design display are switched off even when the list is empty.
        /// </summary>
        public void CleanOSD(OSDControlTypes type=OSDControlTypes.None)
        {
            IsDraw = false;
            IsShowDesign = false;
            if (ObjectControlS.Count == 0)
                return;
            // Iterates over a copy, so closing a control may change ObjectControlS without
            // breaking the loop.
            List<OSDControl> allOsDs = ObjectControlS.Cast<OSDControl>().ToList();
            foreach (OSDControl osd in allOsDs)
            {
                if(type==OSDControlTypes.None||osd.OSDControlType==type)
                    osd.CloseOSD();
            }
        }

        public void ResetWinSize()
        {
            // Lets each control recompute its pixel position after the window size changes.
            foreach (OSDControl osdCtrl in ObjectControlS)
            {
                osdCtrl.ResetWinSize();
            }
        }

        /// <summary>
        /// 关闭窗口时OSD做的一些视频窗体关闭的操作
        /// 需订阅相关的OSD文字叠加的事件，不然窗体关闭之后将会有问题
        /// </summary>
        public void CloseOSD()
        {
            // Order: remove all controls, unsubscribe and dispose the text operator, then close
            // any preview. Nulling the operators makes a second call skip them.
            CleanOSD();
            if (_osdTextRealTimeOper != null)
            {
                GlobalManager.EventAggreator.GetEvent<OSDTextRealTimeChangeEvent>().Unsubscribe(_osdTextRealTimeOper.OnNotity);
                _osdTextRealTimeOper.DisposaOSDText();
                _osdTextRealTimeOper = null;
            }
            if (_osdTextPlaybackOper != null)
            {
                GlobalManager.EventAggreator.GetEvent<OSDTextPlaybackChangeEvent>().Unsubscribe(_osdTextPlaybackOper.OnNotity);
                _osdTextPlaybackOper.DisposaOSDText();
                _osdTextPlaybackOper = null;
            }
            if(_mOSDControl!=null)
                _mOSDControl.CloseOSD();
        }
        /// <summary>
        /// Moves an overflowing rectangle back inside the 0 to 1 range by shifting its origin;
        /// width and height stay the same.
        /// </summary>
        public static void TestMOSDRectBound(ref MOSDRect rect)
        {
            //在界面的范围线内，如果出界则强制划入矩形框内
            if (rect.X + rect.Width > 1)
            {
                rect.X = 1 - rect.Width;
            }
            if (rect.Y + rect.Height > 1)
            {
                rect.Y = 1 - rect.Height;
            }
        }
    }
}
