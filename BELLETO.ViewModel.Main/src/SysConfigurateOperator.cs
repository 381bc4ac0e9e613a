/*
 * Two view models for the system settings. OptionOperator opens the options dialog through the
 * window event and passes OK and Cancel to four sub-operators before the base handling; closing
 * the window runs Cancel. SysConfigOperator, reached through GlobalBinding.SysConfigOper, owns the
 * option and layout operators, keeps the full-screen setting in the parameter store and exposes
 * SDK version data. It also offers the help and about commands, and its AppExit shuts down the
 * download operator if one was created.
 */
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using System.Windows.Input;
using System;
using System.Windows.Threading;
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using System.Diagnostics;
using System.IO;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class OptionOperator : ConfigControl
    {
        #region 成员
        private DetailOperator _detailOper;         //详细设置逻辑
        private SaveDirOperator _saveDirOper;       //保存路径逻辑
        private AdvancedOperator _advancedOper;
        private VideoShareOperator _videoShareOper;
        #endregion

        #region 构造器
        /// <summary>
        /// 构造器
        /// </summary>
        public OptionOperator()
        {
            _detailOper = new DetailOperator();
            _saveDirOper = new SaveDirOperator();
            _advancedOper = new AdvancedOperator();
            _videoShareOper = new VideoShareOperator();
            // The control's command opens the options dialog with this object as its data context.
            _controlCommand = new DelegateCommand((param) => ExOptionConfig());
        }
        #endregion

        #region 属性

        public DetailOperator DetailOper
        {
            get { return _detailOper; }
            set { _detailOper = value; }
        }
        public SaveDirOperator SaveDirOper
        {
            get { return _saveDirOper; }
            set { _saveDirOper = value; }
        }
        public AdvancedOperator AdvancedOper
        {
            get { return _advancedOper; }
            set { _advancedOper = value; }
        }
        public VideoShareOperator VideoShareOper
        {
            get { return _videoShareOper; }
            set { _videoShareOper = value; }
        }
        #endregion

        #region 命令
        /// <summary>
        /// OK按钮命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // Each sub-operator applies its own page first, in this order, and only then does the
            // base class finish the dialog; Cancel below follows the same order.
            _detailOper.OKCommand.Execute(null);
            _saveDirOper.OKCommand.Execute(null);
            _advancedOper.OKCommand.Execute(null);
            _videoShareOper.OKCommand.Execute(null);
            base.ExOKCommand();
        }
        /// <summary>
        /// Cancel按钮命令
        /// </summary>
        protected override void ExCancleCommand()
        {
            _detailOper.CancleCommand.Execute(null);
            _saveDirOper.CancleCommand.Execute(null);
            _advancedOper.CancleCommand.Execute(null);
            _videoShareOper.CancleCommand.Execute(null);
            base.ExCancleCommand();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 窗口关闭
        /// </summary>
        public override void WinClosed()
        {
            //关闭界面使用缓存数据
            this.ExCancleCommand();
            // Running Cancel first makes closing the window discard unapplied edits in every
            // sub-operator, just as pressing Cancel does.
            base.WinClosed();
        }

        /// <summary>
        /// 选项配置
        /// </summary>
        private void ExOptionConfig()
        {
            WindowData data = new WindowData()
            {
                WinName = "选项配置",
                IconSource = ResourceCom.GetImageSource("WinConfigIcoSource"),
                DataContext = this, 
                RefStr = "OptionConfigCtl"
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(data);       
        }
        #endregion
    }

    /// <summary>
    /// 系统配置
    /// </summary>
    public class SysConfigOperator : ViewModelBase
    {
        #region 成员
        private bool? _isFullScreen;
        private readonly OptionOperator _optionOper;      //选项配置
        private readonly LayoutOperator _layoutOper;      //布局功能
        private readonly MIGlobalSDKInfos _sdkInfos;      //系统信息
        private DownloadOperator _downloadOper;
        private OSDTextConfigOperator _osdTextConfigOper;
        private readonly FrameTagOperator _frameTagOper;
        #endregion
        #region 构造器
        /// <summary>
        /// 构造器
        /// </summary>
        public SysConfigOperator()
        {
            _optionOper = new OptionOperator();
            _layoutOper = new LayoutOperator();
            _frameTagOper = new FrameTagOperator();
            // SDK information is taken once at construction; SdkVersion and SdkSVNRange read from
            // this same object.
            _sdkInfos = GlobalSDKData.SDKInfosA;
        }

        #endregion
        #region 属性
        /// <summary>
        /// 主界面显示状态（全屏或非全屏）
        /// </summary>
        public bool IsFullScreen
        {
            get
            {
                // Read once from the parameter store with "true" as the default, then cached; the
                // stored text must parse as a bool or bool.Parse throws.
                if (!_isFullScreen.HasValue)
                    _isFullScreen = bool.Parse(GlobalManager.ParamM["MainWinIsFullScreen", "true"]);
                return _isFullScreen.Value;
            }
            set
            {
                _isFullScreen = value;
                // Saved as "True" or "False", which bool.Parse accepts on the next read.
                GlobalManager.ParamM["MainWinIsFullScreen"] = value.ToString();
                NotifyChange();
            }
        }

        /// <summary>
        /// 选项配置
        /// </summary>
        public OptionOperator OptionOper
        {
            get { return _optionOper; }
        }

        public LayoutOperator LayoutOper
        {
            get { return _layoutOper; }
        }

        public MIGlobalSDKInfos SdkInfos
        {
            get
            {
                return _sdkInfos;
            }
        }
        
        public DownloadOperator DownloadOper
        {
            get { 
                // Created on first use, so AppExit only has to shut it down if this getter has
                // run.
                return _downloadOper ?? (_downloadOper = new DownloadOperator()); 
            }
        }

        /// <summary>
        /// OSD预览字符配置业务
        /// </summary>
        public OSDTextConfigOperator OSDTextConfigOper
        {
            get
            {
                return _osdTextConfigOper ?? (_osdTextConfigOper = new OSDTextConfigOperator());
            }
        }

        /// <summary>
        /// 设备忙标注逻辑
        /// </summary>
        public FrameTagOperator FrameTagOper
        {
            get { return _frameTagOper; }
        }

        public string SdkVersion
        {
            get { return _sdkInfos.SdkVersion; }
        }

        public string SdkSVNRange
        {
            get { return _sdkInfos.SdkSVNRange; }
        }
        private string _pe3Version;
        public string PE3Version
        {
            get
            {
               return _pe3Version;
            }
            set { _pe3Version = value; NotifyChange(); }
        }
        #endregion
        #region 命令
        private ICommand _helpDocumentCmd;
        /// <summary>
        /// 帮助文档
        /// </summary>
        public ICommand HelpDocumentCmd
        {
            get
            {
                return _helpDocumentCmd ?? (_helpDocumentCmd = new DelegateCommand((param) => ExHelpDocumentCmd()));
            }
            set
            {
                _helpDocumentCmd = value;
                NotifyChange();
            }
        }

        //帮助文档命令执行
        private void ExHelpDocumentCmd()
        {
            // Looks for Configure\HelpDocument.pdf under the application base directory;
            // Process.Start opens it with whatever program the system associates with PDF files.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "Configure\\HelpDocument.pdf";

            if (File.Exists(filePath))
            {
                Process.Start(filePath);
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("帮助文档不存在！");
            }
        }

        private ICommand _aboutCommand;
        public ICommand AboutCommand
        {
            get
            {
                return _aboutCommand ?? (_aboutCommand = new DelegateCommand((param) => ExAboutCommand()));
            }
            set
            {
                _aboutCommand = value;
                NotifyChange();
            }
        }

        private void ExAboutCommand()
        {
            WindowData winW = new WindowData()
            {
                WinName = "关于",
                DataContext = this,
                RefStr = "AboutWin"
            };
            // Shows the about window with this object as its data context, so its bindings can
            // read SdkVersion, SdkSVNRange and PE3Version.
            GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Publish(winW); 
        }

        #endregion
        #region 方法
        public void AppExit()
        {
            // The download operator is the only part with shutdown work here, and it is skipped if
            // it was never created.
            if (_downloadOper != null)
                _downloadOper.AppExit();
        }
        #endregion
    }
}
