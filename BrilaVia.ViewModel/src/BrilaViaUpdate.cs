/*
 * Drives an update window: it wraps an UpdateApp model and turns its progress, completion and
 * error events into bindable text, counts and button state, and it exposes commands to close or
 * restart. The constructor loads the client configuration, builds the model and subscribes the
 * copy, done and error events. StartUpdate then picks a path from the stored state, either copying
 * local files directly or checking the server and downloading first. When the download finishes,
 * control passes to the copy step. The done handler sets the button label and, for a second
 * update, saves a success flag to the client configuration.
 */
using ValroRio.Log;
using Network.Updatework;
using BrilaVia.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;

namespace BrilaVia.ViewModel
{
    //更新状态枚举
    public enum UpdateState
    {
        Local,
        Server,
        Non,
        Err,
        SecondUpdate
    }
    public class BrilaViaUpdate : ViewModelBase
    {
        /// <summary>
        /// 异常日志管理
        /// </summary>
        private readonly LogManager _exceptionLogM;
        ///更新状态
        private UpdateState _currentState;
        /// <summary>
        /// The state passed here fixes which path StartUpdate takes; the default Non leads straight
        /// to the no-new-version message.
        /// </summary>
        public BrilaViaUpdate(string clientpath, string ftpuser, string ftppassword, UpdateState state = UpdateState.Non)
        {
            // Errors and download milestones are logged to DownloadLog.xml in the application's
            // base directory.
            _exceptionLogM = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "DownloadLog.xml");
            //创建更新APP模型
            ClientManage config = ClientManage.Load(clientpath);
            model = new UpdateApp(config,ftpuser,ftppassword);
            model.CopingEvent += model_CopingEvent;
            model.UpdateDoneEvent += model_UpdateDoneEvent;
            model.ErrorEvent += model_ErrorEvent;
            _currentState = state;
        }


        #region 属性
        private string _text = "没有更新";
        /// <summary>
        /// 更新模型
        /// </summary>
        private UpdateApp model;
        public UpdateApp Model
        {
            get { return model; }
        }

        /// <summary>
        /// 更新目标
        /// </summary>
        public string UpdateTarget
        {
            get
            {
                // Falls back to a waiting message until the model has a server configuration.
                if (model != null && model.ServerConfig != null)
                {
                    return model.ServerConfig.UpdateFilePath;
                }
                return "正在升级，请稍后...";
            }
        }


