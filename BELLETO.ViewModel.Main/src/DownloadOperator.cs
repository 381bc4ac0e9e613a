/*
 * Manages a queue of file downloads and the saved list of download records behind a download
 * manager window. The records are loaded from an XML file, and InitData turns them into
 * DownloadControl items the first time they are needed. DownloadList holds only items queued in
 * this session, in order, while ObjectControlS holds every shown item. The _isStartDownloading
 * flag lets one download run at a time: AddDownload starts the first item, and
 * DownloadCompleteAndGotoNext picks the next Waiting item. Records are written to disk when the
 * list is cleared, when one record is removed, and at exit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 下载管理
    /// </summary>
    public class DownloadOperator : ConfigControl
    {
        #region 设置变量
        #region 包类变量
        /// <summary>
        /// 下载记录controller
        /// </summary>
        private readonly MDownloadRecordAssist _downloadRecordA;
        /// <summary>
        /// Set by the first InitData call so that saved records are loaded once; later calls do
        /// nothing.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// True while the queue is running; AddDownload and DownloadCompleteAndGotoNext use it to
        /// decide whether to start an item now.
        /// </summary>
        private bool _isStartDownloading;
        private List<DownloadControl> _downloadList;

        /// <summary>
        /// 是否开始下载
        /// </summary>
        public bool IsStartDownloading
        {
            get => _isStartDownloading;
	        set
	        {
                _isStartDownloading = value;
	        }
        }

        /// <summary>
        /// 下载列表
        /// </summary>
        public List<DownloadControl> DownloadList
        {
            // Created on first access, so callers never get null.
            get { return _downloadList ?? (_downloadList = new List<DownloadControl>()); }
        }

        /// <summary>
        /// 窗口是否已经显示
        /// </summary>
        public bool IsWinShow = false;
        #endregion
        #endregion
        #region 构造函数
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DownloadOperator()
        {
            //控制命令
            string configFilename = GlobalMethod.GetConfigFilename("ServerRecordManage\\ServerRecordInfo.xml");
            // Owns the saved record list; any in-memory change must be followed by SaveData to
            // reach the file.
            _downloadRecordA = new MDownloadRecordAssist(configFilename);

            // The base command opens the download manager window.
            _controlCommand = new DelegateCommand(p => ExViewDownloadManage());
        }
        #endregion
        #region 包类方法

        #region 基类重写
        protected override void InitData()
        {
            if (!_isInit)
            {
                _isInit = true;
                // A record whose ObjName matches no entity is skipped, so it is not shown but
                // stays in the saved list.
                foreach (MDownloadRecord item in _downloadRecordA.DownloadRecordList)
                {
                    MIEntity entity = GlobalSDKData.EntityA.GetEntityByObj(item.ObjName);
                    if (entity != null)
                    {
                        MIServerRecordAssist serverRecordA = entity.ServerRecordA;
                        DownloadControl popControl = new DownloadControl(serverRecordA, item)
                        {
                            ParentObject = this
                        };
                        // Restored items go only into ObjectControlS, not DownloadList, so they
                        // are shown but never started by the queue.
                        ObjectControlS.Add(popControl);
                    }
                }
            }
        }
        /// <summary>
        ///     清空列表命令
        /// </summary>
        private ICommand _clearListCmd;
        public ICommand ClearListCmd
        {
            get
            {
                return _clearListCmd ?? (_clearListCmd =
                    new DelegateCommand(p => ExClearListCmd()));
            }
        }
        private void ExClearListCmd()
        {
            // Clearing the flag first makes any DownloadCompleteAndGotoNext call during the
            // cancels below return at once, so no Waiting item is started.
            _isStartDownloading = false;
            DownloadList.Clear();
            foreach (DownloadControl downloadControl in ObjectControlS)
            {
                if (downloadControl.DownloadStatusType == DownloadStatusTypes.Downloading)
                    downloadControl.CancleDownloadCmd.Execute(null);
            }
            ObjectControlS.Clear();
            _downloadRecordA.DownloadRecordList.Clear();
            _downloadRecordA.SaveData();
        }
        #endregion

        #region 方法

        /// <summary>
        ///     添加下载项
        /// </summary>
        /// <param name="downloadControl"></param>
        public void AddDownload(DownloadControl downloadControl)
        {
            // Loads saved records first so the new item is added after them rather than being
            // mixed into a later load.
            InitData();
            if (downloadControl.IsFilePlaying(downloadControl.FilePath)) return;
            // Starts at once when the queue is empty or idle; otherwise the item waits for
            // DownloadCompleteAndGotoNext.
            if (DownloadList.Count == 0 || !_isStartDownloading)
            {
                _isStartDownloading = true;
                downloadControl.StartDownload();
            }
            ObjectControlS.Add(downloadControl);
            DownloadList.Add(downloadControl);
            // The record is added in memory only; it is saved later by SaveData calls elsewhere in
            // this class.
            _downloadRecordA.DownloadRecordList.Add(downloadControl.DownloadRecordItem);
        }

        /// <summary>
        ///     当一个下载完成后 查找下一个所有下载项的数据
        /// </summary>
        /// <param name="oldDownloadControl"></param>
        public void DownloadCompleteAndGotoNext(DownloadControl oldDownloadControl)
        {
            if (!_isStartDownloading) return;
            // If the item is not found the index is -1, so the check below looks at the first
            // item.
            int index = DownloadList.IndexOf(oldDownloadControl);
            // Example: with 3 items and item 0 just finished, index 0 < 2, so item 1 starts if it
            // is Waiting. If item 2 finished, the list is searched from the start.
            if (index < DownloadList.Count - 1)
            {
                if (DownloadList[index + 1].DownloadStatusType == DownloadStatusTypes.Waiting)
                {
                    DownloadList[index + 1].StartDownload();
                }
                else
                {
                    // Find scans from the head, so an earlier Waiting item can be chosen over
                    // later ones.
                    DownloadControl control = DownloadList.Find(p => p.DownloadStatusType == DownloadStatusTypes.Waiting);
                    if (null != control)
                        control.StartDownload();
                    else
                        _isStartDownloading = false;
                }
            }
            else
            {
                DownloadControl control = DownloadList.Find(p => p.DownloadStatusType == DownloadStatusTypes.Waiting);
                if (null == control)
                {
                    _isStartDownloading = false;
                }
                else
                {
                    control.StartDownload();
                }
            }
        }

        /// <summary>
        ///     全部停止下载并清空下载列表
        /// </summary>
        public void StopAllDownload()
        {
            // Does nothing when the queue is idle, even if DownloadList still holds items.
            if (!_isStartDownloading) return;
            _isStartDownloading = false;
            foreach (DownloadControl downloadControl in DownloadList)
            {
                // Sets the status directly instead of running the cancel command; ObjectControlS
                // and the saved records are kept.
                downloadControl.DownloadStatusType = DownloadStatusTypes.Cancle;
            }
            DownloadList.Clear();
        }

        /// <summary>
        ///     移除某一项下载
        /// </summary>
        /// <param name="mserverinfo"></param>
        public void RemoveSave(MDownloadRecord mserverinfo)
        {
            // Removes the record and saves at once; the matching DownloadControl is not touched
            // here.
            _downloadRecordA.DownloadRecordList.Remove(mserverinfo);
            _downloadRecordA.SaveData();
        }

        /// <summary>
        ///     测试该文件是否已经下载过
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool TestIsDownloaded(string filename)
        {
            foreach (DownloadControl downloadControl in ObjectControlS)
            {
                // Paths are compared as exact, case-sensitive strings.
                if (filename != downloadControl.FilePath) continue;
                // The prompt is skipped when GlobalVMData.IsDownLoadAllRecord is set; the method
                // still returns true for a match.
                if (!GlobalVMData.IsDownLoadAllRecord)
                {
                    MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show("该文件已在下载列表中，是否打开【下载管理】查看", "提示", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        ExViewDownloadManage();
                        downloadControl.IsSelected = true;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        ///     程序退出时停止下载，并删除未完成的文件
        /// </summary>
        public void AppExit()
        {
            //取消所有下载
            DownloadControl[] downloadControls = DownloadList.ToArray();
            // Loops over a snapshot so that changes to DownloadList during cancellation cannot
            // break the loop.
            foreach (DownloadControl downloadControl in downloadControls)
            {
                if (downloadControl.DownloadStatusType != DownloadStatusTypes.Completed)
                    downloadControl.OnCancleDownloadCmd();
            }
            _downloadRecordA.SaveData();
            // Runs after cancellation, so the statuses checked there include the ones set during
            // cancellation.
            RemoveNotCompleteFiles();
        }

        /// <summary>
        ///     显示下载管理窗口
        /// </summary>
        private void ExViewDownloadManage()
        {
            InitData();
            WindowData wd = new WindowData
            {
                WinName = "下载管理",
                RefStr = "DownloadManageCtl",
                DataContext = this,
                IsDialog = false
            };
            // The window shows this object as its DataContext and is not modal.
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(wd);
        }

        /// <summary>
        ///     删除未完成的文件
        /// </summary>
        private void RemoveNotCompleteFiles()
        {
            foreach (DownloadControl downloadControl in ObjectControlS)
            {
                // Only items in any other state (for example cancelled) have their partial file
                // deleted.
                if (downloadControl.DownloadStatusType == DownloadStatusTypes.Downloading ||
                    downloadControl.DownloadStatusType == DownloadStatusTypes.Completed ||
                    downloadControl.DownloadStatusType == DownloadStatusTypes.Waiting) continue;
                if (!File.Exists(downloadControl.FilePath)) continue;
                // Errors are ignored so that one file that cannot be deleted does not stop the
                // rest.
                try
                {
                    Trace.WriteLine(downloadControl.FilePath);
                    File.Delete(downloadControl.FilePath);
                }
// ReSharper disable EmptyGeneralCatchClause
                catch (System.Exception)
// ReSharper restore EmptyGeneralCatchClause
                {
                }
            }
        }
        #endregion
        #endregion
    }
}
