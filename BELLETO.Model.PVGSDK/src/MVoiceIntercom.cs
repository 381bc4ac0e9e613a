/*
 * Runs voice talk with devices. Listening plays a device's audio stream through a local player,
 * and the shared system microphone feeds captured audio out to streams. StartListen creates a
 * player, opens the microphone if it is not open, and starts a network audio stream whose data
 * callback feeds the player. StartSpeak starts another network audio stream on the same callback.
 * Every started stream handle goes into a static list shared by all instances, and the microphone
 * callback sends each captured buffer to every handle in that list under a lock. StartTalk and
 * StopTalk choose listen or speak from the direction.
 */
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.ISDK.Video.VoiceIntercom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;


namespace BELLETO.Model.PVGSDK
{
    public class MVoiceIntercom : IMVoiceIntercom
    {
        public MVoiceIntercom()
        {
            // The delegates are created once and held in fields, so they stay reachable by the
            // garbage collector while this instance lives and native code may call them.
            OnStreamData = new NP_NetSDK.Callback_OnStreamData(this.OnStreamDataCallback);
            OnAudioInData = new NP_PlaySDK.Callback_OnAudioInData(this.OnAudioInDataCallBack);
            OnAudioDecodeData = new NP_PlaySDK.Callback_OnAudioDecodeData(OnAudioDecodeDataCallBack);
            OnVicAudioCollectionData = new NP_NetSDK.CallBack_fnGrab(this.OnVicAudioCollection);
        }

        private int _audioHD = 0;
        /// <summary>
        /// Listen player handle. OnStreamDataCallback pushes every received stream buffer into it.
        /// </summary>
        private int _playHD = 0;
        private bool _isAudioUsed = false;
        public bool IsAudioUsed { get { return _isAudioUsed; } }
        public bool IsDeviceSurpport(object obj)
        {
            MEntity encoder = obj as MEntity;
            // A device counts as supported only when neither AudioOut nor AudioIn is -1.
            if (encoder.AudioOut != -1 && encoder.AudioIn != -1)
            {
                return true;
            }
            return false;
        }

        private void WriteTheErrorLog(int ret, int PlayHD, string MethodName)
        {
            string strError = ErrorHelper.GetError(ret);
            // Produces text such as " ret5 = NP_PLAY_CreatePlayer(7)" from the code, the handle
            // and the method name.
            string method = string.Format(" ret{0} = {2}({1})", ret, PlayHD, MethodName);

            GlobalManager.DebugLogM.AddLog(
               ValroRio.Log.LogTypes.Entry,
               ValroRio.Log.LogLevels.Error,
               DateTime.Now,
               string.Format("Error Code mean:{0},Method={1}", strError, method)
               );
        }


        private NP_PlaySDK.Callback_OnAudioInData OnAudioInData;
        private NP_PlaySDK.Callback_OnAudioDecodeData OnAudioDecodeData;
        private NP_NetSDK.CallBack_fnGrab OnVicAudioCollectionData;
        #region 语音对讲
        private NP_NetSDK.Callback_OnStreamData OnStreamData;
        /// <summary>
        /// Static, so the system microphone is opened once for all instances. OpenSystemAudio and
        /// CloseSystemAudio set it.
        /// </summary>
        private static bool _isAudioInOpen = false;

        /// <summary>
        /// Guards broadcastList between start and stop calls on any instance and the microphone
        /// callback thread.
        /// </summary>
        private static Object lockObj = new Object();

        /// <summary>
        /// Stream handles that receive microphone audio. Listen handles as well as speak handles
        /// are added.
        /// </summary>
        private static List<int> broadcastList = new List<int>();

        /// <summary>
        /// _sthand holds the listen stream and _broadcastHD the speak stream. Each instance keeps
        /// only the latest of each.
        /// </summary>
        private int _sthand = 0;
        private int _broadcastHD = 0;


