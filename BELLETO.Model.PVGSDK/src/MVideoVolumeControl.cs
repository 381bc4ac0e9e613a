/*
 * Switches sound on or off for one playback handle and sets the SDK's master volume, which takes
 * no handle. Reading Volume always queries the SDK and keeps the low byte. Writing Volume packs
 * the value into both low bytes before sending it.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MVideoVolumeControl :MIVideoVolumeControl
    {
        private readonly int _playhandle;
        protected int _volume;
        protected int _maxVolume=255;

        public MVideoVolumeControl(int playHD)
        {
            _playhandle = playHD;
        }
        //获取声音当前大小
        public int Volume
        {
            get
            {
                GetVolume();
                return _volume;
            }
            set
            {
                _volume = value;
                SetVolume();
            }
        }
        //获取最大声音
        public int MaxVolume
        {
            get
            {
                return _maxVolume;
            }
            set
            {
                _maxVolume = value;
            }
        }
        //打开声音
        public  bool OpenSound()
        {
            int ret = NP_PlaySDK.NP_PLAY_SoundEnable(_playhandle, true);
            return ErrorHelper.TestErrorNum(ret, "");
        }
        //关闭声音
        public  bool CloseSound()
        {
            int ret = NP_PlaySDK.NP_PLAY_SoundEnable(_playhandle, false);
            return ErrorHelper.TestErrorNum(ret, "");
        }

       protected void GetVolume()
        {
            int vol;
            NP_PlaySDK.NP_PLAY_GetMasterVolume(out vol);
            // Only the low eight bits are kept, so a master volume of 0x6464 reads back as 100.
            _volume = vol & 0x00ff;
        }
      protected  void SetVolume()
        {
  
            // Example: 100 becomes 100 | 25600 = 25700 (0x6464). The packed value stays in
            // _volume, but the Volume getter reads it again from the SDK.
            int nVol = _volume << 8;
            _volume = _volume | nVol;
            NP_PlaySDK.NP_PLAY_SetMasterVolume(_volume);
        }
    }

}
