/*
 * Opens and closes a device's audio channels for voice intercom through an SDK object created at
 * construction. OpenAudio finds the audio nodes under the entity's host in the global entity tree
 * and sorts them into input-only, output-only or two-way. It then opens them as listen, talk or
 * listen-and-talk through OpenAudioChannel, which checks occupancy, may publish an AudioOpenEvent
 * and refreshes the global audio-used flag. The found nodes are kept in a field shared by
 * IsDeviceSupport, OpenAudio and CloseAudio, so CloseAudio stops the channels of whichever host
 * was searched last.
 */
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.ISDK.Video.VoiceIntercom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using BELLETO.ViewModel.Main;
namespace BELLETO.ViewModel.Main.VoiceIntercom
{
    /// <summary>
    /// Holds one SDK voice-intercom object and one user handle for its lifetime. OpenAudio reads
    /// the host from the current Entity, which the setter can replace.
    /// </summary>
    public class VoiceIntercomOperator
    {
        private IMVoiceIntercom _voiceIntercom;
        private int _userHd;
        private int _playHd;
        private Entity _entity;

        public Entity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }
        int iSequence = 0;

        /// <summary>
        /// Holds the audio nodes from the most recent search. It starts empty, so CloseAudio before
        /// any search loops over nothing.
        /// </summary>
        List<MIEntity> audios = new List<MIEntity>();

        /// <summary>
        /// The SDK object is created here; the cast throws if the created object does not implement
        /// IMVoiceIntercom.
        /// </summary>
        public VoiceIntercomOperator(Entity entity, int userHd)
        {
            _entity = entity;

            _userHd = userHd;
            _voiceIntercom = IniVoiceDevice();
        }

