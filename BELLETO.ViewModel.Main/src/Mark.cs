/*
 * Drives the video window's mark-drawing menus through the OSD it is built with. Checking the mark
 * menu puts the OSD into a drawing mode picked from the checked shape submenu; unchecking it stops
 * drawing and disables the mark-settings menu. Finished drawings come back through OnDrawComplate
 * as Mark-type OSDControls, and the clean and close paths remove them again. A callback handed to
 * the OSD in the constructor keeps the clean menu enabled only while a Mark control exists. Each
 * command is built on first access and then reused.
 */
using System.Windows.Input;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class Mark
    {
        private readonly OSD _relationOSD;
        private readonly VideoWin _relationVideoWin;

        private ICommand _markCmd;
        private ICommand _markcleanCmd;
        private ICommand _marksetCmd;

        public Mark(OSD osd)
        {
            _relationOSD = osd;
            // Cached once, so later code reaches the menus through the OSD's video window as it
            // was at construction.
            _relationVideoWin = osd.RelationVideoWin;
            // Passes RelationOSDObjectControlSChanged to the OSD so the clean menu's enabled state
            // can follow changes to its controls.
            _relationOSD.RealColChanged(RelationOSDObjectControlSChanged);
        }

        public ICommand MarkCmd
        {
            get { return _markCmd ?? (_markCmd = new DelegateCommand(param => ExMarkCmd())); }
        }
        private void ExMarkCmd()
        {
            if (_relationVideoWin.MenuDatasManage.MarkMenu.IsChecked)
            {
                // Unchecks the 3D PTZ menu and closes the zoom window before drawing is turned on.
                SetRelateMenu();

                // The first checked shape wins, in the order line, rect, round, text; if none is
                // checked, OSDUseType keeps its previous value.
                if (_relationVideoWin.MenuDatasManage.LineMarkMenu.IsChecked) _relationOSD.OSDUseType = OSDUseTypes.MarkLine;
                else if (_relationVideoWin.MenuDatasManage.RectMarkMenu.IsChecked) _relationOSD.OSDUseType = OSDUseTypes.MarkRect;
                else if (_relationVideoWin.MenuDatasManage.RoundMarkMenu.IsChecked) _relationOSD.OSDUseType = OSDUseTypes.MarkRound;
                else if (_relationVideoWin.MenuDatasManage.TextMarkMenu.IsChecked) _relationOSD.OSDUseType = OSDUseTypes.MarkText;

                _relationVideoWin.MenuDatasManage.MarkSetMenu.IsEnabled = true;

                _relationOSD.IsDraw = true;
                _relationOSD.IsShowDesign = true;
            }
            else
            {
                // Leaving mark mode stops drawing and both unchecks and disables the settings
                // menu, so it cannot stay active on its own.
                _relationOSD.IsDraw = false;
                _relationOSD.IsShowDesign = false;
                _relationVideoWin.MenuDatasManage.MarkSetMenu.IsChecked = false;
                _relationVideoWin.MenuDatasManage.MarkSetMenu.IsEnabled = false;
            }
        }

        public ICommand MarkCleanCmd
        {
            get { return _markcleanCmd ?? (_markcleanCmd = new DelegateCommand(param => ExMarkCleanCmd())); }
        }
        private void ExMarkCleanCmd()
        {
            // Removes the Mark controls first; if mark mode is still on, drawing is switched back
            // on so the user can keep marking.
            _relationOSD.CleanOSD(OSDControlTypes.Mark);

            if (_relationVideoWin.MenuDatasManage.MarkMenu.IsChecked)
            {
                _relationVideoWin.MenuDatasManage.MarkSetMenu.IsChecked = false;
                _relationOSD.IsDraw = true;
                _relationOSD.IsShowDesign = true;
            }
        }

        public ICommand MarkSetCmd
        {
            get { return _marksetCmd ?? (_marksetCmd = new DelegateCommand(param => ExMarkSetCmd())); }
        }
        private void ExMarkSetCmd()
        {
            // When unchecked, drawing is re-enabled through the video window's OSD rather than the
            // cached one.
            if (_relationVideoWin.MenuDatasManage.MarkSetMenu.IsChecked) _relationOSD.SetOSDSet();
            else _relationVideoWin.OSD.IsDraw = true;
        }

        private void SetRelateMenu()
        {
            if (_relationVideoWin.MenuDatasManage.PTZ3DMenu != null) _relationVideoWin.MenuDatasManage.PTZ3DMenu.IsChecked = false;
            if (_relationVideoWin.DGZoom != null) _relationVideoWin.DGZoom.CloseDGZoomWin();
        }

        private void RelationOSDObjectControlSChanged(ObjectControl sender)
        {
            bool isHave = false;
            // Scans every control with no early exit; an empty list leaves isHave false, which
            // disables the clean menu.
            foreach (OSDControl control in _relationOSD.ObjectControlS)
            {
                if (control.OSDControlType == OSDControlTypes.Mark) isHave = true;
            }

            _relationVideoWin.MenuDatasManage.MarkCleanMenu.IsEnabled = isHave;
        }

        public void OnDrawComplate(OSDData osdData)
        {
            // The new control is tied to this video window, added to the list, then made current.
            OSDControl control = new OSDControl(osdData) { VideoWinSource = _relationVideoWin, OSDControlType = OSDControlTypes.Mark };
            _relationVideoWin.OSD.ObjectControlS.Add(control);
            _relationVideoWin.OSD.CurrentObject = control;
        }

        public void CloseMark()
        {
            // Resets the menus and clears the marks, but leaves IsDraw and IsShowDesign unchanged.
            _relationVideoWin.MenuDatasManage.MarkMenu.IsChecked = false;
            _relationVideoWin.MenuDatasManage.MarkSetMenu.IsChecked = false;
            _relationVideoWin.MenuDatasManage.MarkSetMenu.IsEnabled = false;

            _relationOSD.CleanOSD(OSDControlTypes.Mark);
        }
    }
}
