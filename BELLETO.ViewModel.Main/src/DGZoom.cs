/*
 * Drives digital zoom for one video window. Menu commands choose between zooming inside the same
 * window (Self) or into a free sibling window (Other), and put the window's OSD into
 * rectangle-drawing mode. When the user finishes a rectangle, the OSD calls OnDrawComplate. That
 * method asks the model zoom item for a zoom on the target window handle and wraps the result in a
 * DGZoomControl stored in the source window's OSD. Changes to that OSD control list enable or
 * disable the Set and Close menus. Each command reads the related menu item's IsChecked to decide
 * whether it is switching its mode on or off.
 */
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// View model for the digital zoom of the window given in the constructor; one instance per
    /// video window.
    /// </summary>
    public class DGZoom : ViewModelBase
    {
        /// <summary>
        /// Model-side zoom API; ZoomOperator asks it for a new zoom control for each finished
        /// rectangle.
        /// </summary>
        private readonly MIDGZoom _dgZoomItem;
        private readonly VideoWin _relationVideoWin;

        public MIDGZoom DGZoomItem
        {
            get { return _dgZoomItem; }
        }

        /// <summary>
        /// 当前数字放大所属的模型API中的正对窗口
        /// </summary>
        public VideoWin RelationVideoWin
        {
            get { return _relationVideoWin; }
        }

        /// <summary>
        /// Both arguments and videoWin.OSD must be non-null. Registering the collection handler
        /// here makes the Set and Close menus follow the OSD control list from the start.
        /// </summary>
        public DGZoom(MIDGZoom digZoomItem, VideoWin videoWin)
        {
            _dgZoomItem = digZoomItem;
            _relationVideoWin = videoWin;
            _relationVideoWin.OSD.RealColChanged(ObjectControlSCollectionChanged);
        }

        /// <summary>
        /// Set to true directly through the field after a Self zoom; CleanDGZoom resets it to false
        /// through this setter.
        /// </summary>
        private bool _isComplate;
        public bool IsComplate
        {
            get { return _isComplate; }
            set
            {
                _isComplate = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Self, Other or Empty. Chosen by the two mode commands and read by OnDrawComplate and the
        /// collection handler to pick their branch.
        /// </summary>
        private DGZoomTypes _dgZoomType;
        public DGZoomTypes DGZoomType
        {
            get { return _dgZoomType; }
            set
            {
                _dgZoomType = value;
                NotifyChange();
            }
        }

        private ICommand _selfDGZoomCmd;
        public ICommand SelfDGZoomCmd
        {
            get
            {
                return _selfDGZoomCmd ?? (_selfDGZoomCmd = new DelegateCommand(ExSelfDGZoomCmd));
            }
        }

        private void ExSelfDGZoomCmd(object param)
        {
            // Setting DigitalRect first makes the OSD derive a Rect shape and send the finished
            // rectangle back to OnDrawComplate.
            _relationVideoWin.OSD.OSDUseType = OSDUseTypes.DigitalRect;
            if (_relationVideoWin.MenuDatasManage.SelfDGzoomMenu.IsChecked)
            {
                SetRelateMenu();
                // Self and Other exclude each other, so Other's Set menu is also disabled and
                // unchecked and its existing zoom controls are closed.
                if(_relationVideoWin.MenuDatasManage.OtherDGZoomMenu.IsChecked)//如果同时选择了其它数字放大，则先关闭程序
                {
                    _relationVideoWin.MenuDatasManage.OtherDGZoomMenu.IsChecked = false;
                    _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsEnabled = false;
                    _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked = false;
                    CleanDGZoom();
                }

                _dgZoomType = DGZoomTypes.Self;
                // Lets the user start dragging the zoom rectangle at once.
                _relationVideoWin.OSD.IsDraw = true;
                _relationVideoWin.OSD.IsShowDesign = true;
            }
            else
            {
                // Mode switched off: nothing is left to close, so the Close menu is disabled and
                // all zoom controls are removed.
                _relationVideoWin.MenuDatasManage.DGZoomCloseMenu.IsEnabled = false;
                CloseDGZoom();
            }
            NotifyChange();
        }
        private ICommand _otherDGZoomCmd;
        public ICommand OtherDGZoomCmd
        {
            get
            {
                return _otherDGZoomCmd ?? (_otherDGZoomCmd = new DelegateCommand(param => ExOtherDGZoomCmd()));
            }
        }

        /// <summary>
        /// Mirror of ExSelfDGZoomCmd for Other mode. The Set menu is not enabled here;
        /// ObjectControlSCollectionChanged enables it once a zoom control exists.
        /// </summary>
        private void ExOtherDGZoomCmd()
        {
            _relationVideoWin.OSD.OSDUseType = OSDUseTypes.DigitalRect;
            if (_relationVideoWin.MenuDatasManage.OtherDGZoomMenu.IsChecked)
            {
                SetRelateMenu();
                if (_relationVideoWin.MenuDatasManage.SelfDGzoomMenu.IsChecked)
                {
                    _relationVideoWin.MenuDatasManage.SelfDGzoomMenu.IsChecked = false;
                    CleanDGZoom();
                }
                _dgZoomType = DGZoomTypes.Other;
                _relationVideoWin.OSD.IsDraw = true;
                _relationVideoWin.OSD.IsShowDesign = true;
            }
            else
            {
                _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsEnabled = false;
                _relationVideoWin.MenuDatasManage.DGZoomCloseMenu.IsEnabled = false;
                _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked = false;
                CloseDGZoom();
            }
            NotifyChange();
        }

        private ICommand _dgZoomSetSCmd;
        public ICommand DGZoomSetCmd
        {
            get
            {
                return _dgZoomSetSCmd ?? (_dgZoomSetSCmd = new DelegateCommand(param => ExDGZoomSetCmd()));
            }
        }

        /// <summary>
        /// Checked: OSD.SetOSDSet stops drawing and selects the first control for adjusting.
        /// Unchecked: drawing is turned back on.
        /// </summary>
        private void ExDGZoomSetCmd()
        {
            if (_relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked)
                _relationVideoWin.OSD.SetOSDSet();
            else
                _relationVideoWin.OSD.IsDraw = true;
        }
        private ICommand _dgZoomCloseCmd;
        public ICommand DGZoomCloseCmd
        {
            get
            {
                return _dgZoomCloseCmd ?? (_dgZoomCloseCmd = new DelegateCommand(param => ExDigZoomClearCmd()));
            }
        }

        /// <summary>
        /// Removes the zoom controls but keeps the current mode. CleanOSD switches off IsDraw and
        /// IsShowDesign, so both are turned back on afterwards to let a new rectangle be drawn
        /// right away.
        /// </summary>
        private void ExDigZoomClearCmd()
        {
            CleanDGZoom();
            _relationVideoWin.OSD.IsDraw = true;
            _relationVideoWin.OSD.IsShowDesign = true;
            if (_relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked)
                _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked = false;
        }

        /// <summary>
        /// osdData.OSDObj must be an MOSDRect, as set by the OSD's DigitalRect branch. The new
        /// control always lives in the source window's OSD, while the target window gets a back
        /// reference through RelatedDGZoomCtrl.
        /// </summary>
        private void ZoomOperator(VideoWin digVideoWin, int dighwnd, OSDData osdData)
        {
            MOSDRect digRect = (MOSDRect) osdData.OSDObj;
            MIDGZoomControl digZoomCtrl = _dgZoomItem.AddDGZoom(dighwnd, digRect);
            DGZoomControl dgCtrl = new DGZoomControl(digZoomCtrl, osdData)
            {
                VideoWinSource = _relationVideoWin,
                DGZoomVideoWin = digVideoWin,
                OSDControlType =  OSDControlTypes.DGZoom
            };
            _relationVideoWin.OSD.ObjectControlS.Add(dgCtrl);
            digVideoWin.RelatedDGZoomCtrl = dgCtrl;
            _relationVideoWin.OSD.CurrentObject = dgCtrl;
        }

        /// <summary>
        /// Unlike CleanDGZoom, this also resets the mode to Empty.
        /// </summary>
        private void CloseDGZoom()
        {
            _dgZoomType = DGZoomTypes.Empty;
            CleanDGZoom();
        }

        private void CleanDGZoom()
        {
            // Closes only DGZoom-type controls, so other overlays on the window stay. It also
            // switches off drawing and design display.
            _relationVideoWin.OSD.CleanOSD(OSDControlTypes.DGZoom);
            IsComplate = false;
        }

        /// <summary>
        /// Zoom drawing excludes 3D PTZ positioning and marking. PTZ3DMenu may be null, so it is
        /// checked first.
        /// </summary>
        private void SetRelateMenu()
        {
            if (_relationVideoWin.MenuDatasManage.PTZ3DMenu != null)
                _relationVideoWin.MenuDatasManage.PTZ3DMenu.IsChecked = false;
            _relationVideoWin.OSD.VideoMark.CloseMark();
        }

        /// <summary>
        /// An empty list disables Close in every mode. The Set menu is changed only in Other mode.
        /// </summary>
        private void ObjectControlSCollectionChanged(ObjectControl sender)
        {
            if(_relationVideoWin.OSD.ObjectControlS.Count==0)
            {
                if (_dgZoomType == DGZoomTypes.Other)
                    _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsEnabled = false;
                _relationVideoWin.MenuDatasManage.DGZoomCloseMenu.IsEnabled = false;
            }
            else
            {
                if (_dgZoomType == DGZoomTypes.Other)
                    _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsEnabled = true;
                _relationVideoWin.MenuDatasManage.DGZoomCloseMenu.IsEnabled = true;
            }
        }

        /// <summary>
        /// Self: the zoom targets this window's DGZoomHwnd, and drawing stops so only one zoom
        /// rectangle is made. Other: a free window is borrowed from the parent, which must be a
        /// VideoWinOperator.
        /// </summary>
        public void OnDrawComplate(OSDData osdData)
        {
            if (_dgZoomType == DGZoomTypes.Self)
            {
                ZoomOperator(_relationVideoWin, (int)_relationVideoWin.DGZoomHwnd, osdData);
                _relationVideoWin.OSD.IsDraw = false;
                _relationVideoWin.StreamChange();
                // Field set directly; the change notice is raised at the end of the method.
                _isComplate = true;
            }
            else
            {
                VideoWin digVideoWin = ((VideoWinOperator)_relationVideoWin.ParentObject).GetEmptyWin() as VideoWin;
                if (digVideoWin != null)
                {
                    digVideoWin.VideoWinUseType = VideoWinUseTypes.DGZoom;
                    digVideoWin.MenuDatasManage.VideoWinUseType = VideoWinUseTypes.DGZoom;
                    digVideoWin.Name = _relationVideoWin.Name + "数字放大区域";
                    ZoomOperator(digVideoWin, (int)digVideoWin.Hwnd, osdData);
                }
                else
                {
                    // No free window: the rectangle just drawn is closed again and the user is
                    // told to close another window.
                    osdData.OSDControl.CloseOSD();
                    Xceed.Wpf.Toolkit.MessageBox.Show("当前已无空闲窗体，数字放大需手动关闭其它正使用的窗体");
                }
                _relationVideoWin.StreamChange();
            }
            NotifyChange();
        }

        /// <summary>
        /// Returns every zoom menu to its initial state: both mode items unchecked and enabled, Set
        /// and Close disabled.
        /// </summary>
        public void CloseDGZoomWin()
        {
            CleanDGZoom();
            _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsEnabled = false;
            _relationVideoWin.MenuDatasManage.DGZoomSetMenu.IsChecked = false;
            _relationVideoWin.MenuDatasManage.SelfDGzoomMenu.IsChecked = false;
            _relationVideoWin.MenuDatasManage.SelfDGzoomMenu.IsEnabled = true;
            _relationVideoWin.MenuDatasManage.OtherDGZoomMenu.IsChecked = false;
            _relationVideoWin.MenuDatasManage.OtherDGZoomMenu.IsEnabled = true;
            _relationVideoWin.MenuDatasManage.DGZoomCloseMenu.IsEnabled = false;
        }
    }
}