        /// <summary>
        /// Reports whether at least one audio node exists under the given host. It also replaces
        /// the shared audios list that CloseAudio later iterates.
        /// </summary>
        public bool IsDeviceSupport(MIEntity entity)
        {
            audios = FindAudioByPath(entity.Host);
            if (audios == null || audios.Count == 0)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Returns 0 on success, -10005 when the host has no audio node or more than two, or the
        /// first nonzero code from opening a channel.
        /// </summary>
        public int OpenAudio()
        {
            audios = FindAudioByPath(_entity.EntityItem.Host);

            int audioCount = audios == null ? 0 : audios.Count;

            if ((audios.Count <= 0 || audios.Count > 2))
                return -10005;

            MIEntity tempAudio_Out = null;
            MIEntity tempAudio_In = null;
            // Two-way and output-only nodes go to tempAudio_Out, and input-only nodes to
            // tempAudio_In. With several matches of one kind, the later node in tree order wins.
            foreach (MIEntity audio in audios)
            {
                if (audio.AudioOut == 1 && audio.AudioIn == 1)
                    tempAudio_Out = audio;

                if (audio.AudioIn == 1&&audio.AudioOut == 0)
                    tempAudio_In = audio;
                if (audio.AudioOut == 1 && audio.AudioIn == 0)
                    tempAudio_Out = audio;
            }

            int ret = 0;
            // With one node, an output-only node opens Talk, an input-only node opens Listen, and
            // a two-way node skips both and opens ListenAndTalk. Example: a single node with
            // AudioIn 1 and AudioOut 1 leaves ret at 0 and reaches OpenVoiceIntercom.
            if (audioCount == 1)
            {
                if (tempAudio_Out != null)
                {
                    if (tempAudio_Out.AudioOut == 1 && tempAudio_Out.AudioIn == 0)
                    {
                        ret = StartTalk(tempAudio_Out);
                    }
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                if (tempAudio_In != null)
                {
                    if (tempAudio_In.AudioIn == 1 && tempAudio_In.AudioOut == 0)
                    {
                        ret = Startlistener(tempAudio_In);
                    }
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                if (tempAudio_Out != null && tempAudio_Out != null)
                {
                    if (tempAudio_Out.AudioOut == 1 && tempAudio_Out.AudioIn == 1)
                        return OpenVoiceIntercom(tempAudio_Out);
                }
            }
            else if (audioCount == 2)
            {
                // With two nodes, the listener opens first, and a failure returns before talk is
                // tried. A two-way node meets neither condition here and is not opened.
                if (tempAudio_In != null && tempAudio_In.AudioIn == 1 && tempAudio_In.AudioOut == 0)
                {
                    ret = Startlistener(tempAudio_In);
                }
                if (ret != 0)
                {
                    return ret;
                }
                if (tempAudio_Out != null && tempAudio_Out.AudioOut == 1 && tempAudio_Out.AudioIn == 0)
                {
                    ret = StartTalk(tempAudio_Out);
                }
                if (ret != 0)
                {
                    return ret;
                }
            }
            else
            {
                return -1;
            }
            return 0;
        }


        /// <summary>
        /// Stops every node in the shared audios list. Input-capable nodes are marked off and
        /// stopped in Listen mode, and output-capable ones in Talk mode, so a two-way node gets
        /// both calls.
        /// </summary>
        public int CloseAudio(bool isCloseAudioIn)
        {
            foreach (MIEntity audio in audios)
            {
                if (audio.AudioIn == 1)
                {
                    _voiceIntercom.SetTalkInStatus(audio, false);
                    // StopTalk runs on a worker task and the caller waits at most 100 ms. If
                    // stopping takes longer, CloseAudio continues and the task finishes in the
                    // background.
                    Task.Factory.StartNew(() =>
                        {
                            _voiceIntercom.StopTalk(isCloseAudioIn, (int)AudioOpenMode.Listen);
                            Debug.WriteLine(string.Format("StopTalkThread end at {0}", DateTime.Now.ToString()));
                        }).Wait(100);
                }
                if (audio.AudioOut == 1)
                {
                    _voiceIntercom.SetTalkOutStatus(audio, false);
                    Task.Factory.StartNew(() =>
                        {
                            _voiceIntercom.StopTalk(isCloseAudioIn, (int)AudioOpenMode.Talk);
                            Debug.WriteLine(string.Format("StopBroadcastThread end at {0}", DateTime.Now.ToString()));
                        }).Wait(100);
                }
            }
            // Stores the caller's flag in global state unchanged, whatever the stop calls did.
            GlobalVMData.IsAudionInOpen = isCloseAudioIn;
            Debug.WriteLine(string.Format("StopTalkThread start at {0}", DateTime.Now.ToString()));
            return 0;
        }

        /// <summary>
        /// Creates the SDK object from the assembly name in global settings and the type name
        /// MVoiceIntercom.
        /// </summary>
        private IMVoiceIntercom IniVoiceDevice()
        {
            IMVoiceIntercom voiceIntercom =
              (IMVoiceIntercom)CreatorCom.CreateObject(GlobalVMData.PVGSDKAssemblyName, "MVoiceIntercom");

            return voiceIntercom;
        }

        /// <summary>
        /// On success, sets both the in and out status to true, the same as StartTalk; only the
        /// open mode differs.
        /// </summary>
        private int Startlistener(MIEntity audio)
        {
            // 打开音频通道进行侦听
            int nRet = OpenAudioChannel(audio, AudioOpenMode.Listen);
            if (nRet == 0)
            {
                // 设置本地音频状态
                _voiceIntercom.SetTalkInStatus(audio, true);
                _voiceIntercom.SetTalkOutStatus(audio, true);
            }
            return nRet;
        }

        /// <summary>
        /// 开启通话
        /// </summary>
        /// <param name="audio">设备对应的接口</param>
        /// <returns>0为成功</returns>
        private int StartTalk(MIEntity audio)
        {
            // 打开音频通道进行对讲
            int nRet = OpenAudioChannel(audio, AudioOpenMode.Talk);
            if (nRet == 0)
            {
                // 设置本地音频状态
                _voiceIntercom.SetTalkInStatus(audio, true);
                _voiceIntercom.SetTalkOutStatus(audio, true);
            }
            return nRet;
        }

        /// <summary>
        /// Unlike StartTalk and Startlistener, this leaves the in and out status untouched after
        /// opening.
        /// </summary>
        private int OpenVoiceIntercom(MIEntity audio)
        {            
            // 打开音频通道进行对讲
            int nRet = OpenAudioChannel(audio, AudioOpenMode.ListenAndTalk);
            return nRet;
        }

        /// <summary>
        /// 请求底层打开音频通道
        /// </summary>
        /// <param name="audio">设备对应的接口</param>
        /// <param name="inOrOut">音频打开方式</param>
        /// <returns>0为成功</returns>
        private int OpenAudioChannel(MIEntity audio, AudioOpenMode inOrOut)
        {
            // Returns -10003 only when both directions of the entity are occupied; one free
            // direction is enough to try.
            if (_entity.EntityItem.IsAudioInAccupied && _entity.EntityItem.IsAudioOutAccupied)
            {
                return -10003;
            }
            else if (inOrOut != AudioOpenMode.Talk)
            {
                // For Listen and ListenAndTalk only: if audio is already in use globally,
                // subscribers get an AudioOpenEvent with false before the new channel opens. Talk
                // skips this step.
                if (GlobalVMData.IsAudioUsed)
                {
                    GlobalManager.EventAggreator.GetEvent<AudioOpenEvent>().Publish(false);
                }
            }
            // The mode goes to the SDK as its int value (Talk 0, Listen 1, ListenAndTalk 2). The
            // global audio-used flag is refreshed from the SDK after every attempt, whether it
            // succeeds or not.
            int nRet = _voiceIntercom.StartTalk(_userHd, audio, (int)inOrOut);
            GlobalVMData.IsAudioUsed = _voiceIntercom.IsAudioUsed;
            return nRet;
        }

        /// <summary>
        /// Searches the children of the global entity tree's root. It returns an empty list, not
        /// null, when nothing matches.
        /// </summary>
        private List<MIEntity> FindAudioByPath(string source)
        {
            List<MIEntity> entitys = new List<MIEntity>();
            FindEntity(GlobalSDKData.EntityA.RootEntity.ChildEntitys, source, ref entitys);
            return entitys;
        }

        /// <summary>
        /// Searches depth-first. A node whose Host equals hostName and whose ObjName starts with
        /// audio/ is added, and its children are not searched; any other node is descended into.
        /// Matches come out in tree order, which OpenAudio's later-wins sorting depends on.
        /// </summary>
        private void FindEntity(List<MIEntity> list, string hostName, ref List<MIEntity> refList)
        {
            foreach (MIEntity entity in list)
            {
                if (entity.Host == hostName && entity.ObjName.StartsWith("audio/"))
                {
                    refList.Add(entity); 
                }
                else
                {
                    FindEntity(entity.ChildEntitys, hostName, ref refList);
                }
            }
        }


       
    }
}
