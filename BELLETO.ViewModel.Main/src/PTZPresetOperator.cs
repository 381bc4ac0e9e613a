/*
 * Builds the list of PTZ presets for one encoder from a PresentInfo.xml path keyed by the
 * encoder's handle, and adds 98 default presets when the stored list is empty. Opening the config
 * window creates a second operator, which must first open a live video window of its own. Closing
 * that window closes the video and notifies back; the original operator then takes over the
 * window's data, saves it and rebuilds its list. The clean command deletes the selected preset
 * through that preset's own delete command.
 */
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using System.Linq;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// PTZ预置位控制器
    /// </summary>
    public class PTZPresetOperator : ConfigControl
    {
        /// <summary>
        /// PTZ预置数据
        /// </summary>
        private MPTZPresetDataAssist _ptzPresetDataA;

        /// <summary>
        /// PTZ 窗口操作接口
        /// </summary>
        private readonly MIPTZControl _ptzCtrl;
        /// <summary>
        /// 编码器实体
        /// </summary>
        private readonly Entity _relationEncoder;

        /// <summary>
        /// This is set by CreateVideoWin; WinClosed needs it to be set.
        /// </summary>
        private VideoWin _ptzVideoWin;
        public MIPTZControl PTZCtrl
        {
            get { return _ptzCtrl; }
        }
        public Entity RelationEncoder
        {
            get { return _relationEncoder; }
        }
        /// <summary>
        /// PTZ预置位控制器
        /// </summary>
        /// <param name="encoder">编码器实体</param>
        public PTZPresetOperator(Entity encoder)
        {
            _relationEncoder = encoder;
            _ptzCtrl = _relationEncoder.EntityItem.EncoderCtrl.PTZCtrl;
		    // The handle is turned into a folder name the same way as for the cruise data, so both
		    // files share a folder for each encoder.
		    var filePath = string.Format("MonitorManage\\PTZPresentInfo\\{0}\\PresentInfo.xml", encoder.HandleString.Replace('/', '_'));
            filePath = GlobalMethod.GetConfigFilename(filePath);
            _ptzPresetDataA = new MPTZPresetDataAssist(filePath);
            InitData();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            base.ObjectControlS.Clear();
            _currentObject = null;
            // Default presets get PreIndex 1 through 98 (i < 99) and the names "预置位1" to "预置位98".
            // Each one is added to both the data list and the visible list, so the assist holds
            // them even before they are saved.
            if (_ptzPresetDataA.PTZPresetDataList.Count == 0)
            {
                //初始化PTZ预置位
                for (int i = 1; i < 99; i++)
                {
                    var presetData = new MPTZPresetData();
                    presetData.PreIndex = i;
                    presetData.Name = string.Format("预置位" + i);
                    var ptzPreset = new PTZPreset(presetData, _ptzPresetDataA, _ptzCtrl)
                                        {
                                            ParentObject = this
                                        };
                    _ptzPresetDataA.PTZPresetDataList.Add(presetData);
                    base.ObjectControlS.Add(ptzPreset);

                }
            }
            else
            {
                //将PTZ预置数据转化成可视对象
                var items = _ptzPresetDataA.PTZPresetDataList.Select(pInfo =>
                    new PTZPreset(pInfo, _ptzPresetDataA, _ptzCtrl) { ParentObject = this });
                foreach (var ptz in items)
                {
                    base.ObjectControlS.Add(ptz);
                    // The first preset whose ConfigedVis is Visible becomes the selection. If none
                    // is Visible, nothing is selected; the default-seeding branch never selects
                    // anything.
                    if (_currentObject == null && ptz.ConfigedVis == Visibility.Visible) _currentObject = ptz;

                }
            }
        }
        public VideoWin PTZVideoWin
        {
            get { return _ptzVideoWin; }
            set {  _ptzVideoWin = value; }
        }
        public override void EditObjectNotified(object sender, System.EventArgs e)
        {
            // The sender must be the window's PTZPresetOperator. Its assist is taken over and
            // saved before the list is rebuilt, so the file and the list match what the window
            // left.
            var ptzPresetOpe = (PTZPresetOperator) sender;
            _ptzPresetDataA = ptzPresetOpe._ptzPresetDataA;
            _ptzPresetDataA.SaveData();
            InitData();
            base.EditObjectNotified(sender, e);
        }
        #region 创建配置窗口

        /// <summary>
        /// 创建配置窗体打开命令
        /// </summary>
        private ICommand _openConfigWinCmd;
        /// <summary>
        /// 打开配置窗体命令
        /// </summary>
        public ICommand OpenConfigWinCmd
        {
            get
            {
                // The command is created on first access and reused after that.
                return _openConfigWinCmd ?? (_openConfigWinCmd =
                           new DelegateCommand(p => ExOpenConfigWinCmd()));
            }
        }

        /// <summary>
        /// 执行打开配置窗体命令
        /// </summary>
        private void ExOpenConfigWinCmd()
        {
            PTZPresetOperator ptzPresetOpe = new PTZPresetOperator(_relationEncoder);
            // The subscription is made before the video check; the window is only published if
            // CreateVideoWin succeeds.
            ptzPresetOpe.ObjectNotified += EditObjectNotified;

            if (!ptzPresetOpe.CreateVideoWin())
            {
                return;
            }

            WindowData windowData = new WindowData
            {
                WinName = "预置位配置",
                RefStr = "PTZPresetConfigCtl",
                DataContext = ptzPresetOpe,
                IsWin32 = true

            };
            
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }




        #endregion
        /// <summary>
        /// 创建VideoWin窗口
        /// </summary>
        /// <returns></returns>
        protected bool CreateVideoWin()
        {
            // A VideoWin is created on every call. It is opened only if TestPlayRealTime passes;
            // otherwise the error message is shown and false is returned, so no config window
            // opens.
            _ptzVideoWin = new VideoWin();
            if (_relationEncoder.EntityItem.EncoderCtrl.TestPlayRealTime())
            {
                _ptzVideoWin.OpenVideoWin(_relationEncoder, VideoWinUseTypes.SimpleRT);
                return true;
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
                return false;
            }
        }

        /// <summary>
        /// 返回关闭视频窗口
        /// </summary>
        private ICommand _cleanCmd;
        public ICommand CleanCmd
        {
            get
            {
                return _cleanCmd ?? (_cleanCmd =
                           new DelegateCommand(p => ExCleanCmd()));
            }
        }

        private void ExCleanCmd()
        {
            var preset = _currentObject as PTZPreset;
            // The preset's DelCommand is run with a null parameter. With nothing selected this
            // does nothing.
            if (preset != null) preset.DelCommand.Execute(null);
        }

        public override void WinClosed()
        {
            //关闭局部视频窗口
            _ptzVideoWin.CloseVideoWin();
            // Raises ObjectNotified, which lets the operator that opened this window save and
            // reload the presets.
            OnObjectNotified();

        }

    }

}
