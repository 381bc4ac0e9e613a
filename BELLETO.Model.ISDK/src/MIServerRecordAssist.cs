/*
 * Record operations for one related encoder. It queries server records into ServerRocordList and
 * downloads them to a file or continues a download. It also runs a client-side recording, starts
 * and stops server recording, and raises RecordUpdateEvent.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIServerRecordAssist
    {
         MIEntity RelationEncoder { get; set; }
         List<MRecord> ServerRocordList { get; set; }
         MIClientRecordControl ClientRecordC { get; }
         bool QueryServerRecord(MQueryServerRecordInfo info);
         MIDownloadRecordControl DownloadRecord(MManageServerRecordInfo info, String filename);
         /// <summary>
         /// Unlike DownloadRecord, it returns nothing and takes an existing download control
         /// instead of handing back a new one.
         /// </summary>
         void ContinueDownloadRecord(MManageServerRecordInfo info, MIDownloadRecordControl control, String filename);
         /// <summary>
         /// Returns a control for the client recording; StopClientRecord takes no argument.
         /// </summary>
         MIClientRecordControl StartClientRecord(String filename);
         bool StopClientRecord();

         /// <summary>
         /// 开始录像不保存
         /// </summary>
         bool StartServerRecord();

         /// <summary>
         /// 停止不保存录像
         /// </summary>
         bool StopServerRecord();
         event InfoUpdateHandler RecordUpdateEvent;
    }
}
