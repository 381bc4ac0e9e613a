/*
 * Dialog model for downloading one selected time range of an encoder's recordings. OpenManageWin
 * shows the dialog bound to this object. Confirming runs ExOKCommand, which checks the span,
 * builds a file path in the download directory and queues a DownloadControl on the global download
 * manager. It then shows a start popup and finally runs the base OK handling.
 */
using System;
using System.Windows;
using Xceed.Wpf.Toolkit;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    #region TimeLineRegionOperator

    public class TimeLineRegionOperator : ConfigControl
    {
        private readonly Entity _relationEncoder;

        /// <summary>
        /// Fixed at construction and copied into the download record; the range times, by contrast,
        /// stay editable.
        /// </summary>
        private readonly int _levelID;

        public TimeLineRegionOperator(DateTime beginTime, DateTime endTime, Entity entity, int levelID)
        {
            _relationEncoder = entity;
            BeginDateTime = beginTime;
            EndDateTime = endTime;

            _levelID = levelID;
        }

        private DateTime _beginDateTime;
        public DateTime BeginDateTime
        {
            get { return _beginDateTime; }
            set
            {
                _beginDateTime = value;
                NotifyChange();
            }
        }

        private DateTime _endDateTime;
        public DateTime EndDateTime
        {
            get { return _endDateTime; }
            set
            {
                _endDateTime = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// When DownloadTest fails it returns before anything is queued and before base.ExOKCommand
        /// runs.
        /// </summary>
        protected override void ExOKCommand()
        {
            if (!DownloadTest()) return;

            var downloadFileName = "Download_" + _relationEncoder.ControlName + "_" +
                BeginDateTime.ToString("yyyyMMddHHmmss") + "_" + EndDateTime.ToString("yyyyMMddHHmmss");

            var recordFileName = GlobalBinding.Instance.SysConfigOper.OptionOper.SaveDirOper.GetDirByType(SaveDirTypes.DownloadRecord)
                    .GetFreeFilePath(downloadFileName) + ".mbf";

            // The record assist is reached through the encoder's ServerRecordOperator, so the
            // download uses the same source as the record list.
            var serverRecord = _relationEncoder.RTEncoderCtrl.ServerRecordOper.ServerRecordA;

            var dr = new MDownloadRecord
            {
                ObjName = serverRecord.RelationEncoder.ObjName,
                BeginDateTime = BeginDateTime,
                EndDateTime = EndDateTime,
                FilePath = recordFileName,
                LevelID = _levelID
            };

            var downloadControl = new DownloadControl(serverRecord, dr)
            {
                ParentObject = GlobalBinding.Instance.SysConfigOper.DownloadOper
            };

            GlobalBinding.Instance.SysConfigOper.DownloadOper.AddDownload(downloadControl);

            ShowPopWin(downloadControl);

            base.ExOKCommand();
        }

        private void ShowPopWin(DownloadControl downloadControl)
        {
            var winData = new MsgPopData
            {
                WinName = "下载开始",
                RefStr = "DownloadStartTipCtl",
                DataContext = downloadControl,
                ShowTime = 10
            };

            GlobalManager.EventAggreator.GetEvent<ShowMsgPopWithCtlEvent>().Publish(winData);
        }

        /// <summary>
        /// 对下载的录像进行判断
        /// </summary>
        /// <returns></returns>
        private bool DownloadTest()
        {
            // Rejects begin later than end, spans under 5 seconds, and spans of 24 hours or more.
            // Equal times pass the first check but fail the second; 23:59:59 passes, while exactly
            // 24 hours fails.
            if (DateTime.Compare(BeginDateTime, EndDateTime) > 0)
            {
                MessageBox.Show("开始时间不能晚于结束时间！");
                return false;
            }

            if ((EndDateTime - BeginDateTime).TotalSeconds < 5)
            {
                MessageBox.Show("时间跨度小于5秒，不能执行下载！");
                return false;
            }

            if ((EndDateTime - BeginDateTime).TotalHours >= 24)
            {
                MessageBox.Show("时间跨度大于24小时，不能执行下载！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes a window request for the region download control with this operator as
        /// DataContext.
        /// </summary>
        public void OpenManageWin()
        {
            var winData = new WindowData
            {
                WinName = "框选下载",
                RefStr = "RegionDownloadCtl",
                DataContext = this
            };

            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }
    }

    #endregion
}
