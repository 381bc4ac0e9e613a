/*
 * Maintains the list of local recording files shown in the UI and persists it to an XML data file
 * through MLocalRecordAssist. On construction it either rebuilds the tree from saved records or,
 * when nothing is saved, scans the download, client and event-link directories for .mbf files on a
 * background task. Saved records with a Remark are nested under a group node whose FilePath holds
 * that Remark. Entries also arrive from a file dialog or through AddRecordToList, and the
 * persisted list is saved after adds, deletions and scans. A show-type filter hides top-level
 * entries of other types, and deletion closes any open video views first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class LocalRecordOpertaor : ConfigControl
    {
        private readonly string _downloadPath;
        private readonly string _localrecordPath;
        private readonly string _eventRecordPath;
        private readonly MLocalRecordAssist _localRecordA;
        private readonly string _moduleUseType;
        /// <summary>
        /// Empty means no filter. Assigning this field directly skips the visibility pass that the
        /// LocalRecordShowType setter runs.
        /// </summary>
        public LocalRecordTypes _localRecordShowType;
        /// <summary>
        /// Serializes directory scans, since both InitData and ExRefreshCommand start
        /// GetDefaultLocalRecords on a thread-pool task, and two scans would otherwise edit the
        /// shared record list at once.
        /// </summary>
        private readonly object _objLock = new object();

        public LocalRecordOpertaor(string moduleUseType)
        {
            _moduleUseType = moduleUseType;
            // The three paths are captured once here, and AddRecordToList compares against these
            // stored values.
            _downloadPath = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.DownloadRecord).Path;
            _localrecordPath = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.ClientRecord).Path;
            _eventRecordPath = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.EventLinkRecord).Path;
            string localrecordDatafilename = GlobalMethod.GetConfigFilename(@"MonitorManage\LocalRecordData.xml");
            // Loads the persisted record list; InitData below depends on it already being
            // populated.
            _localRecordA = new MLocalRecordAssist(localrecordDatafilename);
            InitData();
        }
        /// <summary>
        /// 初始化配置文件。
        /// </summary>
        protected sealed override void InitData()
        {
            if (_localRecordA.LocalRecordList.Count == 0)
            {
                // With no saved records the directories are scanned off the UI thread; the scan
                // marshals each new entry back through the dispatcher.
                Task.Factory.StartNew(GetDefaultLocalRecords);
            }
            else
            {
                foreach (var localrec in from mlocalrecord in _localRecordA.LocalRecordList
                                         select new LocalRecord(mlocalrecord, _moduleUseType)
                                         {
                                             ParentObject = this
                                         })
                {
                    // A blank Remark means an ungrouped top-level record. Otherwise the first
                    // record with a given Remark creates a group node and later ones join it, so
                    // two records sharing one Remark become two children of one group.
                    if (string.IsNullOrWhiteSpace(localrec.Remark)) ObjectControlS.Add(localrec);
                    else
                    {
                        var parent = ObjectControlS.FirstOrDefault(x => ((LocalRecord)x).FilePath == localrec.Remark);
                        if (parent == null)
                        {
                            // The group's own model is never added to LocalRecordList, so it is
                            // rebuilt from its children's Remark on each load.
                            var group = new LocalRecord(new MLocalRecord { FilePath = localrec.Remark, BeginDateTime = DateTime.Now, EndDateTime = DateTime.Now, LocalReocrdType = localrec.LocalRecordType }, _moduleUseType, true) { ParentObject = this };
                            group.ObjectControlS.Add(localrec);
                            ObjectControlS.Add(group);
                        }
                        else
                            ((LocalRecord) parent).ObjectControlS.Add(localrec);
                    }
                }
            }
        }
        /// <summary>
        /// 遍历三个默认下载路径
        /// </summary>
        private void GetDefaultLocalRecords()
        {
            lock (_objLock)
            {
                // Empty or missing directories are skipped; each existing one is scanned and its
                // files tagged with the matching record type.
                if (!string.IsNullOrEmpty(_downloadPath) && Directory.Exists(_downloadPath)) GetFoldAll(_downloadPath, LocalRecordTypes.Download);
                if (!string.IsNullOrEmpty(_localrecordPath) && Directory.Exists(_localrecordPath)) GetFoldAll(_localrecordPath, LocalRecordTypes.Client);
                if (!string.IsNullOrEmpty(_eventRecordPath) && Directory.Exists(_eventRecordPath)) GetFoldAll(_eventRecordPath, LocalRecordTypes.Event);
                // Saved once after all three scans, then the base initialization runs under the
                // same lock.
                _localRecordA.SaveData();

                base.InitData();
            }
        }

        /// <summary>
        /// 遍历本地文件下的所有视频文件数据。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="localRecordType"></param>
        private void GetFoldAll(string path, LocalRecordTypes localRecordType)
        {
            var fileinfos = DirectoryCom.CheckDirectory(path, ".mbf");
            foreach (var fileinfo in fileinfos)
            {
                // Files already present under this path are skipped, so rescanning does not
                // duplicate entries.
                var localrecord = GetObjectControl(fileinfo.FullName) as LocalRecord;
                if (localrecord == null)
                {
                    // The model joins the persisted list here on the scanning thread, before the
                    // existence check in AddLocalObjectS runs on the UI thread.
                    var mlocalrecord = new MLocalRecord { FilePath = fileinfo.DirectoryName + @"\" + fileinfo.Name, LocalReocrdType = localRecordType };
                    _localRecordA.LocalRecordList.Add(mlocalrecord);
                    // Initial visibility follows the current filter the same way
                    // LocalRecordShowTypeChanged applies it.
                    localrecord = new LocalRecord(mlocalrecord, _moduleUseType)
                    {
                        ParentObject = this,
                        ControlVis = (_localRecordShowType == LocalRecordTypes.Empty || localRecordType == _localRecordShowType ? Visibility.Visible : Visibility.Collapsed)
                    };
                    // ObjectControlS is bound to the UI, so each addition is made synchronously on
                    // the dispatcher thread.
                    Application.Current.Dispatcher.Invoke(new Action<object>(AddLocalObjectS), localrecord);
                }
            }
        }

        private void AddLocalObjectS(object obj)
        {
            // The file is checked again at add time; one that vanished since the scan is not
            // shown.
            if (File.Exists(((LocalRecord)obj).FilePath))
                ObjectControlS.Add((LocalRecord)obj);
        }

        public LocalRecordTypes LocalRecordShowType
        {
            get { return _localRecordShowType; }
            set
            {
                _localRecordShowType = value;
                // Setting the filter reapplies visibility to the top-level entries before raising
                // the change notification.
                LocalRecordShowTypeChanged();
                NotifyChange();
            }
        }

        /// <summary>
        /// 本地录像类型变更调整视图。
        /// </summary>
        private void LocalRecordShowTypeChanged()
        {
            // Only top-level entries are touched; children inside groups keep their visibility.
            // With the filter set to Event, a Download entry becomes Collapsed and an Event entry
            // Visible.
            foreach (LocalRecord local in ObjectControlS)
            {
                if (_localRecordShowType == LocalRecordTypes.Empty || local.LocalRecordType == _localRecordShowType) local.ControlVis = Visibility.Visible;
                else local.ControlVis = Visibility.Collapsed;
            }
        }

        public override void DelChildControl(ControlData controlData)
        {
            var selectedlist = GetSelectList(controlData);
            // Nothing happens without a selection, and the user must answer Yes before any record
            // is closed or removed.
            if (selectedlist != null && selectedlist.Count > 0)
            {
                var resutl = Xceed.Wpf.Toolkit.MessageBox.Show("确认删除选中文件？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (resutl != MessageBoxResult.Yes) return;
                foreach (var localRecord in from LocalRecord localRecord in selectedlist
                                            select localRecord)
                {
                    // Open video views are closed before the entry is removed.
                    CloseRecord(localRecord);
                    localRecord.OnDelectedCmd();
                    //删除本地某录像段
                    if (localRecord.IsGroup == Visibility.Collapsed)
                    {
                        //删除组信息
                        DeleteGroupInfo(localRecord);
                        // In this branch only the children's models leave the persisted list; the
                        // entry itself is removed from the top-level collection.
                        ObjectControlS.Remove(localRecord);
                    }
                    else
                    {
                        // Otherwise the entry is looked up as a child of the group named by its
                        // Remark, falling back to the top level when no such group exists, and its
                        // own model is dropped from the persisted list.
                        var group = ObjectControlS.FirstOrDefault(x => ((LocalRecord)x).FilePath == localRecord.Remark);
                        if (group != null) ((LocalRecord)group).ObjectControlS.Remove(localRecord);
                        else ObjectControlS.Remove(localRecord);
                        _localRecordA.LocalRecordList.Remove(localRecord.LocalRecordItem);
                    }
                }
                // Saved once after the whole selection is processed.
                _localRecordA.SaveData();
            }
        }

        private void DeleteGroupInfo(LocalRecord localRecord)
        {
            foreach (LocalRecord child in localRecord.ObjectControlS)
            {
                _localRecordA.LocalRecordList.Remove(child.LocalRecordItem);
            }
        }

        protected override void ExRefreshCommand()
        {
            // A snapshot is iterated because entries are removed from ObjectControlS inside the
            // loop.
            var localRecords = ObjectControlS.Cast<LocalRecord>().ToList();
            foreach (var localRecord in localRecords)
            {
                // Only top-level entries are checked: externally added ones stay and are flagged
                // when their file is missing, while all others are dropped to be rediscovered by
                // the scan started below.
                if (localRecord.LocalRecordType == LocalRecordTypes.Added)
                {//外部添加文件检测文件是否存在
                    if (!File.Exists(localRecord.LocalRecordItem.FilePath))
                        localRecord.ErrorMsg = "无效";
                }
                else
                {//内部文件移除重新加载
                    _localRecordA.LocalRecordList.Remove(localRecord.LocalRecordItem);
                    ObjectControlS.Remove(localRecord);
                }
            }
            // The rescan runs off the UI thread under _objLock and re-adds files from the three
            // directories.
            Task.Factory.StartNew(GetDefaultLocalRecords);
        }
        /// <summary>
        /// 将外部录像文件添加到本地列表显示，位于外部文件分类下。
        /// </summary>
        protected override void ExAddCommand()
        {
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "mbf files (*.mbf)|*.mbf|smf files (*.smf)|*.smf"
            };
            // ShowDialog returns a nullable bool whose Value is true only when the user confirmed
            // a selection.
            if (openFileDialog.ShowDialog().Value)
            {
                var filepaths = openFileDialog.FileNames;
                foreach (var filepath in filepaths)
                {
                    // Every chosen file is grouped under the same fixed external-add label.
                    AddRecordToList(filepath, "外部添加");
                }
            }
        }

        public void AddRecordToList(string filepath, string entityName)
        {
            // The type comes from an exact string match of the file's directory against the
            // configured paths, so a directory differing only in case or a trailing separator
            // falls through to Added. A file whose directory equals _eventRecordPath is typed
            // Event.
            if (Path.GetDirectoryName(filepath) == _downloadPath)
            {
                AddRecordToList(filepath, LocalRecordTypes.Download, entityName);
            }
            else if (Path.GetDirectoryName(filepath) == _localrecordPath)
            {
                AddRecordToList(filepath, LocalRecordTypes.Client, entityName);
            }
            else if (Path.GetDirectoryName(filepath) == _eventRecordPath)
            {
                AddRecordToList(filepath, LocalRecordTypes.Event, entityName);
            }
            else
            {
                AddRecordToList(filepath, LocalRecordTypes.Added, entityName);
            }
        }
        private void AddRecordToList(string filepath, LocalRecordTypes localRecordState, string parentEntityName = "")
        {
            // Paths already in the list are ignored.
            if (GetObjectControl(filepath) as LocalRecord == null)
            {
                var mlocalrecord = new MLocalRecord { FilePath = filepath, LocalReocrdType = localRecordState, Remark = parentEntityName };
                var localrecord = new LocalRecord(mlocalrecord, _moduleUseType)
                {
                    ParentObject = this
                };
                // Groups are found by matching their FilePath to the entity name, the same key
                // InitData uses when rebuilding groups from Remark.
                var parent =
                    ObjectControlS.FirstOrDefault(x => ((LocalRecord) x).FilePath == parentEntityName);
                if (parent == null)
                {
                    // A new group takes the type of its first record.
                    LocalRecord group = new LocalRecord(new MLocalRecord { FilePath = localrecord.Remark, BeginDateTime = DateTime.Now, EndDateTime = DateTime.Now, LocalReocrdType = localrecord.LocalRecordType }, _moduleUseType, true) { ParentObject = this };
                    group.ObjectControlS.Add(localrecord);
                    // Exceptions from adding to the collection are swallowed, and the model is
                    // still added and saved below.
                    try
                    {
                        ObjectControlS.Add(group);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                else
                {
                    try
                    {
                        ((LocalRecord) parent).ObjectControlS.Add(localrecord);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                _localRecordA.LocalRecordList.Add(mlocalrecord);
                // Each added file is saved immediately, so adding several files writes the data
                // file once per file.
                _localRecordA.SaveData();
            }
        }
        /// <summary>
        /// 保存本地录像数据
        /// </summary>
        public void SaveData()
        {
            _localRecordA.SaveData();
        }

        //关闭本地列表源视频列表上的或在视图上剔除
        private void CloseRecord(LocalRecord localRecord)
        {
            // The monitor-management module is looked up from the main menu; when it is absent
            // nothing is closed.
            var monitormanage = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if(monitormanage != null)
            {
                // When IsGroup is Collapsed each child is closed in the video view; otherwise the
                // entry itself is closed.
                if (localRecord.IsGroup == Visibility.Collapsed)
                {
                    foreach (ControlData file in localRecord.ObjectControlS)
                    {
                        monitormanage.VideoViewOper.CloseByObject(file);
                    }
                }
                else
                {
                    monitormanage.VideoViewOper.CloseByObject(localRecord);
                }
            }
        }

        public void PlayReocrdByPath(string filepath)
        {
            // Unknown paths are ignored; a match is played through its own play command.
            var localrecord = GetObjectControl(filepath) as LocalRecord;
            if (localrecord != null) localrecord.OnPlayCmd();
        }
    }
}
