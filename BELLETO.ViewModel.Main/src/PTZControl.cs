/*
 * Wraps an MIPTZControl for data binding. Speed properties pass straight through to it, and
 * commands turn string or integer parameters into pan-tilt-zoom calls on it. Calls that report
 * failure show the message from ErrorMsgCom, except the zoom stop calls, whose result is ignored.
 * Zoom pulses block the calling thread, and any manual move clears the local auto-cruise flag.
 */
using System;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;

using System.Threading;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    #region PTZControl

    /// <summary>
    /// 云台控制类。
    /// </summary>
    public class PTZControl : ViewModelBase
    {
        protected MIPTZControl _ptzCtrl;

        public PTZControl(MIPTZControl item)
        {
            _ptzCtrl = item;
        }

        #region 键值转换

        /// <summary>
        /// No local copy is kept; the value lives in the wrapped control, and NotifyChange only
        /// refreshes the binding.
        /// </summary>
        public int PTZSpeed
        {
            get { return _ptzCtrl.PTZSpeed; }
            set
            {
                _ptzCtrl.PTZSpeed = value;
                NotifyChange();
            }
        }

        public int PTZSpeedMax
        {
            get { return _ptzCtrl.PTZSpeedMax; }
            set
            {
                _ptzCtrl.PTZSpeedMax = value;
                NotifyChange();
            }
        }
        #endregion

        #region 控制命令

        private ICommand _ptzCommand;
        public ICommand PTZCommand
        {
            get
            {
                return _ptzCommand ?? (_ptzCommand = new DelegateCommand(ExPTZCommand));
            }
        }

        private void ExPTZCommand(object sender)
        {
            // The parameter is "type#flag"; for example, "ZOOM_IN#true" gives
            // PTZControlTypes.ZOOM_IN with true. A missing '#', a name not in the enum or a flag
            // other than true/false throws here.
            var strs = ((string)sender).Split(new[] { '#' });
            var ptType = (PTZControlTypes)Enum.Parse(typeof(PTZControlTypes), strs[0]);
            var operatorType = Convert.ToBoolean(strs[1]);

            if (!_ptzCtrl.PTZAdjustSet(ptType, operatorType))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
            }

            // The field, not the property, is cleared, so PTZAutoSet is not called; the view just
            // shows auto cruise unchecked after any manual command.
            _isAutoChecked = false;
            NotifyChange();
        }

        #endregion

        #region 自动巡航

        private bool _isAutoChecked;
        public bool IsAutoChecked
        {
            get { return _isAutoChecked; }
            set
            {
                // Every assignment sends PTZAutoSet, even when the value is unchanged, and no
                // change notification is raised here.
                _isAutoChecked = value;

                ExPTZAutoCmd();
            }
        }

        private void ExPTZAutoCmd()
        {
            if (!_ptzCtrl.PTZAutoSet(_isAutoChecked))
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }

        #endregion       

        private ICommand _ptzZoomCmd;
        public ICommand PTZZoomCmd
        {
            get
            {
                return _ptzZoomCmd ?? (_ptzZoomCmd = new DelegateCommand(ExPTZZoomCmd));
            }
        }

        private void ExPTZZoomCmd(object sender)
        {
            // The sign picks the direction: -1 zooms out, while 0 or any positive number zooms in.
            // Each is a 500 ms pulse: start, wait on the calling thread, then stop.
            if ((int)sender < 0)
            {
                if (!_ptzCtrl.PTZAdjustSet(PTZControlTypes.ZOOM_OUT, true))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                    // If starting fails, the stop call is skipped; the stop call's own result is
                    // not checked.
                    return;
                }

                //此处要注意进入不同界面不同处理方法
                Thread.Sleep(500);
                _ptzCtrl.PTZAdjustSet(PTZControlTypes.ZOOM_OUT, false);

            }
            else
            {
                if (!_ptzCtrl.PTZAdjustSet(PTZControlTypes.ZOOM_IN, true))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                    return;
                }

                //此处要注意进入不同界面不同处理方法
                Thread.Sleep(500);
                _ptzCtrl.PTZAdjustSet(PTZControlTypes.ZOOM_IN, false);
            }
        }

        #region PTZControlBy3D 3D云台控制

        /// <summary>
        /// 3D云台控制
        /// </summary>
        /// <param name="isZoomIn">放大标志位</param>
        /// <param name="osdRect">当前点位的坐标</param>
        public void PTZControlBy3D(bool isZoomIn, MOSDRect osdRect)
        {
            // isZoomIn true sends PTZZoom and false sends PTZOut for the given rectangle; the
            // overload below always sends PTZZoom.
            if (!_ptzCtrl.PTZ3DSet(isZoomIn ? PTZ3DTypes.PTZZoom : PTZ3DTypes.PTZOut, osdRect))
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }

        public void PTZControlBy3D(MOSDRect osdRect)
        {
            if (!_ptzCtrl.PTZ3DSet(PTZ3DTypes.PTZZoom, osdRect))
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }

        /// <summary>
        /// The position is passed on unchanged as a string, in whatever format PTZPointSet accepts.
        /// </summary>
        public void PTZControlByPoint(string osdRect)
        {
            if (!_ptzCtrl.PTZPointSet(osdRect))
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }

        public void TargetTracking(PTZ3DTypes type, MOSDRect osdRect)
        {
            // Like PTZControlBy3D, but the caller chooses the 3D type.
            if (!_ptzCtrl.PTZ3DSet(type, osdRect))
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }

        #endregion
    }
    #endregion
}
