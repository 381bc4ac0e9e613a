/*
 * Wraps the network SDK calls that list, start, stop and download recordings on a server for one
 * encoder entity, and controls playback of a recording by time. For each call, MServerRecordAssist
 * takes the handle of the entity's host server and the part of the entity's name before '&'.
 * QueryServerRecord first clears ServerRocordList. During the SDK call, the callback adds one
 * MRecord per segment; the list is then sorted by start time and sent out through
 * RecordUpdateEvent. DownloadRecord, ContinueDownloadRecord and StartClientRecord open the output
 * file before starting a stream, and DownloadRecord and StartClientRecord close and delete that
 * file again when the start call fails. MTimePlayControl turns DateTime values into millisecond
 * offsets from BeginPlayTime and sends seeks and position reads to the network, player or file SDK
 * according to PlaybackType.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using ValroRio.Log;
using ValroRio.Event;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 服务器录像助手对象
    /// </summary>
    [Serializable()]
    public class MServerRecordAssist : MIServerRecordAssist
    {
        /// <summary>
        /// NP_NET_QueryRecord回调函数
        /// </summary>
        private NP_NetSDK.CallBack_OnListSegments _recordCallBack;
        /// <summary>
        /// NP_NET_QueryRecordEx回调函数
        /// </summary>
        private NP_NetSDK.CallBack_OnListSegmentsEx _recordCallBackEx;
        #region MIServerRecordAssist 成员

        /// <summary>
        /// Keeps the entity whose host server and name every SDK call in this class uses; the
        /// segment list starts empty.
        /// </summary>
        public MServerRecordAssist(MIEntity entity)
        {
            RelationEncoder = entity;
            ServerRocordList = new List<MRecord>();
        }

        /// <summary>
        /// Each SDK call casts HostServer to MServer, so a host of any other type makes that cast
        /// throw InvalidCastException.
        /// </summary>
        public MIEntity RelationEncoder { get; set; }
        /// <summary>
        /// Filled only by the listing callbacks and cleared at the start of every query.
        /// </summary>
        public List<MRecord> ServerRocordList { get; set; }

        /// <summary>
        /// NonSerialized on the backing field keeps the delegate and its subscribers out of
        /// serialization of this Serializable object.
        /// </summary>
        [field: NonSerialized()]
        public event InfoUpdateHandler RecordUpdateEvent;

        /// <summary>
        /// Set only by a successful StartClientRecord, so it always refers to the most recently
        /// started client recording.
        /// </summary>
        public MIClientRecordControl ClientRecordC { get; private set; }
        #endregion
        #region 重载方法
        /// <summary>
        /// 查询服务器录像
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool QueryServerRecord(MQueryServerRecordInfo info)
        {
            // The delegates are stored in fields and created once, which keeps them reachable for
            // as long as native code may call them.
            if (_recordCallBack == null)
                _recordCallBack = OnListTimes;
            if (_recordCallBackEx == null)
                _recordCallBackEx = OnListTimesEx;

            // Clearing first means that after the call the list holds only segments reported for
            // this query.
            ServerRocordList.Clear();

            //------响应NP_NET_StartRecord,必须将 编码器名称去掉&CID等字符,保留系统中的名称！！此处不然查询不到录像-----------------------------------
            var mHost = (MServer)RelationEncoder.HostServer;
            // Times are sent as 24-hour strings with milliseconds, in the format yyyy-MM-dd
            // HH:mm:ss.fff.
            var begindateTime = info.BeginDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var enddateTime = info.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string objName = RelationEncoder.ObjName;
            // Example: "cam1 &x" becomes "cam1"; a name with no '&' is only trimmed.
            objName = objName.Split('&')[0].Trim();

            // LevelID is sent both as the level, narrowed to short, and as the user parameter;
            // OnListTimes stores that parameter in each MRecord.LevelID.
            int errorNum = NP_NetSDK.NP_NET_QueryRecord(mHost.Handle, objName, (short)info.LevelID,
                begindateTime, enddateTime, _recordCallBack, info.LevelID);

            // On success the segments are sorted by start time and passed to subscribers as an
            // UpdateList notification, with the list itself as sender.
            if (ErrorHelper.TestErrorNum(errorNum, ""))
            {
                ServerRocordList.Sort((x, y) => DateTime.Compare(x.BeginDateTime, y.BeginDateTime));
                OnRecordUpdateListEvent(ServerRocordList);
            }

            // A failed query still leaves the list empty.
            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 开启服务器录像
        /// </summary>
        /// <returns></returns>
        public bool StartServerRecord()
        {
            string objName = string.Empty;
            int curhandle = 0;

            // Same name rule as the query, but the part before '&' is not trimmed here.
            var curHost = (MServer) RelationEncoder.HostServer;
            curhandle = curHost.Handle;
            objName = RelationEncoder.ObjName;
            objName = objName.Split('&')[0];
            int errorNum = NP_NetSDK.NP_NET_StartRecord(curhandle, objName);

            // When the first attempt returns -241, the call is repeated with the name also cut at
            // the first '@' and trimmed; for example "cam1@gw&x" gives "cam1@gw" and then "cam1".
            // Any other error code is returned as it is.
            if (errorNum == -241)//-------可能能在其上开启服务的录像，试下去掉后面的“@***”字符
            {
                objName = objName.Split('@')[0].Trim();
                errorNum = NP_NetSDK.NP_NET_StartRecord(curhandle, objName);
            }

            // The result reflects whichever attempt ran last.
            return ErrorHelper.TestErrorNum(errorNum, "开启服务器录像失败：");
        }

        /// <summary>
        /// 停止服务器录像
        /// </summary>
        /// <returns></returns>
        public bool StopServerRecord()
        {
            string objName = string.Empty;
            int curhandle = 0;

            var curHost = (MServer) RelationEncoder.HostServer;
            curhandle = curHost.Handle;
            objName = RelationEncoder.ObjName;
            objName = objName.Split('&')[0];
            // Uses the same name as StartServerRecord but has no '@' retry.
            int errorNum = NP_NetSDK.NP_NET_StopRecord(curhandle, objName);

            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 下载服务器录像
        /// </summary>
        /// <param name="info"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public MIDownloadRecordControl DownloadRecord(MManageServerRecordInfo info, string filename)
        {
            // The control opens the target file for the requested span before any SDK call; if
            // that fails, nothing is started and null is returned.
            var recordControl = new MDownloadRecordControl();
            if (!recordControl.WriteFile(info.BeginPlayTime, info.EndPlayTime, filename))
                return null;

            string begindateTime = info.BeginPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string enddateTime = info.EndPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

            //-----修正时间的字符串--------
            recordControl.BeginLongDateTime = begindateTime;
            // The control keeps the same millisecond strings that are sent to the SDK.
            recordControl.EndLongDataTime = enddateTime;

            string objName = string.Empty;
            int curhandle = 0;

            var curHost = (MServer) RelationEncoder.HostServer;
            curhandle = curHost.Handle;
            objName = RelationEncoder.ObjName;
            objName = objName.Split('&')[0];

            int returnHandle, errorNum;

            //-------响应9000平台--
            if (info.LevelID == 0 || ((IsPVGihostObject(RelationEncoder.ObjName) && 1 == info.LevelID)))
            {
                // The extended call is tried first for level 0, or for level 1 when
                // IsPVGihostObject, given the full untrimmed ObjName, reports a PVG host. It
                // passes -1 in the slot where ContinueDownloadRecord passes the last serial
                // number, and it uses the static StreamDataEx handler.
                errorNum = NP_NetSDK.NP_NET_StartDownloadStreamEx(curhandle, out returnHandle, objName, (short)info.LevelID,
                    begindateTime,
                    enddateTime,
                    -1,
                    -1, MDownloadRecordControl.StreamDataEx, recordControl.StreamRobbed,
                    recordControl.StreamMsg, 0);

                // Any nonzero result falls back to the basic call, which uses the instance handler
                // StreamData.
                if (errorNum != 0)
                {
                    errorNum = NP_NetSDK.NP_NET_StartDownloadStream(curhandle, out returnHandle, objName, (short)info.LevelID,
                        begindateTime,
                        enddateTime,
                        recordControl.StreamData, recordControl.StreamRobbed,
                        recordControl.StreamMsg, 0);
                }
            }
            else
            {
                // All other levels use only the basic call.
                errorNum = NP_NetSDK.NP_NET_StartDownloadStream(curhandle, out returnHandle, objName, (short)info.LevelID,
                begindateTime,
                enddateTime,
                recordControl.StreamData, recordControl.StreamRobbed,
                recordControl.StreamMsg, 0);
            }

            //下载录像，返回错误-20035，说明平台禁止下载录像
            if (errorNum == -20035)
            {
                // For -20035 the file is closed and deleted, but a control is still returned: it
                // carries the error code in LevelID and its Handle is not set, so callers can tell
                // this case apart from a null result.
                recordControl.CloseFile();
                if (File.Exists(filename)) File.Delete(filename);
                recordControl.LevelID = errorNum;
                return recordControl;
            }

            // Any other failure closes and deletes the file and returns null.
            if (!ErrorHelper.TestErrorNum(errorNum, ""))
            {
                recordControl.CloseFile();
                if (File.Exists(filename))
                    File.Delete(filename);
                return null;
            }


            // The SDK handle is stored only after a successful start.
            recordControl.Handle = returnHandle;

            return recordControl;
        }

        /// <summary>
        /// 继续下载服务器录像
        /// </summary>
        /// <param name="info"></param>
        /// <param name="control"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public void ContinueDownloadRecord(MManageServerRecordInfo info, MIDownloadRecordControl control, string filename)
        {
            // GlobalManager.bDDFlag is shared by the whole process and is set after a successful
            // resume; while it stays true, every call returns here and does nothing.
            if (GlobalManager.bDDFlag)
                return;

            // The control must be an MDownloadRecordControl: any other type gives null from the
            // as-cast, and the next line then throws NullReferenceException.
            var downLoady = control as MDownloadRecordControl;

            // Reopens the target file for the new span; on failure the control and the flag are
            // left unchanged.
            if (!downLoady.WriteFile(info.BeginPlayTime, info.EndPlayTime, filename))
                return;

            string begindateTime = info.BeginPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string enddateTime = info.EndPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

            // The last package serial number is passed in the slot where DownloadRecord passes -1.
            long lastserinum = control.LastPackageSeriNum;

            int errorNum = 0;
            int pHandle = 0;

            int result;
            if (!GlobalManager.bDDFlag)
            {
                // Only the extended call is made, with no fallback to the basic call, and the name
                // is cut at '&' without trimming.
                result = NP_NetSDK.NP_NET_StartDownloadStreamEx(RelationEncoder.HostServer.Handle, out pHandle, RelationEncoder.ObjName.Split('&')[0], (short)info.LevelID,
                    begindateTime,
                    enddateTime,
                    lastserinum,
                    -1, MDownloadRecordControl.StreamDataEx, downLoady.StreamRobbed,
                    downLoady.StreamMsg, 0);
                errorNum = result;
            }

            if (!ErrorHelper.TestErrorNum(errorNum, "")
                && !GlobalManager.bDDFlag)
            {
                // On failure only the file is closed; the control keeps its old handle.
                downLoady.CloseFile();

                GlobalManager.bDDFlag = false;
                return;
            }

            // On success the new SDK handle replaces the old one and the shared flag is set.
            downLoady.Handle = pHandle;
            GlobalManager.bDDFlag = true;
        }

        /// <summary>
        /// 启动客户端录像
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public MIClientRecordControl StartClientRecord(string filename)
        {
            // Any exception from opening the file or from the SDK call is caught and reported as
            // null.
            try
            {
                var recordControl = new MClientRecordControl();


                if (!recordControl.WriteFile(filename))
                    return null;

                string objName = string.Empty;
                int curhandle = 0;
                var curHost = (MServer) RelationEncoder.HostServer;
                curhandle = curHost.Handle;
                objName = RelationEncoder.ObjName;
                objName = objName.Split('&')[0];

                int returnHandle;
                // Starts a stream asynchronously and feeds its data to recordControl.StreamData;
                // the second callback is passed as null.
                int errorNum = NP_NetSDK.NP_NET_StartStreamByAsync(curhandle, out returnHandle, objName,
                    recordControl.StreamData, null, 0);
                if (!ErrorHelper.TestErrorNum(errorNum, ""))
                {
                    recordControl.CloseFile();
                    if (File.Exists(filename))
                        File.Delete(filename);
                    return null;
                }

                // ClientRecordC is replaced only here, after a successful start.
                ClientRecordC = recordControl;
                recordControl.Handle = returnHandle;
                return recordControl;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 停止客户端录像
        /// </summary>
        /// <returns></returns>
        public bool StopClientRecord()
        {
            // Returns false when no client recording has started on this object; otherwise returns
            // the control's own stop result.
            if (ClientRecordC == null)
                return false;
            return ClientRecordC.StopRecord();
        }
        #endregion

        #region 子方法

        /// <summary>
        /// 判读是否是PVG媒体网关和编码器
        /// </summary>
        /// <returns></returns>
        bool IsPVGihostObject(string objname)
        {
            // An empty DeviceList gives false at once, before EncoderList is scanned.
            if (GlobalSDKData.EntityA.DeviceList.Count == 0)
            {
                return false;
            }

            string stringhost = string.Empty;
            // Takes the Host of the last encoder whose ObjName matches exactly, so with duplicate
            // names the later entry wins.
            foreach (MIEntity babyinfo in GlobalSDKData.EntityA.EncoderList)
            {
                var fiberop = babyinfo;
                if (fiberop.ObjName == objname)
                {
                    stringhost = fiberop.Host;
                }
            }

            bool bisPVGIHost = false;
            // The IsPVGIHost flag of the last device with that Host wins; when no device matches,
            // the result is false.
            foreach (MIEntity babyinfo in GlobalSDKData.EntityA.DeviceList)
            {
                var fiberop = babyinfo;
                if (fiberop.Host == stringhost)
                {
                    bisPVGIHost = fiberop.IsPVGIHost;
                }
            }

            return bisPVGIHost;
        }
        #endregion

        /// <summary>
        /// Called by the SDK once per listed segment. Convert.ToDateTime parses the time strings
        /// using the current culture and throws FormatException on text it cannot parse; userParam
        /// carries the query's LevelID.
        /// </summary>
        private bool OnListTimes(int userParam, int userHD,
            string avPath, string beginTime, string endTime)
        {
            // Every segment is named after the encoder, so segments differ only in their times,
            // path and level.
            string name = RelationEncoder.Name;
            //-----容许报警录像与中心控制一样----
            var mRecord = new MRecord
                          {
                              Name = name,
                              BeginDateTime = Convert.ToDateTime(beginTime),
                              EndDateTime = Convert.ToDateTime(endTime),
                              RelationEncoder = RelationEncoder,
                              AvPath = avPath,
                              LevelID = userParam
                          };

            ServerRocordList.Add(mRecord);

            return true;
        }

        /// <summary>
        /// Same as OnListTimes, except that LevelID comes from segType and AvPath is left unset.
        /// </summary>
        private bool OnListTimesEx(int userParam, int userHD,
            string avPath, string beginTime, string endTime, int segType)
        {
            string name = RelationEncoder.Name;

            //-----容许报警录像与中心控制一样----
            var mRecord = new MRecord
                              {
                                  Name = name,
                                  BeginDateTime = Convert.ToDateTime(beginTime),
                                  EndDateTime = Convert.ToDateTime(endTime),
                                  RelationEncoder = RelationEncoder,
                                  LevelID = segType
                              };

            ServerRocordList.Add(mRecord);
            return true;
        }

        protected void OnRecordUpdateEvent(object sender)
        {
            // The null check skips raising the event when nobody has subscribed.
            if (RecordUpdateEvent != null)
                RecordUpdateEvent(sender, new InfoUpdateEventArgs { InfoUpdateType = InfoUpdateTypes.UpdateSingle });
        }

        protected void OnRecordUpdateListEvent(object sender)
        {
            // Raised by QueryServerRecord with the sorted list as sender.
            if (RecordUpdateEvent != null)
                RecordUpdateEvent(sender, new InfoUpdateEventArgs { InfoUpdateType = InfoUpdateTypes.UpdateList });
        }
    }


    /// <summary>
    /// 按时间回放录像，录像控制对象
    /// </summary>
    [Serializable()]
    public class MTimePlayControl : MITimePlayControl, MIRecordBaseInfo
    {
        /// <summary>
        /// 网络句柄
        /// </summary>
        public int Handle;
        /// <summary>
        /// 回放句柄
        /// </summary>
        private readonly int _playhandle;
        /// <summary>
        /// 是否出现错误
        /// </summary>
        public bool IsError;
        /// <summary>
        /// 起始时间戳
        /// </summary>
        public long BeginPTS;

        /// <summary>
        /// 播放标志
        /// </summary>
        protected bool _isPlay;

        /// <summary>
        /// 播放时间
        /// </summary>
        protected DateTime _currentPlayTime;


        /// <summary>
        /// The player handle is fixed for the object's lifetime, while the network Handle is a
        /// public field set separately. The speed starts at 1.0, the base value that PlaySlow and
        /// PlayFast halve and double.
        /// </summary>
        public MTimePlayControl(int playHandle)
        {
            _playhandle = playHandle;
            PlaySpeed = 1.0;
        }

        #region MIRecordBaseInfo 成员
        /// <summary>
        /// 回放类型
        /// </summary> 
        public PlaybackTypes PlaybackType { get; set; }
        /// <summary>
        /// The result is read as milliseconds from BeginPlayTime. In server mode the position comes
        /// from the network stream. In local mode, BeginPTS is subtracted from the player time: for
        /// example, 15000 minus 10000 gives 5000, which is BeginPlayTime plus 5 s. Any other type
        /// gives 0.
        /// </summary>
        private long GetPos()
        {
            switch (PlaybackType)
            {
                case PlaybackTypes.Server:
                    {
                        long pos;
                        NP_NetSDK.NP_NET_GetPlaybackStreamPos(Handle, out pos);
                        return pos;
                    }
                case PlaybackTypes.Local:
                    {
                        long pos;
                        NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_GETTIME, 0, out pos);

                        return pos - BeginPTS;
                    }
                default:
                    return 0;
            }
        }
        /// <summary>
        /// A server seek to 0 is sent as 1. A local seek goes to the file SDK with the value
        /// narrowed to int, which wraps for offsets above int.MaxValue milliseconds.
        /// </summary>
        private void SetPos(long pos)
        {
            switch (PlaybackType)
            {
                case PlaybackTypes.Server:
                    {
                        if (pos == 0)
                            pos = 1;
                        NP_NetSDK.NP_NET_SetPlaybackStreamPos(Handle, pos);
                        break;
                    }
                case PlaybackTypes.Local:
                    NP_FileSDK.NP_FILE_SetPos(Handle, (int)pos);
                    break;
            }
        }
        #endregion

        #region MITimePlayControl 成员
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime BeginDateTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// 录像类型
        /// </summary>
        public int LevelID { get; set; }

        /// <summary>
        /// 开始录像时间
        /// </summary>
        public DateTime BeginPlayTime { get; set; }

        /// <summary>
        /// 结束录像时间
        /// </summary>
        public DateTime EndPlayTime { get; set; }

        /// <summary>
        /// 是否播放
        /// </summary>
        public bool IsPlay
        {
            get { return _isPlay; }
            // Every set sends a command to the player, even if the value has not changed: true
            // plays and false pauses.
            set
            {
                _isPlay = value;
                IsPlayChanged();
            }
        }

        /// <summary>
        /// 是否结束
        /// </summary>
        public bool IsEnd { get; set; }

        /// <summary>
        /// 播放速度
        /// </summary>
        public double PlaySpeed { get; set; }

        /// <summary>
        /// 当前播放时间
        /// </summary>
        public DateTime CurrentPlayTime
        {
            get
            {
                // Every read first refreshes the cached time from the SDK; after the end or an
                // error, the last cached value is returned instead.
                GetPlayTime();
                return _currentPlayTime;
            }
            set
            {
                // Setting seeks to the offset between the new time and BeginPlayTime.
                _currentPlayTime = value;
                SetPlayTime();
            }
        }

        /// <summary>
        /// 是否倒放
        /// </summary>
        public bool IsReverse { get; set; }

        /// <summary>
        /// 倒放模式
        /// </summary>
        public bool ReversePlayMode { get; set; }
        #endregion

        #region 控件按钮 成员事件实现
        /// <summary>
        /// 停止回放
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            // IsEnd is set first so that reads of CurrentPlayTime return the cached BeginPlayTime
            // set below rather than a fresh SDK position; the pause comes before the seek to the
            // start.
            IsEnd = true;

            IsPlay = false;
            CurrentPlayTime = BeginPlayTime;
            return true;
        }

        /// <summary>
        /// 慢放
        /// </summary>
        /// <returns></returns>
        public bool PlaySlow()
        {
            // The lower limit is 0.125: from 1.0, three halvings reach it, and any further call
            // returns true without changing anything.
            if (PlaySpeed <= 0.125)
            {
                return true;
            }

            //-----乘以或者除以2实际没有达到预期效果
            long lRealSwitchSpeed;
            // The player is slowed by its own command, while the network stream gets the halved
            // speed value.
            NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_SLOW, 0, out lRealSwitchSpeed);

            PlaySpeed /= 2.0;

            int errorNum = NP_NetSDK.NP_NET_SetPlaybackSpeed(Handle, PlaySpeed);

            IsEnd = false;
            //-----重新开启解码---
            _isPlay = true;

            // _isPlay is set directly, bypassing IsPlay, so no extra play command is sent; the
            // result reflects only the network speed call.
            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 常态播放
        /// </summary>
        /// <returns></returns>
        public bool PlayNormal()
        {
            int bReturn;
            // Leaving reverse playback switches both the network stream and the player to mode 1
            // before normal speed is restored.
            if (IsReverse)
            {
                IsReverse = false;
                bReturn = NP_NetSDK.NP_NET_SetPlaybackMode(Handle, 1);

                bReturn = NP_PlaySDK.NP_PLAY_SetPlayMode(_playhandle, 1);
            }

            long lRealSwitchSpeed;
            NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_NORMAL, 0, out lRealSwitchSpeed);

            PlaySpeed = 1.0;

            int errorNum = NP_NetSDK.NP_NET_SetPlaybackSpeed(Handle, PlaySpeed);

            IsEnd = false;

            //-----Foring to Play-
            _isPlay = true;
            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 快放
        /// </summary>
        /// <returns></returns>
        public bool PlayFast()
        {
            // The upper limit is 8: from 1.0 the speed doubles to 2, 4 and then 8, and further
            // calls return true with no change.
            if (PlaySpeed >= 8)
            {
                return true;
            }

            long lRealSwitchSpeed;
            NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_FAST, 0, out lRealSwitchSpeed);
            PlaySpeed *= 2.0;

            int errorNum = NP_NetSDK.NP_NET_SetPlaybackSpeed(Handle, PlaySpeed);


            IsEnd = false;
            //----- Forcing to Play
            _isPlay = true;

            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 单帧播放
        /// </summary>
        /// <returns></returns>
        public bool PlayFrame()
        {
            long lRealSwitchSpeed;
            // Steps the player by one frame; the network speed and _isPlay stay as they were.
            int errorNum = NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_FRAME, 1, out lRealSwitchSpeed);

            IsEnd = false;
            return ErrorHelper.TestErrorNum(errorNum, "");
        }

        /// <summary>
        /// 倒放
        /// </summary>
        /// <returns></returns>
        public bool PlayBackward()
        {
            int bReturn = 0;

            // Does nothing unless IsReverse is already true, and always returns true.
            // ReversePlayMode chooses between switching the stream and the player to mode -1 at
            // normal pace (speed -1.0) and sending the player the FULL command (speed stored as
            // -8.0).
            if (IsReverse)
            {
                long lRealSwitchSpeed;
                if (ReversePlayMode)
                {
                    bReturn = NP_NetSDK.NP_NET_SetPlaybackMode(Handle, -1);
                    bReturn = NP_PlaySDK.NP_PLAY_SetPlayMode(_playhandle, -1);
                    NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_NORMAL, 0, out lRealSwitchSpeed);
                    PlaySpeed = -1.0;
                }
                else
                {
                    int bNPPLAY_CMD_FULL = NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_FULL, 0, out lRealSwitchSpeed);

                    PlaySpeed = -8.0;
                }
            }
            return true;
        }
        #endregion

        #region Protected method
        /// <summary>
        /// 播放视频
        /// </summary>
        protected void PlayVideo()
        {
            long lSwitchSpeed;
            int errorNum = NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_PLAY, 0, out lSwitchSpeed);
            // Clearing IsEnd lets reads of CurrentPlayTime query the SDK again.
            IsEnd = false;
        }

        /// <summary>
        /// 暂停视频
        /// </summary>
        protected void PauseVideo()
        {
            long lSwitchSpeed;
            NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_PAUSE, 0, out lSwitchSpeed);
        }
        #endregion

        #region Private method

        /// <summary>
        /// 设置播放时间
        /// </summary>
        protected void SetPlayTime()
        {
            // Example: with BeginPlayTime at 10:00:00 and a target of 10:01:30.500, the offset is
            // 90500 ms.
            var diffTime = _currentPlayTime - BeginPlayTime;
            long position = (long)diffTime.TotalMilliseconds;
            SetPos(position);

            ///----清空所有缓存
            NP_PlaySDK.NP_PLAY_ClearPlayBuffer(_playhandle);
        }

        /// <summary>
        /// 获取当前播放时间
        /// </summary>
        protected void GetPlayTime()
        {
            if (!IsEnd)
            {
                // After the end or an error, the cached time is kept; lock(this) makes concurrent
                // reads update it one at a time.
                if (IsError) return;
                lock (this)
                {
                    var anePosition = GetPos();

                    _currentPlayTime = BeginPlayTime.AddMilliseconds(anePosition);
                }
            }
        }

        #endregion

        /// <summary>
        /// 是否播放改变
        /// </summary>
        private void IsPlayChanged()
        {
            if (_isPlay)
                PlayVideo();
            else
                PauseVideo();
        }

    }
}
