/*
 * Drives the client login screen: it checks the typed or finger-vein credentials, runs the server
 * login and entity loading on a worker thread, and reports the result back on the WPF dispatcher.
 * ExOKCommand starts every login; the finger-vein path reaches it through a background grab loop
 * that posts it once an image is accepted. LoginServer, OnServerLoadDelegate and OnAsyncCallback
 * form one asynchronous chain. That chain shares _isCancleLogin and _tokenSource with
 * ExCancleLoginCmd, so a cancel suppresses its success and failure handling. The static
 * _isFirstLogin limits automatic login to the first successful attempt in the process.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using System.Windows.Threading;
using System.Diagnostics;
using System.Linq;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 客户端登录控制逻辑类
    /// </summary>
    public class LoginOperator : ConfigControl
    {
        /// <summary>
        /// Static, so it is shared by every LoginOperator in the process; OnServerLoadDelegate
        /// clears it after the first successful login, and from then on TestAutoLogin does nothing.
        /// </summary>
        private static bool _isFirstLogin = true;
        /// <summary>
        /// Created anew for each successful login and handed to GlobalVMData.InitEntitys;
        /// ExCancleLoginCmd cancels it, and the next successful login cancels and disposes the
        /// previous one before replacing it.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Loop condition of FingerGrabByDev; ZJMCheckedEvent copies _loginTypeZJM into it and the
        /// loop clears it after a capture, so switching the login type off stops a running grab.
        /// </summary>
        private bool _FingerGrabFlag;
        private  MIFingerVeinImg fingerOper;

        private readonly string _loginInfoPtah = AppDomain.CurrentDomain.BaseDirectory + @"ConfigSave\LoginInfo.xml";
        private LoginInfoOperator _loginInfoOper;
        private DeviceSearchControl _deviceSearchCtl;


        /// <summary>
        /// Set by ExCancleLoginCmd and reset by LoginServer; OnServerLoadDelegate reads it after
        /// its blocking calls to skip closing the window or showing the error.
        /// </summary>
        private bool _isCancleLogin;

        // 控制验证方式
        private bool _loginTypeZJM = false;
        public LoginOperator()
        {
            // The finger-vein device object is created by name from the SDK assembly and is used
            // by InitalFingerDev and the grab loop.
            fingerOper = (MIFingerVeinImg)CreatorCom.CreateObject(GlobalVMData.PVGSDKAssemblyName, "FingerVeinImg");
            InitData();
        }

        #region 初始化函数

        protected sealed override void InitData()
        {
            _loginInfoOper = new LoginInfoOperator(_loginInfoPtah);
        }



        /// <summary>
        /// Runs ExOKCommand without user input only when three things hold: it is the first login
        /// in this process, no other process runs from the same executable, and the saved info has
        /// both auto login and saved password set.
        /// </summary>
        public void TestAutoLogin()
        {
            if (_isFirstLogin && !CheckSameProcess())
            {
                LoginInfo info = (_loginInfoOper.CurrentObject as LoginInfo);
                if (info != null && info.IsAutoLogin && info.IsSavePassword)
                    ExOKCommand();
            }
        }

        /// <summary>
        /// 检查是否有相同进程的程序在运行。这个检查应用在登录程序之前
        /// </summary>
        /// <returns></returns>
        private bool CheckSameProcess()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            // True when another process has the same name and the same main module path; a process
            // with the same name started from another folder does not count.
            return processes.Where(pro => pro.Id != current.Id).Any(pro => pro.MainModule.FileName == current.MainModule.FileName);
        }

        #endregion

        /// <summary>
        /// 控制登录资料、指静脉资料显示
        /// </summary>

        #region 控制ZJM显示

        private System.Windows.Visibility _IsVisibilityLoginInfo = System.Windows.Visibility.Visible;

        private System.Windows.Visibility _IsVisibilityFingerImg = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// 控制登录方式
        /// </summary>
        public bool LoginTypeZJM
        {
            // Every read has side effects: it recomputes both visibility fields from _loginTypeZJM
            // and writes it to GlobalSDKData.LoginTypeIsZJM. This is how a switch that
            // ZJMCheckedEvent rejects reaches the view once NotifyChange makes it read the
            // property again.
            get
            {
                _IsVisibilityLoginInfo = BoolToConvertVisibility(_loginTypeZJM);
                _IsVisibilityFingerImg = BoolToInVisConvert(_loginTypeZJM);
                GlobalSDKData.LoginTypeIsZJM = _loginTypeZJM;
                
                

                return _loginTypeZJM;
            }
            set
            {

                // The field is set before ZJMCheckedEvent runs, and that method may reset it. For
                // example, setting true with invalid login info shows a prompt and leaves the
                // field false, and NotifyChange then publishes false.
                _loginTypeZJM = value;
                ZJMCheckedEvent();
                NotifyChange();
            }
        }


        /// <summary>
        /// 登录框是否显示
        /// </summary>
        public System.Windows.Visibility IsVisibilityLoginInfo
        {
            get { return _IsVisibilityLoginInfo; }
            set
            {
                _IsVisibilityLoginInfo = value;
                NotifyChange();
            }
        }

        public System.Windows.Visibility IsVisibilityFingerImg
        {
            get { return _IsVisibilityFingerImg; }
            set
            {
                _IsVisibilityFingerImg = value;
                NotifyChange();
            }
        }

        #endregion

        /// <summary>
        /// 用户登录信息控制类
        /// </summary>

        #region 用户登录信息控制类

        public LoginInfoOperator LoginInfoOper
        {
            get { return _loginInfoOper; }
            set
            {
                _loginInfoOper = value;
                NotifyChange();
            }
        }

        #endregion

        /// <summary>
        /// 服务器搜索
        /// </summary>

        #region 服务器搜索

        public DeviceSearchControl DeviceSearchCtl
        {
            get
            {
                // Created on first read for PVG devices and kept for later searches, so the last
                // selection stays in its CurrentObject.
                return _deviceSearchCtl ?? (_deviceSearchCtl = new DeviceSearchControl(DeviceTypes.PVG));
            }
            set
            {
                _deviceSearchCtl = value;
                NotifyChange();
            }
        }

        #endregion

        #region 登录控制函数

        protected override void ExOKCommand()
        {
            // The check depends on the login type, so finger-vein login is validated by a
            // different rule than the text fields; on failure nothing is started.
            if (!LoginInfoOper.TestLoginInfo(_loginTypeZJM))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr(), "警告", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // OnConfigBegin is paired with OnConfigEnd, which OnAsyncCallback posts when the
            // worker finishes.
            OnConfigBegin();
            LoginServer();
        }

        protected override void ExCancleCommand()
        {
            OnConfigClose(false);
            // Shutdown is only requested here; the process is then terminated at once.
            Application.Current.Shutdown(0x00);
            Process.GetCurrentProcess().Kill();
        }

        #endregion

        #region 命令

        #region 取消和登陆服务器

        private ICommand _cancleLoginCmd;

        public ICommand CancleLoginCmd
        {
            get { return _cancleLoginCmd ?? (_cancleLoginCmd = new DelegateCommand(p => ExCancleLoginCmd())); }
        }

        /// <summary>
        /// Cancels the entity-loading token and the login in LoginInfoOper, then marks the attempt
        /// cancelled, so OnServerLoadDelegate neither closes the window nor shows an error when its
        /// blocking calls return.
        /// </summary>
        private void ExCancleLoginCmd()
        {

            if (_tokenSource != null)
                _tokenSource.Cancel();
            LoginInfoOper.CancleLoginServer();

            _isCancleLogin = true;
            // Queued on the dispatcher, so the end handling runs on the UI thread after this
            // command returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(OnLoginOnConfigEnd));
        }

        #endregion

        #region 服务器设置

        private ICommand _deviceSearchCmd;

        public ICommand DeviceSearchCmd
        {
            get { return _deviceSearchCmd ?? (_deviceSearchCmd = new DelegateCommand(ExDeviceSearchCmd)); }
        }

        private void ExDeviceSearchCmd(object param)
        {
            WindowData winData = new WindowData
            {
                WinName = "网络设备搜索",
                RefStr = "DeviceSearchCtl",
                DataContext = DeviceSearchCtl
            };
            // Once Publish returns, the result is read back from DeviceSearchCtl; nothing is
            // copied unless it reports success and its current object is a Device.
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
            if (!DeviceSearchCtl.IsConfigSucceed) return;
            Device device = DeviceSearchCtl.CurrentObject as Device;
            if (device == null) return;
            // The selected device's IP and port replace the server address in the current login
            // info; the port is stored as text.
            _loginInfoOper.LoginServerIP = device.DeviceIP;
            ((LoginInfo)_loginInfoOper.CurrentObject).ServerPort = device.DevicePort.ToString();

            OnConfigClose();
        }

        #endregion

        #region 清除服务器信息

        private ICommand _clearServersCmd;

        public ICommand ClearServersCmd
        {
            get { return _clearServersCmd ?? (_clearServersCmd = new DelegateCommand((p) => LoginInfoOper.ClearServersInfo())); }
        }

        #endregion

        #endregion

        #region 内部服务
        private void LoginServer()
        {
            _isCancleLogin = false;
            Action action = OnServerLoadDelegate;
            // Delegate BeginInvoke runs OnServerLoadDelegate on a thread-pool thread and calls
            // OnAsyncCallback when it ends. The action itself is passed as the async state so the
            // callback can call EndInvoke on it.
            action.BeginInvoke(OnAsyncCallback, action);
        }

        private void OnServerLoadDelegate()
        {
            // Runs on the worker thread; the login and the entity loading block here instead of on
            // the UI thread.
            if (LoginInfoOper.LoginServer())
            {
                if (_tokenSource != null)
                {
                    _tokenSource.Cancel();
                    _tokenSource.Dispose();
                }
                    
                _tokenSource = new CancellationTokenSource();
                // Wait blocks until entity loading ends; anything thrown ends the worker and is
                // rethrown by EndInvoke in OnAsyncCallback.
                GlobalVMData.InitEntitys(_tokenSource, true).Wait();
                if (!_isCancleLogin)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(OnLoginConfigClose));
                    _isFirstLogin = false;
                }
            }
            else
            {
                if(!_isCancleLogin)
                    Application.Current.Dispatcher.Invoke(new Action(MessageBoxShow));

            }
            // Whatever the outcome, the login type returns to text input, so a later finger-vein
            // login must be selected again.
            _loginTypeZJM = false;
            GlobalSDKData.LoginTypeIsZJM = false;
            NotifyChange();
        }

        /// <summary>
        /// Runs on the worker thread when OnServerLoadDelegate ends; EndInvoke rethrows anything
        /// that method threw.
        /// </summary>
        private void OnAsyncCallback(IAsyncResult ar)
        {
            try
            {
                // 调用End方法以便捕获异步方法抛出的异常
                Application.Current.Dispatcher.BeginInvoke(new Action(OnLoginOnConfigEnd));
                ((Action)ar.AsyncState).EndInvoke(ar);
            }
            catch (Exception exp)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(OnLoginOnConfigEnd));
                // A failure whose inner exception is OperationCanceledException ends quietly; any
                // other is shown with its message after the prefix below.
                if (exp.InnerException != null)
                {
                    if (exp.InnerException is System.OperationCanceledException)
                    {
                        return;
                    }
                }
                // 捕获异常
                Application.Current.Dispatcher.Invoke(new Action<object>(MessageBoxShow), "应用程序异常：" + exp.Message);

            }
        }

        private void MessageBoxShow()
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr(), "警告", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void MessageBoxShow(object str)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(str.ToString(), "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #region 线程处理

        protected void OnLoginConfigClose()
        {
            OnConfigClose(true);
        }

        protected void OnLoginOnConfigEnd()
        {
            OnConfigEnd();
        }

        #endregion 线程处理
        #endregion 内部服务

        #region 控制逻辑
        /// <summary>
        /// 选中指静脉验证后的事件
        /// </summary>
        private void ZJMCheckedEvent()
        {
            // flag is false 为输入框登录
            // flag is true 为刷指静脉登录

            if (_loginTypeZJM)
            {
                // Finger-vein is refused when the login info fails the finger-vein check. The
                // field is reset, but the visibilities are left as they were, for the setter's
                // NotifyChange and the getter to refresh.
                if (!LoginInfoOper.TestLoginInfo(_loginTypeZJM))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr(), "提示");
                    _loginTypeZJM = false;
                    
                    return;
                }
               
            }

            
            GlobalSDKData.LoginTypeIsZJM = _loginTypeZJM;
            _IsVisibilityLoginInfo = BoolToConvertVisibility(_loginTypeZJM);
            _IsVisibilityFingerImg = BoolToInVisConvert(_loginTypeZJM);
            NotifyChange();
            // Switching back to text input clears this flag, which makes a running grab loop exit
            // on its next pass.
            _FingerGrabFlag = _loginTypeZJM;

            if (_loginTypeZJM)
            {
                InitalFingerDev();
                ThreadFingerGrab();
            }
          
        }

        /// <summary>
        /// convert bool to visiblity
        /// </summary>
        /// <param name="falg"></param>
        /// <returns></returns>
        private System.Windows.Visibility BoolToConvertVisibility(bool falg)
        {
            // For the login fields, false (text login) gives Visible and true (finger-vein) gives
            // Collapsed; BoolToInVisConvert returns the opposite, so only one panel shows.
            System.Windows.Visibility vvalue;

            if (falg == false)
                vvalue = System.Windows.Visibility.Visible;
            else
                vvalue = System.Windows.Visibility.Collapsed;

            return vvalue;
        }

        /// <summary>
        /// 指静脉号码资料与文字提示框，密码框互斥
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        private System.Windows.Visibility BoolToInVisConvert(bool flag)
        {
            System.Windows.Visibility vvalue;

            if (flag==false)
                vvalue = System.Windows.Visibility.Collapsed;
            else
                vvalue = System.Windows.Visibility.Visible;

            return vvalue;
        }


        /// <summary>
        /// 初始化指静脉设备
        /// </summary>
        private void InitalFingerDev()
        {
            // Opening is skipped if the device is already open, so reselecting finger-vein does
            // not reopen it; device index 0 is opened with a zero handle, and on success the LED
            // turns green.
            if (!fingerOper.FingerDevIsOpen())
            {
                bool retValue = fingerOper.OpenFingerDev(0, IntPtr.Zero);

                if (retValue == false)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show(ErrorMsgCom.GetErrorResourceStr(), "提示");
                }
                else
                {
                    fingerOper.SetLED(FingerColor.COLOR_GREEN, true);
                }
            }
        }

        private void ThreadFingerGrab()
        {
            // A new foreground thread is started on each switch to finger-vein and runs until
            // _FingerGrabFlag is cleared.
            Thread fingerGrabST = new Thread(FingerGrabByDev);
            fingerGrabST.Start();
        }

        private void FingerGrabByDev()
        {
            int iQuality = -1;
            // One buffer is reused for every attempt; imgLen starts at its full length and is
            // passed by reference to the grab call.
            byte[] img = new byte[524288];
            int imgLen = img.Length;
            while (_FingerGrabFlag)
            {
                bool flg = fingerOper.GrabFingerData(img, ref imgLen);
                if (flg)
                {
                    // A positive quality result is treated as a retry after 10 ms; zero or below
                    // is taken as an accepted image.
                    iQuality = fingerOper.FingerDataQulity(img, imgLen);
                    if (iQuality > 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    else
                    {
                        // The buffer itself is stored, not a copy, and the device is closed before
                        // the flag is cleared.
                        GlobalVMData.CurrentUserFingerImgData = img;
                        GlobalManager.DebugLogM.AddLog(ValroRio.Log.LogTypes.Debug, ValroRio.Log.LogLevels.Info, DateTime.Now, "获取指静脉成功");
                        fingerOper.CloseFingerDev();
                        _FingerGrabFlag = false;
                        // Posted to the UI thread because ExOKCommand shows message boxes and
                        // starts the login; _loginTypeZJM is still true here, so the finger-vein
                        // validation is used.
                        Application.Current.Dispatcher.BeginInvoke(new Action(ExOKCommand));
                        break;
                    }
                }
                Thread.Sleep(10);
            }
        }
        #endregion
    }
}
