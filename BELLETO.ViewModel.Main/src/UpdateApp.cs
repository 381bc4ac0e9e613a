/*
 * Drives a client self-update over FTP. It compares a server configuration downloaded from
 * ClientManage.ServerIP with the latest local client configuration, downloads the server's update
 * directory into ClientManage.TempFilePath, then stops the host processes and copies the temporary
 * tree over the program directory. CheckLocal and CheckUpdate decide what is pending,
 * StartDownload and StartCopy do the work, and AutoUpdate chains them in that order. The
 * DownLoadSuccess and UpdateSuccess flags on the latest ClientConfig record progress between runs
 * and are persisted with ClientManage.Save. Progress, completion and caught failures are reported
 * through events rather than return values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BELLETO.ViewModel.Main
{
    public class UpdateApp
    {
        private readonly string _ftpuser;
        private readonly string _ftppass;
        /// <summary>
        /// Count of all files under the temporary directory, set by StartCopy before CopyFiles
        /// runs. It includes files that CopyFiles skips, so the copy counter can finish below it.
        /// </summary>
        private int totalfiles;
        /// <summary>
        /// Running number of copied files. StartCopy resets it to 0 and CopyFiles post-increments
        /// it once per file it actually copies.
        /// </summary>
        private int currentfiles;

        public delegate void UpdateDoneHandle();

        public event UpdateDoneHandle UpdateDoneEvent;

        public delegate void DownloadHandle(long total, long finish);

        public event DownloadHandle DownLoadEvent;

        public delegate void EndDownloadHandle();

        public event EndDownloadHandle EndDownloadEvent;

        public delegate void BeforeDownloadHandle(long total);

        public event BeforeDownloadHandle BeforeDownloadEvent;

        public delegate void CopingHandle(string filename, int totalfiles, int currentcount);

        public event CopingHandle CopingEvent;

        public delegate void CloseProcessHandle(Process process);

        public event CloseProcessHandle CloseProcessEvent;

        public delegate void ErrorHandle(Exception ex);

        public event ErrorHandle ErrorEvent;

        /// <summary>
        /// Built anew on each read. CopyFiles compares each entry's bare name against this list and
        /// skips matches at every directory level, so StartCopy never copies these names.
        /// </summary>
        public List<string> SecondUpdateFiles
        {
            get
            {
                return new List<string>() { "PE3Update.exe", "BrilaVia.ViewModel.dll", "Network.dll" };
            }
        }

        private ClientManage cm;
        public ClientManage ClientManage
        {
            get { return cm; }
            set { cm = value; }
        }

        public string FtpUser
        {
            get
            {
                return _ftpuser;
            }
        }

        public string FtpPassword
        {
            get
            {
                return _ftppass;
            }
        }

        /// <summary>
        /// 客户端配置属性
        /// </summary>
        public ClientConfig ClientConfig
        {
            // Not cached: each read calls ClientManage.LatestConfig() again, so the value follows
            // whatever ClientManage currently holds.
            get
            {
                return this.ClientManage.LatestConfig();
            }
        }

        private ServerConfig _serverConfig = null;
        /// <summary>
        /// 服务端配置属性
        /// </summary>
        public ServerConfig ServerConfig
        {
            get
            {
                // Fetched on first read and then cached for the lifetime of this object. A null
                // result is not cached, so the next read downloads again.
                if (_serverConfig == null)
                {
                    _serverConfig = GetServerConfigure();
                }
                return _serverConfig;
            }
        }

        public UpdateApp(ClientManage manage, string ftpuser, string ftppassword)
        {
            this.ClientManage = manage;
            _ftpuser = ftpuser;
            _ftppass = ftppassword;
        }

        public UpdateApp(string managepath,string ftpuser,string ftppassword)
        {
            this.ClientManage = ClientManage.Load(managepath);
            _ftpuser = ftpuser;
            _ftppass = ftppassword;
        }

        /// <summary>
        /// Downloads and deserializes the server configuration via FTP from
        /// ClientManage.ServerConfigPath. On any exception it raises ErrorEvent and returns a
        /// default ServerConfig. The as-cast yields null rather than throwing when the download
        /// returns another type.
        /// </summary>
        protected ServerConfig GetServerConfigure()
        {
            FTP ftp = new FTP(this.ClientManage.ServerIP, "", FtpUser, FtpPassword);
            ServerConfig oserverconfig = null;
            try
            {
                object ooserverconfig = ftp.FtpDownload(typeof(ServerConfig), this.ClientManage.ServerConfigPath);
                oserverconfig = ooserverconfig as ServerConfig;
            }
            catch (Exception ex)
            {
                DoErrorEvent(ex);
                oserverconfig = new ServerConfig();
            }

            return oserverconfig;
        }

        /// <summary>
        /// 检测更新
        /// </summary>
        /// <returns>UpdateNotify</returns>
        public UpdateNotify CheckUpdate()
        {
            UpdateNotify un = UpdateNotify.Non;

            try
            {
                // Local work takes priority: a downloaded but unapplied update returns Local
                // without reading the server configuration.
                if (this.CheckLocal() == UpdateNotify.Local)
                {
                    un = UpdateNotify.Local;
                }
                else
                {
                    // A server version below the client's is ignored when it is not -1.0 and the
                    // client's download already succeeded. Traces: server 2.0, client 3.0,
                    // downloaded → Non; server 3.0, client 2.0 → Server; server -1.0, client 2.0 →
                    // Err; server 1.0, client 2.0, not downloaded → Server.
                    if (this.ServerConfig.Version < this.ClientConfig.Version && this.ServerConfig.Version != -1.0 && this.ClientConfig.DownLoadSuccess)
                    {
                        return UpdateNotify.Non;
                    }
                    if (this.ServerConfig.Version > this.ClientConfig.Version)
                    {
                        un = UpdateNotify.Server;
                    }
                    else if (this.ServerConfig.Version == this.ClientConfig.Version)
                    {
                        un = UpdateNotify.Non;
                    }
                    else if (this.ServerConfig.Version == -1.0)
                    {
                        un = UpdateNotify.Err;
                    }
                    else if (!this.ClientConfig.DownLoadSuccess)
                    {
                        un = UpdateNotify.Server;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks ends in Err plus an ErrorEvent. This includes a
                // throwing DelTempFiles inside CheckLocal.
                un = UpdateNotify.Err;
                DoErrorEvent(ex);
            }

            return un;
        }

        /// <summary>
        /// Appends a new client configuration stamped with the server version and saves
        /// ClientManage. It reads ServerConfig, so it may trigger the FTP download.
        /// </summary>
        public void UpdateClientXML()
        {
            this.ClientManage.ClientConfigs.Add(new ClientConfig(this.ServerConfig.Version));
            this.ClientManage.Save();
        }

        /// <summary>
        /// 检测本地更新   
        /// </summary>
        /// <returns></returns>
        public UpdateNotify CheckLocal()
        {
            UpdateNotify notify = UpdateNotify.Non;

            // Local is returned only for the state "downloaded, not yet applied, temporary
            // directory present", which StartCopy can finish from the files already on disk.
            if (this.ClientConfig.DownLoadSuccess && !this.ClientConfig.UpdateSuccess && Directory.Exists(this.ClientManage.TempFilePath))
            {
                notify = UpdateNotify.Local;
            }
            else
            {
                // In the opposite flag state, a leftover temporary directory is removed.
                // DelTempFiles' final Directory.Delete throws if any file could not be deleted,
                // and that exception leaves this method.
                if (this.ClientConfig.UpdateSuccess && !this.ClientConfig.DownLoadSuccess && Directory.Exists(this.ClientManage.TempFilePath))
                {
                    this.DelTempFiles(this.ClientManage.TempFilePath);
                }
            }

            return notify;
        }

        public bool CheckSelfUpdate()
        {
            // True when the self-update flag is not set and the temporary directory still exists.
            // It neither reads nor changes the download flags.
            if (!this.ClientConfig.UpdateSelfSuccess && Directory.Exists(this.ClientManage.TempFilePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors the remote UpdateFilePath directory into TempFilePath and forwards the FTP
        /// object's progress events through DoDownLoadEvent and DoBeforeDownloadEvent. The flag is
        /// set and EndDownloadEvent raised only if FtpDownLoadDirectory returns without throwing.
        /// </summary>
        protected virtual void DownLoadFiles()
        {
            FTP ftp = new FTP(this.ClientManage.ServerIP, "", FtpUser, FtpPassword);

            ftp.DownloadEvent += new FTP.DownloadHandle(DoDownLoadEvent);
            ftp.BeforeDownloadEvent += new FTP.BeforeDownloadHandle(DoBeforeDownloadEvent);
            ftp.FtpDownLoadDirectory(this.ServerConfig.UpdateFilePath, this.ClientManage.TempFilePath);
            
            this.ClientConfig.DownLoadSuccess = true;
            DoEndDownloadEvent();
        }

        /// <summary>
        /// 自动更新
        /// </summary>
        public void AutoUpdate()
        {
            // A pending local update is applied first. CheckUpdate then runs against the state
            // StartCopy left, and a new download is copied only when DownLoadSuccess shows
            // StartDownload succeeded.
            if (CheckLocal() == UpdateNotify.Local)
            {
                StartCopy();
            }
            if (CheckUpdate() == UpdateNotify.Server)
            {
                StartDownload();
                if (this.ClientConfig.DownLoadSuccess)
                {
                    StartCopy();
                }
            }
        }

        /// <summary>
        /// 更新下载
        /// </summary>
        public void StartDownload()
        {
            try
            {
                // The download is skipped when the flag already says it succeeded. On failure the
                // flag is reset to false, so a later CheckUpdate reports Server again; the caller
                // learns of the failure only via ErrorEvent.
                if (!this.ClientConfig.DownLoadSuccess)
                {
                    this.DownLoadFiles();
                    this.ClientConfig.DownLoadSuccess = true;
                    this.ClientManage.Save();
                }
            }
            catch (Exception ex)
            {
                this.ClientConfig.DownLoadSuccess = false;
                DoErrorEvent(ex);
            }            
        }

        /// <summary>
        /// 更新拷贝
        /// </summary>
        public void StartCopy()
        {
            // The default target is the directory of the running executable, so the update
            // overwrites the installation this process was started from.
            string exepath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName); //获取主程序所在目录 
            StartCopy(exepath);
        }

        /// <summary>
        /// 覆盖拷贝
        /// </summary>
        public void StartCopy(string target)
        {
            try
            {
                // Host processes are closed before counting and copying, so their files can be
                // replaced. A failure inside CloseProcess throws, the copy never starts, and the
                // failure is reported through ErrorEvent.
                CloseHost();
                totalfiles = Directory.GetFiles(this.ClientManage.TempFilePath, "*.*", SearchOption.AllDirectories).Length;
                currentfiles = 0;
                CopyFiles(this.ClientManage.TempFilePath, target);
                // UpdateSuccess is set and saved only after CopyFiles returns. Any exception skips
                // this, leaves UpdateSuccess unchanged and raises ErrorEvent instead of
                // UpdateDoneEvent.
                this.ClientConfig.UpdateSuccess = true;
                this.ClientManage.Save();
                DoUpdateDoneEvent();
            }
            catch (Exception ex)
            {
                DoErrorEvent(ex);
            }
        }

        /// <summary>
        /// 增量更新拷贝(已废弃,依具情况制定增量更新规则,再确定参数类型)
        /// </summary>
        /// <param name="target"></param>
        /// <param name="needUpdateFiles"></param>
        public void StartCopy(string target, List<string> needUpdateFiles)
        {

        }

        /// <summary>
        /// 自动重启主机程序
        /// </summary>
        public void StartHost(string name)
        {
            // Empty names are ignored, which also absorbs the empty entries that repeated spaces
            // in ClientManage.Host produce. A missing .exe suffix is appended, e.g. "Main" →
            // "Main.exe", before Process.Start; start failures go to ErrorEvent.
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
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
            // Host holds space-separated process names, and each one is started independently of
            // the others' success.
            foreach (string host in ClientManage.Host.Split(' '))
            {
                StartHost(host);
            }
        }

        public void CloseHost()
        {
            // Unlike StartHost, a failure to close one host is not caught here and stops the loop.
            string[] hosts = this.ClientManage.Host.Split(' ');
            foreach (string host in hosts)
            {
                CloseProcess(host);
            }
        }

        /// <summary>
        /// 关闭进程
        /// </summary>
        /// <param name="name">进程名称</param>
        public virtual void CloseProcess(string name)
        {
            // Process.ProcessName carries no extension, so a trailing .exe is cut at the last dot:
            // "a.b.exe" becomes "a.b". Every running process whose name matches case-insensitively
            // is killed, with a 100 ms pause after each kill. Exceptions propagate to the caller.
            if (!string.IsNullOrEmpty(name))
            {
                if (name.EndsWith(".exe"))
                {
                    name = name.Substring(0, name.LastIndexOf('.'));
                }
                try
                {
                    Process[] processes = Process.GetProcesses();
 
                    foreach (Process pro in processes)
                    {
                        if (string.Equals(pro.ProcessName, name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            pro.Kill();
                            pro.Dispose();
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void CopyFile(string source, string target)
        {
            // File.Copy without overwrite throws if the target exists, so an existing file is
            // deleted first. Otherwise the parent directory is created when it is missing.
            if (File.Exists(target))
            {
                File.Delete(target);
            }
            else
            {
                if (!Directory.Exists(Path.GetDirectoryName(target)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                }
            }
            File.Copy(source, target);
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public virtual void CopyFiles(string source, string target)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(source);
                FileSystemInfo[] files = dir.GetFileSystemInfos();
                foreach (FileSystemInfo file in files)
                {
                    // Names are compared exactly and case-sensitively, and directories whose name
                    // is listed are skipped as well.
                    if (SecondUpdateFiles.Exists(x => x == Path.GetFileName(file.FullName)))
                    {
                        continue;
                    }
                    else if ((file.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // destname keeps the leading backslash, so target "app" with subdirectory
                        // "tmp\lib" recurses into "app\lib". Paths are expected to use backslash
                        // separators.
                        int pos = file.FullName.LastIndexOf("\\");
                        string destname = file.FullName.Substring(pos, file.FullName.Length - pos);
                        CopyFiles(file.FullName, string.Format("{0}{1}", target, destname));
                    }
                    else
                    {
                        // The event fires before the copy, so the counter advances even if the
                        // copy then throws.
                        DoCopyEvent(Path.GetFileName(file.FullName), totalfiles, currentfiles++);
                        CopyFile(file.FullName, Path.Combine(target, Path.GetFileName(file.FullName)));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes depth-first. Files are set to Normal first so read-only files can be removed,
        /// and per-file failures are reported through ErrorEvent without stopping the walk. The
        /// closing non-recursive Directory.Delete needs an empty directory, so any file left behind
        /// makes it throw to the caller.
        /// </summary>
        protected virtual void DelTempFiles(string filepath)
        {
            DirectoryInfo dir = new DirectoryInfo(filepath);
            FileSystemInfo[] files = dir.GetFileSystemInfos();
            foreach (FileSystemInfo file in files)
            {
                if ((file.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    DelTempFiles(file.FullName);
                }
                else
                {
                    try
                    {
                        File.SetAttributes(file.FullName, FileAttributes.Normal);
                        File.Delete(file.FullName);
                    }
                    catch (Exception ex)
                    {
                        DoErrorEvent(ex);
                    }
                }
            }
            Directory.Delete(filepath);
        }


        void UpdateModel_UpdateDoneEvent()
        {
            DelTempFiles(this.ClientManage.TempFilePath);
        }

        /// <summary>
        /// Each Do method raises its event only when a handler is attached. Subclasses can override
        /// them to change how progress is reported.
        /// </summary>
        protected virtual void DoEndDownloadEvent()
        {
            if (this.EndDownloadEvent != null)
                this.EndDownloadEvent();
        }

        protected virtual void DoDownLoadEvent(long total, long finish)
        {
            if (this.DownLoadEvent != null)
                this.DownLoadEvent(total, finish);
        }

        protected virtual void DoUpdateDoneEvent()
        {
            if (this.UpdateDoneEvent != null)
                this.UpdateDoneEvent();
        }

        protected virtual void DoBeforeDownloadEvent(long total)
        {
            if (this.BeforeDownloadEvent != null)
                this.BeforeDownloadEvent(total);
        }

        protected virtual void DoCopyEvent(string filename, int totalfiles, int currentcount)
        {
            if (this.CopingEvent != null)
                this.CopingEvent(filename, totalfiles, currentfiles);
        }

        protected virtual void DoCloseProcessEvent(Process pro)
        {
            if (this.CloseProcessEvent != null)
                this.CloseProcessEvent(pro);
        }

        protected virtual void DoErrorEvent(Exception ex)
        {
            if (this.ErrorEvent != null)
                this.ErrorEvent(ex);
        }
    }
}