        public int StartListen(int userHD, Object entity)
        {
            int ret = 0;
            int userParam = 0;
            if (!IsDeviceSurpport(entity))
            {
                // Unsupported devices return the talkback-not-supported code before any player is
                // created.
                return (int)NP_NetSDK.RET.NPERR_TALKBACK_NOT_SUPPORTED;
            }

            ret = NP_PlaySDK.NP_PLAY_CreatePlayer(out _playHD, 0, NPPlayStreamType.NPPLAY_STREAMTYPE_NONREALSTREAM, null, userParam);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_PLAY_CreatePlayer");
                return ret;
            }
            // A failed decode-callback registration is only logged, and listening continues.
            ret = NP_PlaySDK.NP_PLAY_SetAudioCallback(_playHD, OnAudioDecodeData, userParam);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_PLAY_SetAudioCallback");
            }

            if (!_isAudioInOpen)
            {
                // The microphone's open result is not checked here, so listening can start without
                // captured audio.
                OpenSystemAudio();
            }

            // On failure the player is released and the error code is returned. On success the
            // handle joins broadcastList, so this stream also receives microphone audio.
            ret = NP_NetSDK.NP_NET_StartAudio(userHD, out _sthand, ((MEntity)entity).ObjName, OnStreamData, userParam);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_NET_StartTalkBack");
                NP_PlaySDK.NP_PLAY_ReleasePlayer(_playHD);
            }
            else
            {
                lock (lockObj) { broadcastList.Add(_sthand); }
            }
            return ret;
        }

        public bool StopListen()
        {
            bool result = true;
            int ret = 0;

            System.Diagnostics.Debug.WriteLine(string.Format("NP_NET_StopTalkBack Begin Execute at {0}", DateTime.Now.ToString()));
            // If the stream fails to stop, false is returned at once, and the player and
            // IsAudioUsed are left unchanged.
            ret = NP_NetSDK.NP_NET_StopAudio(_sthand);

            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_NET_StopTalkBack");
                return false;
            }
            else
            {
                lock (lockObj) { broadcastList.Remove(_sthand); }
                System.Diagnostics.Debug.WriteLine(string.Format("NP_NET_StopTalkBack End Execute at {0}", DateTime.Now.ToString()));
            }

            System.Diagnostics.Debug.WriteLine(string.Format("NP_PLAY_ReleasePlayer Begin Execute at {0}", DateTime.Now.ToString()));
            ret = NP_PlaySDK.NP_PLAY_ReleasePlayer(_playHD);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_PLAY_ReleasePlayer");
                result = false;
            }


            System.Diagnostics.Debug.WriteLine(string.Format("StopSystemAudioIn End Execute at {0}", DateTime.Now.ToString()));
            // IsAudioUsed stays true only when releasing the player failed.
            _isAudioUsed = !result;
            return result;
        }

        public int StartSpeak(int userHD, Object entity)
        {
            int ret = 0;
            int userParam = 0;
            // The speak stream uses the same data callback, so any data it delivers also goes into
            // the listen player _playHD.
            ret = NP_NetSDK.NP_NET_StartAudio(userHD, out _broadcastHD, ((MEntity)entity).ObjName, OnStreamData, userParam);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _playHD, "NP_NET_StartBroadcast");
                // On failure the microphone is closed, and the player is released only if closing
                // the microphone failed.
                if (!CloseSystemAudio())
                {
                    int releaseRet = NP_PlaySDK.NP_PLAY_ReleasePlayer(_playHD);
                    if (releaseRet != 0)
                    {
                        WriteTheErrorLog(releaseRet, _playHD, "NP_PLAY_ReleasePlayer");
                    }
                }

            }
            if (ret == 0)
            {
                lock (lockObj) { broadcastList.Add(_broadcastHD); }
            }
            return ret;

        }

        public bool StopSpeak(bool isCloseAudioIn)
        {
            bool result = true;
            int ret = 0;

            // The speak handle is removed from broadcastList only when stopping succeeds. The
            // microphone and IsAudioUsed are left as they are.
            ret = NP_NetSDK.NP_NET_StopAudio(_broadcastHD);
            if (ret != 0)
            {
                WriteTheErrorLog(ret, _broadcastHD, "NP_NET_StopBroadcast");
                result = false;
            }
            if (ret == 0)
            {
                lock (lockObj) { broadcastList.Remove(_broadcastHD); }
            }

            return result;
        }




        #endregion

        public int StartTalk(int userHD, Object entity, int inOrOut)
        {
            int ret = 0;

            // Audio_Repeater takes the same path as Audio_IN. Any other value starts nothing and
            // returns 0, which still sets IsAudioUsed.
            if (inOrOut == (int)AudioCaptureDirect.Audio_IN)
            {
                ret = StartListen(userHD, entity);
                if (ret != 0)
                {
                    return ret;
                }
            }
            else if (inOrOut == (int)AudioCaptureDirect.Audio_OUT)
            {
                ret = StartSpeak(userHD, entity);
                if (ret != 0)
                {
                    return ret;
                }
            }
            else if (inOrOut == (int)AudioCaptureDirect.Audio_Repeater)
            {
                ret = StartListen(userHD, entity);
                if (ret != 0)
                {
                    return ret;
                }
            }
            _isAudioUsed = ret == 0;
            return ret;
        }

        public bool StopTalk(bool isCloseAudioIn, int inOrOut)
        {
            bool result = true;

            // Only the listen paths reset IsAudioUsed. Stopping a speak stream leaves it set.
            if (inOrOut == (int)AudioCaptureDirect.Audio_IN)
            {
                if (!StopListen())
                {
                    return false;
                }
            }
            else if (inOrOut == (int)AudioCaptureDirect.Audio_OUT)
            {
                if (!StopSpeak(isCloseAudioIn))
                {
                    return false;
                }

            }
            else if (inOrOut == (int)AudioCaptureDirect.Audio_Repeater)
            {
                if (!StopListen())
                {
                    return false;
                }
            }
            return result;
        }





        public bool OpenSystemAudio()
        {
            bool result = true;
            int userParam = 0;

            // If opening fails, it waits 1.5 seconds, closes the input and retries once with the
            // same arguments.
            int ret = NP_PlaySDK.NP_PLAY_OpenSystemAudioIn(1, 16, 8026, OnAudioInData, userParam);
            if (ret != 0)
            {
                Thread.Sleep(1500);
                CloseSystemAudio();

                ret = NP_PlaySDK.NP_PLAY_OpenSystemAudioIn(1, 16, 8026, OnAudioInData, userParam);
                if (ret != 0)
                {
                    string method = string.Format(
                        "ret{0} = NP_PLAY_OpenSystemAudioIn(1, 16, 8026, fetchPCMFun, this)",
                        ret);
                    Trace.WriteLine(method);
                    GlobalManager.DebugLogM.AddLog(
                      ValroRio.Log.LogTypes.Entry,
                      ValroRio.Log.LogLevels.Error,
                      DateTime.Now,
                      method);
                    result = false;
                }
            }
            // Start is tried even when both opens failed. If start fails, the input is closed
            // again.
            ret = NP_PlaySDK.NP_PLAY_StartSystemAudioIn();
            if (ret != 0)
            {
                NP_PlaySDK.NP_PLAY_CloseSystemAudioIn();
                Trace.WriteLine(string.Format(
                        "ret{0} = NP_PLAY_StartSystemAudioIn()",
                        ret));
                result = false;
            }
            // The flag follows the result, so after a failure the next StartListen tries to open
            // again.
            _isAudioInOpen = result;
            return result;
        }

        public bool CloseSystemAudio()
        {
            bool result = true;

            System.Diagnostics.Debug.WriteLine(string.Format("StopSystemAudioIn Begin Execute at {0}", DateTime.Now.ToString()));
            // The input is closed afterwards whether or not the stop succeeded.
            int ret = NP_PlaySDK.NP_PLAY_StopSystemAudioIn();
            if (ret != 0)
            {
                string method = string.Format(
                    "ret{0} = NP_PLAY_StopSystemAudioIn()",
                    ret);
                Trace.WriteLine(method);
                result = false;
                GlobalManager.DebugLogM.AddLog(
                    ValroRio.Log.LogTypes.Entry,
                    ValroRio.Log.LogLevels.Error,
                    DateTime.Now,
                    method
                    );
            }
            System.Diagnostics.Debug.WriteLine(string.Format("StopSystemAudioIn End Execute at {0}", DateTime.Now.ToString()));

            System.Diagnostics.Debug.WriteLine(string.Format("StopSystemAudioIn Begin Execute at {0}", DateTime.Now.ToString()));

            NP_PlaySDK.NP_PLAY_CloseSystemAudioIn();

            System.Diagnostics.Debug.WriteLine(string.Format("StopSystemAudioIn End Execute at {0}", DateTime.Now.ToString()));

            // A successful stop clears the flag. A failed stop sets it to true, so StartListen
            // will not try to reopen.
            _isAudioInOpen = !result;
            return result;

        }

        #region 对讲状态判断
        public bool IsTalkInit(Object entity)
        {
            // Only checks for null. No device state is read.
            return entity != null;
        }

        public bool IsTalkInAccupied(Object entity)
        {
            return ((MEntity)entity).IsAudioInAccupied;
        }

        public bool IsTalkOutAccupied(Object entity)
        {
            return ((MEntity)entity).IsAudioOutAccupied;
        }
        public void SetTalkInStatus(Object entity, bool status)
        {
            // A null entity is ignored instead of being cast.
            if (entity == null)
            {
                return;
            }
            ((MEntity)entity).IsAudioInAccupied = status;
        }
        public void SetTalkOutStatus(Object entity, bool status)
        {
            if (entity == null)
            {
                return;
            }
            ((MEntity)entity).IsAudioOutAccupied = status;
        }
        #endregion
        #region 通用回调
        private void OnStreamDataCallback(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            // Every audio stream started by this instance delivers into the one listen player.
            // Failures are only traced.
            int ret = NP_PlaySDK.NP_PLAY_InputData(_playHD, data, dataLen);
            if (ret != 0)
            {
                string method = string.Format("ret{0} = NP_PlaySDK.OnStreamDataCallback({1},{2},{3},{4})",
                    ret,
                    userParam,
                    streamHD,
                    data,
                    dataLen);
                Trace.WriteLine(method);
            }
        }

        private void OnAudioDecodeDataCallBack(int playHD, ref NP_PlaySDK.NPPlayPcmFrame pcmFrame, int userParam)
        {

        }

        /// <summary>
        /// 音频输入回调函数
        /// 播放器向录像库中输入PS流数据[Video、Audio、EncodeParam]   
        /// channels:音频声道数【1或者2】  
        /// bitsPerSample:音频样本16位   
        /// samplesPerSec:音频采样率    
        ///buf:返回验证码缓冲区    
        ///size:验证码缓冲区大小 
        /// </summary>
        /// <param name="channels">1或者2</param>
        /// <param name="bitsPerSample">16</param>
        /// <param name="samplesPerSec">8000</param>
        /// <param name="buf">作为验证用的，验证码缓冲区</param>
        /// <param name="size"></param>
        private void OnAudioInDataCallBack(int channels, int bitsPerSample, int samplesPerSec, IntPtr buf, int size,
            int userParam)
        {
            try
            {
                // The lock is held for the whole send loop, so start and stop calls on any
                // instance wait while a buffer is being sent.
                lock (lockObj)
                if (broadcastList.Count != 0)
                {
                    string method;
                    int ret;
                    // Each captured buffer goes to every registered handle. A failing handle is
                    // traced and the loop moves on.
                    foreach (var handle in broadcastList)
                    {
                        ret = NP_NetSDK.NP_NET_InputAudioData(handle, channels, bitsPerSample, samplesPerSec, buf,
                            size);
                        if (ret != 0)
                        {
                            method = string.Format("ret{0} = NP_NetSDK.NP_NET_InputAudioData({1},{2},{3},{4},{5},{6})",
                                ret,
                                handle,
                                channels,
                                bitsPerSample,
                                samplesPerSec,
                                buf,
                                size);
                            Trace.WriteLine(method);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void OnVicAudioCollection(int userParam, int streamHD, string objName, string user, int level)
        {
            // Only traces that the audio was grabbed, with the grabbing user's level.
            string method = string.Format("audio [{0}] is Grabbed! user Level: {1}\n", objName, level);
            Trace.WriteLine(method);
        }
        #endregion
    }
}
