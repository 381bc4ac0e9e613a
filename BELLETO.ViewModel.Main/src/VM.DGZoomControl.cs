/*
 * Extends the OSD rectangle handling so that each rectangle pushed to the device is also passed to
 * the zoom control. Closing the overlay additionally closes the zoom and resets the zoom video
 * window's modes.
 */
using BELLETO.Model.ISDK;
using WPFCtl.Complex;

namespace BELLETO.ViewModel.Main
{
    public class DGZoomControl : OSDControl
    {

        #region 字段与属性

        /// <summary>
        /// Zoom device control received in the constructor; it receives each normalized rectangle
        /// and is closed in ExtendCloseOSD.
        /// </summary>
        private readonly MIDGZoomControl _dgZoomCtrl;

        public MIDGZoomControl DGZoomCtrl
        {
            get { return _dgZoomCtrl; }
        }

        /// <summary>
        /// Window showing the zoomed image; it must be assigned before the overlay is closed,
        /// because ExtendCloseOSD dereferences it.
        /// </summary>
        private VideoWin _dgZoomVideoWin;

        public VideoWin DGZoomVideoWin
        {
            get { return _dgZoomVideoWin; }
            set { _dgZoomVideoWin = value; }
        }
        #endregion

        #region 构造函数

        public DGZoomControl(MIDGZoomControl dgZoomControl, OSDData osdData)
            : base(osdData)
        {
            _dgZoomCtrl = dgZoomControl;
        }
        #endregion

        #region 重载成员方法
        /// <summary>
        /// Runs only for Rect overlays, after the base class has normalized and bounds-checked the
        /// rectangle, so the zoom gets the same values as the overlay.
        /// </summary>
        protected override void ExtendSetOSDRect(MOSDRect osdRect)
        {
            _dgZoomCtrl.SetDGZoom(osdRect);
        }

        protected override void ExtendCloseOSD()
        {
            // If the zoom is shown in a window other than the OSD source, that window is released
            // (use type Empty, Normal mode); if it is the same window, only its DG mode is reset.
            if (_dgZoomVideoWin != _videoWinSource)
            {
                _dgZoomVideoWin.VideoWinUseType = VideoWinUseTypes.Empty;
                _dgZoomVideoWin.WinMode = Win32ControlModes.Normal;
            }
            else
            {
                _dgZoomVideoWin.DGWinMode = Win32ControlModes.Normal;
            }
            _dgZoomCtrl.CloseDGZoom();
        }
        #endregion


    }
}
