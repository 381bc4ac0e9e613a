/*
 * Turns server-side stream OSD info on or off for one player handle. SetServerOSD either disables
 * everything with a single call, or enables the ids up to a limit and disables the rest.
 */
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    public class MServerOSDControl : MIServerOSDControl
    {
        private readonly int _playHandle;

        public MServerOSDControl(int playHD)
        {
            _playHandle = playHD;
        }

        public bool SetServerOSD(int id, bool oper)//oper true:开始叠加     false:结束叠加
        {
            // The fixed id range runs from 10001 to 10011 inclusive.
            int OSDBegin = 10001;
            int OSDFinish = 10011;
            try
            {
                // Turning off passes -1 as the id in one call instead of walking the range.
                if (!oper)
                {
                    NP_PlaySDK.NP_PLAY_StreamOSDInfoEnable(_playHandle, -1, oper);
                    return true;
                }
                // Ids at or below the given id are enabled and the higher ones disabled. For
                // example, id 10004 enables 10001–10004 and disables 10005–10011.
                for (int i = OSDBegin; i <= OSDFinish; i++)
                {
                    if (id >= i)
                    {
                        NP_PlaySDK.NP_PLAY_StreamOSDInfoEnable(_playHandle, i, oper);
                    }
                    else
                    {
                        NP_PlaySDK.NP_PLAY_StreamOSDInfoEnable(_playHandle, i, !oper);
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }

        }

        public int PlayHandle
        {
            get { return _playHandle; }
        }
    }
}