        /// <summary>
        /// 提示文本
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (!string.Equals(_text, value))
                {
                    _text = value;
                    // Raised with a null name, so every binding on this view model refreshes, not
                    // just Text; the same holds for the other setters.
                    NotifyChanged();
                }
            }
        }

        private string _buttonText = "关闭";
        /// <summary>
        /// 按钮文本内容
        /// </summary>
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                if (!string.Equals(_buttonText, value))
                {
                    _buttonText = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// 更新完成标志
        /// </summary>
        private bool _isComplete;
        /// <summary>
        /// 更新完成标志
        /// </summary>
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                if (_isComplete != value)
                {
                    _isComplete = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        private double _total;
        /// <summary>
        /// 总数
        /// </summary>
        public double Total
        {
            get { return _total; }
            set
            {
                if (_total != value)
                {
                    _total = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// 完成数
        /// </summary>
        private double _complete;
        /// <summary>
        /// 完成数
        /// </summary>
        public double Complete
        {
            get { return _complete; }
            set
            {
                if (_complete != value)
                {
                    _complete = value;
                    NotifyChanged();
                }
            }
        }

        private bool _isShowCloseButton = true;
        /// <summary>
        /// 关闭按钮状态
        /// </summary>
        public bool IsShowCloseButton
        {
            get { return _isShowCloseButton; }
            // Unlike the other setters, this notifies even when the value is unchanged.
            set { _isShowCloseButton = value; NotifyChanged(); }
        }
        #endregion 属性

        #region 方法
        /// <summary>
        /// 检查服务器是否发布更新
        /// </summary>
        /// <returns></returns>
        public UpdateState CheckUpdate()
        {
            // Returns the state given to the constructor; no server is contacted here.
            return _currentState;
        }

        /// <summary>
        /// 检查本地文件是否更新至最新
        /// </summary>
        public UpdateState CheckLocal()
        {
            UpdateState result = UpdateState.Non;
            UpdateNotify note = model.CheckLocal();
            // The model's UpdateNotify value is mapped to UpdateState by member name; if the name
            // has no UpdateState counterpart, TryParse fails and sets result to the zero value
            // Local.
            Enum.TryParse(note.ToString(), out result);
            return result;
        }

        #endregion 方法
        #region 事件处理
        /// <summary>
        ///  下载失败后事件
        /// </summary>
        /// <param name="ex"></param>
        void model_ErrorEvent(System.Exception ex)
        {
            // Only the exception message is logged, and the user sees a restart prompt.
            _exceptionLogM.AddLog(LogTypes.Log, LogLevels.Error, DateTime.Now, ex.Message);
            Text = "下载完成，请重启程序";
        }

        void model_UpdateDoneEvent()
        {
            IsComplete = true;
            Text = "更新完成";
            //如果后台服务目录为空，不显示更新主程序按钮
            IsShowCloseButton = string.IsNullOrEmpty(model.ClientManage.Host);
            //显示按钮
            if (!IsShowCloseButton)
            {
                ButtonText = "重启程序";
            }
            else
            {
                ButtonText = "关闭程序";
            }

            //如果是二次更新则写入二次更新完毕标志
            if (_currentState == UpdateState.SecondUpdate)
            {
                model.ClientConfig.SecondUpdateSuccess = true;
                model.ClientManage.Save();
            }

        }
        /// <summary>
        /// 启动下载前
        /// </summary>
        /// <param name="total"></param>
        void model_BeforeDownloadEvent(long total)
        {
            _exceptionLogM.AddLog(LogTypes.Log, LogLevels.Info, DateTime.Now, "进入model_BeforeDownloadEvent事件,total=" + total);
            // The total byte count becomes the progress maximum that model_DownLoadEvent then
            // fills.
            Total = total;
            Text = "正在下载,请稍后..";

        }
        void model_EndDownloadEvent()
        {
            _exceptionLogM.AddLog(LogTypes.Log, LogLevels.Info, DateTime.Now, "进入model_EndDownloadEvent事件(下载完成事件)");
            Text = "正在备份用户信息,请稍后..";
            // Sleep blocks whichever thread raised the event for one second before the copy
            // begins.
            Thread.Sleep(1000);
            Text = "备份完成,请稍后..";
            // Copying starts only after the download ends, so the server path runs download then
            // copy.
            model.StartCopy();

        }

        void model_DownLoadEvent(long total, long finish)
        {
            Complete = finish;
            // Integer division truncates to whole megabytes: 5,767,168 of 10,485,760 bytes shows
            // as 5MB/10MB.
            Text = string.Format("正在下载:{0}MB/{1}MB", finish / 1024 / 1024, total / 1024 / 1024);
        }



        void model_CopingEvent(string filename, int total, int current)
        {
            Text = string.Format("正在拷贝  {0}", filename);
            // During copying, Total and Complete switch from bytes to file counts, so the same
            // progress values track files.
            Total = total;
            Complete = current;
        }
        #endregion 事件处理
        #region 命令
        private ICommand exitCommand;

        public ICommand ExitCommand
        {
            get
            {
                // Created lazily on first get and reused afterwards; with no predicate, the
                // command is always executable.
                if (exitCommand == null)
                {
                    exitCommand = new BaseCommand(Exit);
                }
                return exitCommand;
            }
        }
        private ICommand onlyExitCommand;

        public ICommand OnlyExitCommand
        {
            get
            {
                if (onlyExitCommand == null)
                {
                    onlyExitCommand = new BaseCommand(OnlyExit);
                }
                return onlyExitCommand;
            }
        }
        protected virtual bool CanExit(object o)
        {
            return IsComplete;
        }

        protected virtual void Exit(object o)
        {
            // The host program is launched only when an update actually ran (the text is not the
            // no-new-version message) and a host is configured.
            if (Text != "没有新版本." && !string.IsNullOrEmpty(model.ClientManage.Host)) //后台服务程序不为空启动后台程序
            {
                model.StartHost();
            }
            // CloseMainWindow asks the main window to close instead of killing the process.
            Process.GetCurrentProcess().CloseMainWindow();
        }

        private void OnlyExit(object o)
        {

            // Closes without launching the host, regardless of update state.
            Process.GetCurrentProcess().CloseMainWindow();
        }


        #endregion 命令

        /// <summary>
        ///  开始下载文件或目录
        /// </summary>
        public void StartDownload()
        {
            model.StartDownload();
        }
        /// <summary>
        ///  开始更新
        /// </summary>
        public void StartUpdate()
        {
            _exceptionLogM.AddLog(LogTypes.Log, LogLevels.Info, DateTime.Now, "启动更新程序StartUpdate()");

            // Local state skips the server and copies files already present.
            if (_currentState == UpdateState.Local)
            {
                Text = "正在准备更新,请勿关闭.";
                model.StartCopy();
            }
            else if (_currentState == UpdateState.Server || _currentState == UpdateState.SecondUpdate)
            {
                Text = "正在准备更新,请勿关闭.";
                // Download handlers are attached only on this path, so download progress reaches
                // the view model only after a server-side StartUpdate.
                model.DownLoadEvent += model_DownLoadEvent;
                model.EndDownloadEvent += model_EndDownloadEvent;
                model.BeforeDownloadEvent += model_BeforeDownloadEvent;
                // The server answer can still redirect: Server downloads, Local copies, anything
                // else ends with the no-new-version message.
                var note = model.CheckUpdate();
                //有新版本
                if (note == UpdateNotify.Server)
                {
                    _exceptionLogM.AddLog(LogTypes.Log, LogLevels.Info, DateTime.Now, "准备开始从FTP下载文件");
                    model.StartDownload();
                }
                else if (note == UpdateNotify.Local)
                {
                    Text = "正在准备更新,请勿关闭.";
                    model.StartCopy();
                }
                else
                {
                    Text = "没有新版本.";
                    IsComplete = true;
                }
            }
            else
            {
                // Non and Err both finish immediately as nothing to update, marking the window
                // complete.
                Text = "没有新版本.";
                IsComplete = true;
            }
        }
        public void StartUpdate(List<string> updateFiles)
        {
            model.CheckSelfUpdate();
        }
    }
}
