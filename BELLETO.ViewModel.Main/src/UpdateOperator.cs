/*
 * Decides from the configured update mode whether to check an update server and launch an external
 * updater program, and finishes an update that program left behind. The constructor reads settings
 * and calls UpdateClientXml. That method loads client.xml, copies newly downloaded self files from
 * the temp folder into the working directory when the last run succeeded, saves the file and
 * builds the UpdateApp model. StartUpdate later uses that model: CheckConnected pings the server,
 * CheckUpdate classifies the result, and StartUpdateProcess runs the updater and waits for it to
 * exit. Replaced files are renamed to .delete and removed the next time a successful update is
 * found.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using ValroRio.Log;
using BELLETO.Model.Common;
using Xceed.Wpf.Toolkit;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MessageBoxButton = System.Windows.MessageBoxButton;
using BELLETO.ViewModel.Base;
using Network.Updatework;
using System.Collections.Generic;

namespace BELLETO.ViewModel.Main
{
    public class UpdateOperator : ConfigControl
    {

        #region Private Constants

        private const string _backupDir = @".\Backup";

        /// <summary>
        /// Relative path, resolved against the process's current directory; it is also passed to
        /// the updater as its third argument.
        /// </summary>
        private const string _clientXml = @".\client.xml";

        private const string _clientUpdataApp = @".\PE3Update.exe";

        private const string _defaultUpdateMode = "OnlyRemind";

        #endregion

        #region Private Fields

        /// <summary>
        /// Starts as a fixed subfolder of the system temp path; UpdateClientXml replaces it with
        /// the TempFilePath stored in client.xml.
        /// </summary>
        private string _updateTempDir;

        private readonly string _updateDir;

        private UpdateMode _currentUpdateMode;

        private string _currentUpdateUrl;

        /// <summary>
        /// Names are relative to the working directory and are looked up under _updateTempDir when
        /// copied.
        /// </summary>
        private List<string> _updateSelfFiles;  //自更新文件

        private List<string> _updateFolders;    //更新文件夹

        private bool _updateSelfSuccess;        //已完成自更新

        private string _ftpUsername = "admin";

        private string _ftpPassword = "<ftp-password>";

        private UpdateApp model;

        /// <summary>
        /// Holds the result of the latest connection check or CheckUpdate; stays Non until one
        /// runs, and its name is the last argument handed to the updater.
        /// </summary>
        private UpdateNotify _isCheckUpdate = UpdateNotify.Non;

        #endregion

        #region Constructors

        public UpdateOperator()
        {
            _updateDir = Directory.GetCurrentDirectory();
            _updateTempDir = Path.Combine(Path.GetTempPath(), "PE3Tmp");

            // InitData must run here because StartUpdate relies on model, which only
            // UpdateClientXml creates.
            InitData();
        }

        #endregion

        #region Protected Methods

        protected sealed override void InitData()
        {
            string mode = GlobalManager.ParamM["AutoUpdateMode", _defaultUpdateMode];
            // If parsing fails, TryParse leaves the field at the enum's zero value.
            Enum.TryParse(mode, out _currentUpdateMode);
            // Credentials are read before UpdateClientXml because that method passes them to the
            // UpdateApp model.
            _ftpUsername = GlobalManager.ParamM["FTPUserID",""];
            _ftpPassword = GlobalManager.ParamM["FTPUserPassword", ""];

            _currentUpdateUrl = GlobalVMData.UpdateUrl;
            // The self-file list must exist before UpdateClientXml, which copies those files out
            // of the temp folder.
            CreateUpdateSelfFiles();
            CreateUpdateFolderList();
            UpdateClientXml();

        }

        #endregion

        #region Public Methods


        public void StartUpdate()
        {
            // An unrecognised mode behaves like DoNothing: no check runs and nothing is shown.
            switch (_currentUpdateMode)
            {
                case UpdateMode.AutoSetup:
                    SyncUpdate();
                    break;
                case UpdateMode.OnlyRemind:
                    RemindUpdate();
                    break;
                case UpdateMode.DoNothing:
                    break;
                default:
                    break;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// 自动同步更新
        /// </summary>
        private void SyncUpdate()
        {

            // Silent mode shows no dialogs; an unreachable server is only recorded as Err.
            if (!CheckConnected(_currentUpdateUrl))
            {
                _isCheckUpdate = UpdateNotify.Err;
            }
            else
            {
                CheckUpdate();
                // Any result other than Non or Err, such as Local, Server or SecondUpdate,
                // launches the updater without asking.
                if (_isCheckUpdate == UpdateNotify.Non || _isCheckUpdate == UpdateNotify.Err) return;

                StartUpdateProcess();
            }

        }

        /// <summary>
        /// 更新提醒
        /// </summary>
        private void RemindUpdate()
        {
            // RemindNotify returns false when the user declines, the server is unreachable or
            // nothing is new.
            if (!RemindNotify()) return;
            StartUpdateProcess();
        }

        /// <summary>
        /// 启动更新进程
        /// </summary>
        private void StartUpdateProcess()
        {
            // The path is relative, so the check looks in the current directory.
            if (!File.Exists(_clientUpdataApp))
            {
                MessageBox.Show("无法进行升级！未找到PE3升级程序。", "注意", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Arguments are joined with single spaces in this order: user name, password,
            // client.xml path, the literal True, and the name of the check result, such as Server.
            Process proc = Process.Start(_clientUpdataApp, string.Format(@"{0} {1} {2} {3} {4}" ,_ftpUsername,_ftpPassword, _clientXml, true, _isCheckUpdate));
            // Blocks the calling thread until the updater process ends.
            proc.WaitForExit();
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void CheckUpdate()
        {
            // The model's own answer is kept when it already reports Server or SecondUpdate.
            _isCheckUpdate = model.CheckUpdate();
            if (_isCheckUpdate != UpdateNotify.Server && _isCheckUpdate != UpdateNotify.SecondUpdate)
            {
                // Otherwise a Local result from CheckLocal takes priority. Failing that, a blank
                // server address forces Non, and any other model result is left as it was.
                if (model.CheckLocal() == UpdateNotify.Local)
                {
                    _isCheckUpdate = UpdateNotify.Local;
                }
                else if (string.IsNullOrWhiteSpace(_currentUpdateUrl))
                {
                    _isCheckUpdate = UpdateNotify.Non;
                }
            }
        }

        /// <summary>
        /// 更新版本提醒
        /// </summary>
        private bool RemindNotify()
        {
            if (!CheckConnected(_currentUpdateUrl))
            {
                _isCheckUpdate = UpdateNotify.Err;
                return false;
            }

            CheckUpdate();
            // Local and Server both ask the user. SecondUpdate proceeds without asking. Err warns
            // and stops. Every other value, including Non, stops silently.
            switch (_isCheckUpdate)
            {
                case UpdateNotify.Local:
                    if (
                        MessageBox.Show("PE3有新版本，是否进行更新？", "提示", MessageBoxButton.YesNo,
                            MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return false;
                    break;
                //服务器上有新版本
                case UpdateNotify.Server:
                    if (
                        MessageBox.Show("PE3有新版本，是否进行更新？", "提示", MessageBoxButton.YesNo,
                            MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return false;
                    break;
                case UpdateNotify.Err:
                    MessageBox.Show("连接更新服务器超时,无法检测更新。", "提示", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                case UpdateNotify.SecondUpdate:
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void CreateUpdateSelfFiles()
        {
            _updateSelfFiles = new List<string>(0);
            _updateSelfFiles.Add("PE3Update.exe");
            _updateSelfFiles.Add("BrilaVia.ViewModel.dll");
            _updateSelfFiles.Add("Network.dll");
        }

        private void CreateUpdateFolderList()
        {
            _updateFolders = new List<string>(0);
            _updateFolders.Add(@"Configure");
            _updateFolders.Add(@"ModuleConfigure\..\GISMapManage");
            _updateFolders.Add(@"PVGSDK");
            _updateFolders.Add(@"SysData");
        }

        private void UpdateClientXml()
        {
            // Loads the updater's settings file; Save below writes the changes back.
            ClientManage clientmanage = ClientManage.Load(_clientXml);
            // The server address in the file follows the parameter, so the updater uses the same
            // host that was pinged.
            if (clientmanage.ServerIP != _currentUpdateUrl)
            {
                clientmanage.ServerIP = _currentUpdateUrl;
            }

            if (string.IsNullOrWhiteSpace(clientmanage.TempFilePath))
            {
                clientmanage.TempFilePath = _updateTempDir;
            }
            // A TempFilePath already stored in the file wins over the default, and this field is
            // then used for all later temp copies and deletes.
            _updateTempDir = clientmanage.TempFilePath;
            ClientConfig clientconfig = clientmanage.LatestConfig();
            // Only when the newest config reports UpdateSuccess are leftovers cleaned up and self
            // files installed.
            if (clientconfig.UpdateSuccess)
            {
                _updateSelfSuccess = clientconfig.UpdateSelfSuccess;
                // Clears .delete files first, so CopyFile's File.Move to the same .delete name
                // does not find an existing file and throw.
                DeleteOldFile();
                if (Directory.Exists(_updateTempDir))
                {
                    //未自更新,更新自身文件
                    if( _updateSelfSuccess)
                    {
                        DelTempFiles(_updateTempDir);
                    }
                    else
                    {
                        // Each self file found in the temp folder replaces its counterpart in the
                        // working directory; CopyFile skips any that are missing.
                        foreach (string f in _updateSelfFiles)
                        {
                            CopyFile(string.Format(@"{0}\{1}", _updateTempDir, f), string.Format(@".\{0}", f));
                        }

                        //更新完后删除更新文件
                        DelTempFiles(_updateTempDir);
                    }
                        
                }
     

                // Set even when no temp folder existed, so the next start deletes the temp folder
                // instead of copying again.
                clientconfig.UpdateSelfSuccess = true;        //完成自动更新
            }

            // The config is stored back in the last slot of ClientConfigs, so that list must not
            // be empty here.
            clientmanage.ClientConfigs[clientmanage.ClientConfigs.Count - 1] = clientconfig;
            clientmanage.Save();
            // The model is created only after Save, from the updated ClientManage, and is the
            // object CheckUpdate queries.
            model = new UpdateApp(clientmanage, _ftpUsername, _ftpPassword);
            model.ErrorEvent += new UpdateApp.ErrorHandle(modelErrorEvent);
        }

        void modelErrorEvent(Exception ex)
        {
            // Errors raised by the model are only logged with the current time; they don't change
            // _isCheckUpdate.
            GlobalManager.DownloadLogM.AddLog(LogTypes.BELLETO, LogLevels.Error, DateTime.Now, ex.Message);
        }

        /// <summary>
        /// 检测远端主机连接是否畅通
        /// </summary>
        /// <param name="ftpIp">远程主机IP地址</param>
        /// <returns>true,畅通</returns>
        private bool CheckConnected(string ftpIp)
        {
            Ping ping = new Ping();

            try
            {
                // A blank address is reported as unreachable without sending a ping.
                if (string.IsNullOrWhiteSpace(ftpIp))
                {
                    return false;
                }
                // Waits up to 5000 ms. Ping accepts a host name or an address; text it cannot
                // resolve throws and ends in the catch as false.
                PingReply reply = ping.Send(ftpIp, 5000);

                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on every path, including the early return for a blank address.
                ping.Dispose();
            }
        }

        private void UpdateDone()
        {
            // Copies the self files from the temp folder into the working directory, then deletes
            // the whole temp folder, the same steps as the branch in UpdateClientXml.
            if (_updateSelfFiles == null || _updateSelfFiles.Count == 0) return;
            foreach (string f in _updateSelfFiles)
            {
                CopyFile(string.Format(@"{0}\{1}", _updateTempDir, f), string.Format(@".\{0}", f));    //升级文件
            }
            DelTempFiles(_updateTempDir);
        }

        /// <summary>
        /// 文件拷贝
        /// </summary>
        /// <param name="source">源文件路径</param>
        /// <param name="target">目标文件路径</param>
        private void CopyFile(string source, string target)
        {
            // A missing source is skipped without error.
            if (!File.Exists(source)) return;
            if (File.Exists(target))
            {
                // A running process named like the target, e.g. Tool for .\Tool.exe, is ended so
                // the file can be moved aside.
                KillProcess( Path.GetFileNameWithoutExtension(target));
                // The old file is kept as target.delete until DeleteOldFile removes it on a later
                // run.
                File.Move(target, target + ".delete");
            }
            else
            {
                // For a path like .\Name.dll the directory is ".", which already exists.
                if (!Directory.Exists(Path.GetDirectoryName(target)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                }
            }
            // The target no longer exists at this point, so Copy without overwrite can create it.
            File.Copy(source, target);
        }

        /// <summary>
        /// fullpath删除
        /// </summary>
        /// <param name="filepath"></param>
        private void DelTempFiles(string filepath)
        {
            // Removes the folder and all its contents; the folder must exist, which
            // UpdateClientXml checks before calling.
            Directory.Delete(filepath, true);
        }

        /// <summary>
        /// 关进进程
        /// </summary>
        /// <param name="target">进程名称</param>
        private void KillProcess(string target)
        {
            if (!string.IsNullOrEmpty(target))
            {
                // The check is case-sensitive; CopyFile already passes a name without extension,
                // so this only trims full names ending in lowercase .exe.
                if (target.EndsWith(".exe"))
                {
                    target = target.Substring(0, target.LastIndexOf('.'));
                }
                try
                {
                    System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

                    foreach (System.Diagnostics.Process pro in processes)
                    {
                        // The match ignores case, and every matching process is killed, with a 100
                        // ms pause after each.
                        if (string.Equals(pro.ProcessName, target, StringComparison.CurrentCultureIgnoreCase))
                        {
                            pro.Kill();
                            pro.Dispose();
                            Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void DeleteOldFile()
        {
            string p = Directory.GetCurrentDirectory();

            // Walks every subfolder of the current directory, not only the top level.
            string[] path = Directory.GetFiles(p, "*.*", SearchOption.AllDirectories);
            foreach (string f in path)
            {
                // The comparison is case-sensitive, so only the exact extension CopyFile appends
                // is removed; e.g. Name.dll.delete has the extension .delete and is deleted.
                if (Path.GetExtension(f) == ".delete")
                {
                    File.Delete(f);
                }
            }
        }

        #endregion
    }
}
