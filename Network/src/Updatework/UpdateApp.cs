/*
 * Runs a client update in stages. It compares the version in ClientManage's latest ClientConfig
 * with a ServerConfig downloaded over FTP, downloads the server's update directory into
 * ClientManage.TempFilePath, then kills the host processes and copies the temp files over a target
 * directory, by default the running program's. DownLoadSuccess and UpdateSuccess are set through
 * ClientConfig and ClientManage is saved after each stage, so CheckLocal can pick up a downloaded
 * but uninstalled package without downloading again. ServerConfig is fetched lazily, and the
 * version-check, download, copy and host-start entry points report failures through ErrorEvent
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Network.Ftp;
using ValroRio.Log;
namespace Network.Updatework
{
    /// <summary>
    /// 升级程序
    /// </summary>
    public class UpdateApp
    {
        public delegate void BackupHandle();
        public delegate void UpdateDoneHandle();
        public delegate void BeforeDownloadHandle(long total);
        public delegate void DownloadHandle(long total, long finish);
        public delegate void EndDownloadHandle();
        public delegate void CopingHandle(string filename, int totalfiles, int currentcount);
        public delegate void CloseProcessHandle(Process process);
        public delegate void ErrorHandle(Exception ex);

        /// <summary>
        /// 升级文件备份事件
        /// </summary>
        public event BackupHandle BackupEvent;
        /// <summary>
        /// 升级结束事件
        /// </summary>
        public event UpdateDoneHandle UpdateDoneEvent;
        /// <summary>
        /// 下载文件事件
        /// </summary>
        public event DownloadHandle DownLoadEvent;
        /// <summary>
        /// 下载完成事件
        /// </summary>
        public event EndDownloadHandle EndDownloadEvent;
        /// <summary>
        /// 下载文件前事件
        /// </summary>
        public event BeforeDownloadHandle BeforeDownloadEvent;
        /// <summary>
        /// 文件复制事件
        /// </summary>
        public event CopingHandle CopingEvent;
        /// <summary>
        /// 进程关闭事件
        /// </summary>
        public event CloseProcessHandle CloseProcessEvent;

        public event ErrorHandle ErrorEvent;

        /// <summary>
        /// Trace of update steps, written to UpdateDebugLog.xml in the application directory.
        /// </summary>
        private readonly LogManager _updateDebugLog = new LogManager(AppDomain.CurrentDomain.BaseDirectory + "UpdateDebugLog.xml");

        /// <summary>
        /// Progress counters for the copy stage: StartCopy sets the total and zeroes the count, and
        /// CopyFiles advances it.
        /// </summary>
        int totalfiles;

        int currentfiles;

        private string _ftpuser;

        private string _ftppass;

        private ServerConfig _serverConfig;

        public UpdateApp(ClientManage manage,string ftpuser,string ftppassword)
        {
            ClientManage = manage;
            _ftpuser = ftpuser;
            _ftppass = ftppassword;
            // File names in ClientManage.UpdateFiles are excluded both from the copy and from the
            // file total.
            SecondUpdateFiles = ClientManage.UpdateFiles.Select(x => x.FileName).ToList();
        }

        public UpdateApp(string managepath,string ftpuser,string ftppassword)
        {
            ClientManage = ClientManage.Load(managepath);
            _ftpuser = ftpuser;
            _ftppass = ftppassword;
            SecondUpdateFiles = ClientManage.UpdateFiles.Select(x => x.FileName).ToList();
        }

        public List<string> SecondUpdateFiles
        {
            get;
            set;
        }

        public List<string> UpdateFolders
        {
            // Reading this triggers the FTP fetch of ServerConfig on first use.
            get { return ServerConfig.UpdateFolders; }
        }

        public string FtpUser
        {
            get { return _ftpuser; }
        }

        public string FtpPassword
        {
            get { return _ftppass; }
        }

        public ClientManage ClientManage
        {
            get;
            set;
        }

        public ClientConfig ClientConfig
        {
            // Looked up through ClientManage.LatestConfig() on every access, not cached.
            get { return ClientManage.LatestConfig(); }
        }

        public ServerConfig ServerConfig
        {
            get
            {
                // A null result is not kept, so the next access tries the download again.
                if (_serverConfig == null)
                {
                    _serverConfig = GetServerConfigure();
                }
                return _serverConfig;
            }
        }

        protected ServerConfig GetServerConfigure()
        {
            // Connects to the server root, relative to which ServerConfigPath is resolved.
            var ftp = new FTP(ClientManage.ServerIP, "", FtpUser, FtpPassword);
            ServerConfig config = null;

            try
            {
                var result=ftp.FtpDownload(typeof(ServerConfig), ClientManage.ServerConfigPath);
                config = result as ServerConfig;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GetServerConfigure EXCEPTION!");
                DoErrorEvent(ex);
                // On an exception the caller gets a default ServerConfig whose Version is -1,
                // instead of null.
                config = new ServerConfig();
            }
            return config;
        }

        /// <summary>
        /// 检查是否需要升级
        /// 如果本地存在未安装的升级包，返回Local
        /// 如果服务器端版本大于本地版本，返回Server，否则返回Non
        /// </summary>
        /// <returns>升级状态</returns>
        public UpdateNotify CheckUpdate()
        {
            UpdateNotify upstate = UpdateNotify.Non;
            _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "判断是否需要升级CheckUpdate()");

            try
            {
                var serversion = ServerConfig.Version;
                
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "FTP上PE3版本号为：" + serversion);
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "本地PE3版本号为：" + ClientConfig.Version);
                //检查本地是否有未安装的版本
                if (CheckLocal()==UpdateNotify.Local)
                {
                    // A downloaded but uninstalled package wins over any server comparison, so
                    // nothing is fetched while one is pending.
                    upstate = UpdateNotify.Local;
                }
                else
                {
                    // Example: local 1.3 and server 1.2 give Non. Local 1.2 and server 1.3 give
                    // Server and record a new ClientConfig for 1.3 before saving. Equal versions
                    // other than -1 give Server only when the previous download did not succeed.
                    if (ClientConfig.Version > ServerConfig.Version)
                    {
                        return UpdateNotify.Non;
                    }
                    //如果服务器指定的版本大于本地版本
                    if (ClientConfig.Version < ServerConfig.Version)
                    {
                        upstate = UpdateNotify.Server;
                        ClientManage.ClientConfigs.Add(new ClientConfig(ServerConfig.Version));
                        ClientManage.Save();
                    }
                    else if (ServerConfig.Version == -1)//服务器配置文件读取失败
                    {
                        upstate = UpdateNotify.Err;
                    }
                    else if (!ClientConfig.DownLoadSuccess)
                    {
                        upstate = UpdateNotify.Server;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CheckUpdate EXCEPTION!");
                upstate = UpdateNotify.Err;
                DoErrorEvent(ex);
            }

            return upstate;
        }

        /// <summary>
        /// 检查本地是否存在升级包，如果升级包存在，返回Local,否则返回Non
        /// 如果已升级且本地仍有temp文件夹，则删除temp文件夹
        /// </summary>
        /// <returns>升级状态</returns>
        public UpdateNotify CheckLocal()
        {
            UpdateNotify result = UpdateNotify.Non;

            //检测本地是否存在已下载的升级包
            if (ClientConfig.DownLoadSuccess && !ClientConfig.UpdateSuccess && Directory.Exists(ClientManage.TempFilePath))
            {
                // All three conditions are needed: a successful download, no install yet, and the
                // temp folder still present.
                result = UpdateNotify.Local;
            }
            else if (ClientConfig.UpdateSuccess && !ClientConfig.DownLoadSuccess && Directory.Exists(ClientManage.TempFilePath))
            {
                // Installed, with the download flag cleared but temp files left behind: the folder
                // is removed and the result stays Non.
                DelTempFiles(ClientManage.TempFilePath);
            }

            return result;
        }

        public bool CheckSelfUpdate()
        {
            // True while the self-update flag is unset and the temp folder exists.
            if (!ClientConfig.UpdateSelfSuccess && Directory.Exists(ClientManage.TempFilePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 下载需要更新的文件
        /// </summary>
        protected virtual void DownLoadFiles()
        {
            _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "准备连接FTP，FTPUser="+FtpUser);
            var ftp = new FTP(ClientManage.ServerIP, "", FtpUser, FtpPassword);
            // Forwards the FTP class's progress callbacks to this class's events.
            ftp.DownloadEvent += DoDownLoadEvent;
            ftp.BeforeDownloadEvent += DoBeforeDownloadEvent;
            _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "准备进入ftp.FtpDownLoadDirectory");
            // Recursively downloads the server's update directory into the local temp folder; any
            // failure propagates to StartDownload.
            ftp.FtpDownLoadDirectory(ServerConfig.UpdateFilePath, ClientManage.TempFilePath);
            _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "FtpDownLoadDirectory下载完成");
            ClientConfig.DownLoadSuccess = true;
            DoEndDownloadEvent();

        }

        /// <summary>
        /// 开始更新
        /// </summary>
        public void AutoUpdate()
        {
            //检查本地是否存在升级包，如果存在，复制到程序目录
            if (CheckLocal() == UpdateNotify.Local)
            {
                // A pending local package is installed first, then the server is checked. The copy
                // after a download runs only if the download flag ended up set.
                StartCopy();
            }
            //检查服务器端是否存在升级包，如果存在，下载并复制升级包到应用程序目录
            if (CheckUpdate() == UpdateNotify.Server)
            {
                StartDownload();
                if (ClientConfig.DownLoadSuccess)
                {
                    StartCopy();
                }
            }
        }

        /// <summary>
        /// 下载升级文件包并保存到本地
        /// </summary>
        public void StartDownload()
        {

            try
            {
                DownLoadFiles();
                
                // Success is saved so a later run finds the package through CheckLocal even if the
                // copy stage never runs. On failure the flag is cleared in memory only, without a
                // save.
                ClientConfig.DownLoadSuccess = true;
                ClientManage.Save();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("StartDownload EXCEPTION!");
                ClientConfig.DownLoadSuccess = false;
                DoErrorEvent(ex);
            }
        }

        /// <summary>
        /// 开始复制文件
        /// </summary>
        public void StartCopy()
        {
            // Targets the directory holding the running executable.
            StartCopy(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
        }

        public void StartBackup()
        { }

        /// <summary>
        /// 复制文件开始升级
        /// </summary>
        /// <param name="target"></param>
        public void StartCopy(string target)
        {
            try
            {
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "开始复制文件StartCopy");
                // Host processes are killed first so their files are not held open while being
                // replaced.
                CloseHost();
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "关闭主程序CloseHost");
                // Counts every file under the temp folder, including those in subfolders that
                // CopyFiles may later skip.
                totalfiles = Directory.GetFiles(ClientManage.TempFilePath, "*.*", SearchOption.AllDirectories).Length;
                // Subtracts the number of names in SecondUpdateFiles, e.g. 40 temp files and 2
                // such names give a total of 38.
                totalfiles -= SecondUpdateFiles.Count;
                currentfiles = 0;
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "开始CopyFiles");
                CopyFiles(ClientManage.TempFilePath, target);
                _updateDebugLog.AddLog(LogTypes.Trace, LogLevels.Info, DateTime.Now, "本地文件更新已完成 ClientConfig.UpdateSuccess = true");
                // Reached only if closing the hosts and every copy succeeded.
                ClientConfig.UpdateSuccess = true;
                ClientManage.Save();
                DoUpdateDoneEvent();
            }
            catch (Exception ex)
            {
                // An exception skips the success flag and the save, so callers learn of failure
                // only through this event or the unchanged UpdateSuccess flag.
                DoErrorEvent(ex);
            }
        }

        /// <summary>
        /// 复制文件开始升级
        /// </summary>
        /// <param name="target"></param>
        /// <param name="needUpdateFiles"></param>
        public void StartCopy(string target, List<string> needUpdateFiles)
        {
        }



        /// <summary>
        /// 更新完成重启程序
        /// </summary>
        public void StartHost(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    // Entries are taken as executable names, so "Viewer" becomes "Viewer.exe",
                    // resolved by Process.Start. Null or empty names do nothing.
                    if (!name.EndsWith(".exe"))
                    {
                        name = string.Format("{0}.exe", name);
                    }
                    Process.Start(name);
                }
                catch (Exception ex)
                {
                    DoErrorEvent(ex);
                }
            }
        }

        public void StartHost()
        {
            // ClientManage.Host holds space-separated program names; empty entries from repeated
            // spaces are ignored by StartHost.
            foreach (var host in ClientManage.Host.Split(new char[] { ' ' }))
            {
                StartHost(host);
            }
        }

        public void CloseHost()
        {
            // Any exception from CloseProcess propagates to the caller, so in StartCopy the copy
            // is abandoned before any file is touched.
            string[] hosts = ClientManage.Host.Split(new char[] { ' ' });
            foreach (var host in hosts)
            {
                CloseProcess(host);
            }
        }

        /// <summary>
        /// 关闭进程
        /// </summary>
        /// <param name="name"></param>
        public virtual void CloseProcess(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Process names carry no extension, so a trailing ".exe" is removed. The test is
                // case-sensitive, so ".EXE" is kept.
                if (name.EndsWith(".exe"))
                {
                    name = name.Substring(0, name.LastIndexOf('.'));
                }
                try
                {
                    var pros = Process.GetProcesses();
                    foreach (var pro in pros)
                    {
                        // Every process with a matching name is killed, ignoring case, with a 100
                        // ms pause after each.
                        if (string.Equals(pro.ProcessName, name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            pro.Kill();
                            pro.Dispose();
                            Thread.Sleep(100);
                        }
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        void CopyFile(string source, string target)
        {
            // File.Copy below does not overwrite, so the target path must be cleared first.
            var checkstate = FileAccessHelper.CheckFileState(target);
            if (checkstate == FileState.Monopoly)
            {
                // A file that cannot be opened is assumed held by a process named after it,
                // without ".exe". That process is killed and the file renamed to "<name>.delete"
                // to free the path.
                CloseProcess(Path.GetFileName(target));
                File.Move(target, string.Format("{0}.delete", target));
            }
            else if (checkstate == FileState.Normal)
            {
                File.Delete(target);
            }
            else if(!Directory.Exists(Path.GetDirectoryName(target)))
            {
                // Only when the target is missing is its directory created, if needed.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
            }
            File.Copy(source, target);
        }



        /// <summary>
        /// 拷贝文件到目标位置
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public virtual void CopyFiles(string source, string target)
        {
            try
            {
                var infos = new DirectoryInfo(source).GetFileSystemInfos();
                foreach (var file in infos)
                {
                    // Entries named in SecondUpdateFiles are skipped, whether they are files or
                    // folders.
                    if (!SecondUpdateFiles.Exists(x => x == Path.GetFileName(file.FullName)))
                    {
                        // Folders are recognized only when their attributes are exactly Directory,
                        // or Directory with NotContentIndexed.
                        if (file.Attributes == (FileAttributes.Directory | FileAttributes.NotContentIndexed) || file.Attributes == FileAttributes.Directory)
                        {
                            var dirInfo = file as DirectoryInfo;
                            // A folder is copied when its name contains any UpdateFolders entry as
                            // a substring, or when its parent's name does. The second case adds
                            // the parent's name to ServerConfig's shared UpdateFolders list.
                            if (UpdateFolders.Exists(x => dirInfo.Name.Contains(x)))
                            {
                                var start = file.FullName.LastIndexOf("\\");
                                // Appends the folder's own name to the target, e.g.
                                // C:\temp\Plugins copied to D:\App goes to D:\App\Plugins.
                                var path = file.FullName.Substring(start, file.FullName.Length - start);
                                CopyFiles(file.FullName, string.Format("{0}{1}", target, path));
                            }
                            else if (UpdateFolders.Exists(x => dirInfo.Parent.Name.Contains(x)))
                            {
                                UpdateFolders.Add(dirInfo.Parent.Name);
                                var start = file.FullName.LastIndexOf("\\");
                                var path = file.FullName.Substring(start, file.FullName.Length - start);
                                CopyFiles(file.FullName, string.Format("{0}{1}", target, path));
                            }
                            else
                            {
                                // Skipped folders still add their top-level file count, so the
                                // progress count keeps pace with the total.
                                currentfiles += dirInfo.GetFiles().Length;
                            }
                        }
                        else if (file is FileInfo)
                        {
                            // The copy event fires before the file is copied.
                            DoCopyEvent(Path.GetFileName(file.FullName), totalfiles, currentfiles++);
                            CopyFile(file.FullName, Path.Combine(target, Path.GetFileName(file.FullName)));
                            Trace.WriteLine(currentfiles);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                // Logs the message to the trace output, then rethrows to the caller, which is
                // StartCopy in the normal path.
                throw ex;
            }
        }

        /// <summary>
        /// 删除temp文件夹
        /// </summary>
        /// <param name="filepath"></param>
        protected virtual void DelTempFiles(string filepath)
        {
            // Recursive delete of the folder and everything in it.
            Directory.Delete(filepath, true);
        }

        /// <summary>
        /// 删掉TEMP文件夹
        /// </summary>
        private void UpdateModel_UpdateDoneEvent()
        {
            DelTempFiles(ClientManage.TempFilePath);
        }

        /// <summary>
        /// Each Do*Event method raises its event only when a handler is attached. Each is virtual,
        /// so a subclass can intercept the notification.
        /// </summary>
        protected virtual void DoEndDownloadEvent()
        {
            if (EndDownloadEvent != null)
            {
                EndDownloadEvent();
            }
        }

        protected virtual void DoBackupEvent()
        {
            if (BackupEvent != null)
            {
                BackupEvent();
            }
        }

        protected virtual void DoDownLoadEvent(long total, long finish)
        {
            if (DownLoadEvent != null)
            {
                DownLoadEvent(total, finish);
            }
        }

        protected virtual void DoUpdateDoneEvent()
        {
            if (UpdateDoneEvent != null)
            {
                UpdateDoneEvent();
            }
        }

        protected virtual void DoBeforeDownloadEvent(long total)
        {
            if (BeforeDownloadEvent != null)
            {
                BeforeDownloadEvent(total);
            }
        }

        protected virtual void DoCopyEvent(string filename, int totalfiles, int currentcount)
        {
            if (CopingEvent != null)
            {
                CopingEvent(filename, totalfiles, currentfiles);
            }
        }

        protected virtual void DoCloseProcessEvent(Process pro)
        {
            if (CloseProcessEvent != null)
            {
                CloseProcessEvent(pro);
            }
        }

        protected virtual void DoErrorEvent(Exception ex)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(ex);
            }
        }
    }
}
