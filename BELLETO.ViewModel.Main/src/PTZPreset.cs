/*
 * Represents one camera preset slot and its stored record, using the preset index as the object's
 * handle string. A preset counts as set when its record holds an image path, and that path drives
 * the thumbnail, ConfigedVis and the double-click viewer. Setting a preset captures a snapshot
 * from the parent operator's video window, logs the operation, stores the position on the camera,
 * and then records and saves the image path. Deleting clears the camera preset and the path, while
 * going to a preset only sends a command to the camera.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Toolkit = Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class PTZPreset:ConfigControl
    {
        private readonly MPTZPresetDataAssist _ptzPresetDataA;
        private readonly MPTZPresetData _ptzPresetDataItem;
        private readonly MIPTZControl _ptzCtrl;
        public MPTZPresetData PTZPresetDataItem
        {
            get { return _ptzPresetDataItem;} 
        }

        #region 构造函数
        public PTZPreset(MPTZPresetData mPresetInfo, MPTZPresetDataAssist mPresetInfoA,MIPTZControl ptzControlItem)
        {
            _ptzPresetDataItem = mPresetInfo;
            _ptzPresetDataA = mPresetInfoA;
            _ptzCtrl = ptzControlItem;
            HandleString = mPresetInfo.PreIndex.ToString();
        }

        #endregion

        public int PreIndex
        {
            get { return _ptzPresetDataItem.PreIndex; }
            set {_ptzPresetDataItem.PreIndex = value; }
        }

        public string Name
        {
            get { return _ptzPresetDataItem.Name; }
            // The new name is kept only when NameContains does not report it for this record; the
            // save and the change notification run even when the name was refused, so the view
            // shows the unchanged name.
            set 
            { 
                SetPresetName(value);
                _ptzPresetDataA.SaveData();
                this.NotifyChange();
            }
        }

        private void SetPresetName(string value)
        {
            if (!ConfigHepler.NameContains(_ptzPresetDataA.PTZPresetDataList, _ptzPresetDataItem, value))
                _ptzPresetDataItem.Name = value;
        }

        /// <summary>
        /// Example: index 3 named Gate gives 3_Gate.
        /// </summary>
        public string InfoPrompt
        {
            get { return PreIndex + "_" + Name; }
        }

        public string ImageFilePath
        {
            get {return GlobalMethod.GetConfigFilename(_ptzPresetDataItem.ImagePath); }
        }
        public ImageSource PresetImageSource
        {
            get
            {
                if (string.IsNullOrEmpty(_ptzPresetDataItem.ImagePath))
                    return ResourceCom.GetImageSource("NonePresetIcoSource");
                return GlobalMethod.CreateBitmapImage(ImageFilePath);
            }
        }

        /// <summary>
        /// Collapsed until a snapshot path is recorded, so unset presets are hidden wherever this
        /// is bound; the cruise editor's ExAddCmd uses it to skip them.
        /// </summary>
        public Visibility ConfigedVis
        {
            get
            {
                if (string.IsNullOrEmpty(_ptzPresetDataItem.ImagePath))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Opens the viewer only when a path is set and the file still exists on disk.
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            if (string.IsNullOrEmpty(ImageFilePath) ||!File.Exists(ImageFilePath)) return;
            WindowData data = new WindowData
            {
                WinName = "图片查看",
                DataContext = new ImageExplorerData(ImageFilePath),
                RefStr = "ImageExplorerWin"
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Publish(data);
        }
        #region 操作
        /// <summary>
        /// Counts set attempts on this object and is appended to the snapshot name, so each capture
        /// gets a new file.
        /// </summary>
        private int _setCount;
        protected override void ExAddCommand()
        {
            _setCount ++;
            var parentOri = (PTZPresetOperator) ParentObject;

            // Example: handle enc/1, index 3, name Gate and count 1 give enc_1_3_Gate_1, stored
            // under MonitorManage\PTZPresentInfo\enc_1\enc_1_3_Gate_1.bmp. Slashes become
            // underscores so the handle adds no folder levels.
            string name = string.Format("{0}_{1}_{2}_{3}", parentOri.RelationEncoder.HandleString, PreIndex, Name, _setCount);
            name = name.Replace('/', '_');
            string relaPath = string.Format("MonitorManage\\PTZPresentInfo\\{0}\\{1}.bmp", parentOri.RelationEncoder.HandleString.Replace('/', '_'), name);
            string name2 = GlobalMethod.GetConfigFilename(relaPath);

            // Raises the counter until the full path names no existing file, so an earlier
            // snapshot is not overwritten.
            while (System.IO.File.Exists(name2))
            {
                _setCount ++;
                name = string.Format("{0}_{1}_{2}_{3}", parentOri.RelationEncoder.HandleString, PreIndex, Name, _setCount);
                name = name.Replace('/', '_');
                relaPath = string.Format("MonitorManage\\PTZPresentInfo\\{0}\\{1}.bmp", parentOri.RelationEncoder.HandleString.Replace('/', '_'), name);
                name2 = GlobalMethod.GetConfigFilename(relaPath);
            }

            // A failed capture stops here, before anything is logged or sent to the camera.
            if (!parentOri.PTZVideoWin.VideoPlayCtrl.Capture(name2))
            {
                Toolkit.MessageBox.Show("预置位设置抓拍失败！");
                return;
            }

            //监控操作日志
            MAInsertServerOperatorLogInfo info = new MAInsertServerOperatorLogInfo()
            {
                type = 701,
                time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                server = GlobalSDKData.EntityA.HostServer.LoginInfo.ServerIP,

                userName = GlobalSDKData.EntityA.HostServer.LoginInfo.UserName,
                level = GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel,

                opt1 = parentOri.RelationEncoder.EntityItem.ObjName,
                clientType = "5",
                client = GlobalVMData.LocalIPAddress,
            };
            string jsonStr = SerializeCom.JsonSerialize(info, typeof(MAInsertServerOperatorLogInfo));
            GlobalSDKData.ServerLogA.AddServerLog(ServerLogType.Operator, jsonStr);

            // The log entry has already been written at this point; the image path is recorded and
            // saved only if the camera accepts the preset.
            if (!_ptzCtrl.PTZPresetSet(PTZPresetTypes.SET_PRESET, PreIndex))
            {
                Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return; 
            }

            //更新图片文件名
            _ptzPresetDataItem.ImagePath=relaPath;
        
            //保存数据
            _ptzPresetDataA.SaveData();
            this.NotifyChange();
        }
        protected override void ExDelCommand()
        {
            // If the camera refuses the clear, the stored path is kept and the preset still shows
            // as set.
            if (!_ptzCtrl.PTZPresetSet(PTZPresetTypes.CLE_PRESET, PreIndex))
            {
                Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return;
            }

            _ptzPresetDataItem.ImagePath = string.Empty;
            _ptzPresetDataA.SaveData();
            this.NotifyChange();
        }
       
        private ICommand _gotoPresetCmd;
        public ICommand GotoPresetCmd
        {
            get
            {
                return _gotoPresetCmd ?? (_gotoPresetCmd = new DelegateCommand(p => ExGotoPresetCmd()));
            }
        }

        private void ExGotoPresetCmd()
        {
            if (!_ptzCtrl.PTZPresetSet(PTZPresetTypes.GOTO_PRESET, _ptzPresetDataItem.PreIndex))
                Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
        }
        public void OnGotoPreset()
        {
            ExGotoPresetCmd();
        }
        /// <summary>
        /// Sends the same camera command as ExGotoPresetCmd, but shows no message on failure.
        /// </summary>
        public void EventDoGotoPreset()
        {
            if (!_ptzCtrl.PTZPresetSet(PTZPresetTypes.GOTO_PRESET, _ptzPresetDataItem.PreIndex))
            {
                
            }
        }
        #endregion

    }
}
