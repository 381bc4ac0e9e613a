/*
 * Drives the timed loop playback over video windows. On each tick the subclass's InitPlayContainer
 * collects the windows, then the next encoders from EncoderCol are opened in them as PlayIndex
 * advances, and the loop stops once the list is used up. At the end of a pass, unlocked windows
 * left over are closed, and PlayIndex is reset when looping. StopPlay closes the loop-playback
 * windows and empties the window list.
 */
using System.Collections.Generic;
using System.Linq;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 处理视频可视对象的轮巡操作
    /// </summary>
    public abstract class AVideoWinLTOperator : ALoopTestOperator
    {


        /// <summary>
        /// Rebuilt by InitPlayContainer at the start of each tick and cleared by StopPlay.
        /// </summary>
        protected  List<AVideoWin> VideoWinList=new List<AVideoWin>();

        /// <summary>
        /// Static, so one lock serializes the filling pass across all instances of this class and
        /// its subclasses.
        /// </summary>
        private static readonly object _syncObj = new object();
        /// <summary>
        /// 处理定时调用方法
        /// </summary>
        protected sealed override void OnTimerTick()
        {
            if (!_isPlay)
                PlayTimer.Stop();
            // Also taken when EncoderCol is empty, so an empty list stops the loop instead of
            // opening anything.
            if (PlayIndex >= EncoderCol.Count)
            {
                OnStopCmd();
            }
            else
            {
                int tempCount = 0;

                InitPlayContainer();

                lock (_syncObj)
                {
                    var schemeWndCount = VideoWinList.Count;
                    var playCount = EncoderCol.Count;
                    // Locked windows are skipped and keep their video; each other window takes the
                    // encoder at PlayIndex until the list runs out.
                    for (int index = 0; index < schemeWndCount; index++)
                    {
                        if (VideoWinList[index].IsLock)
                        {
                            continue;
                        }
                        if (EncoderCol.Count == 0) return;//编码器可能因为组织树维护而被清空

                        VideoWinList[index].OpenVideoWin(EncoderCol[PlayIndex], VideoWinUseTypes.LoopTest);

                        PlayIndex++;
                        tempCount++;
                        if (PlayIndex >= playCount)
                        {
                            break;
                        }
                    }
                    // End of a pass. Example: four unlocked windows, six encoders and PlayIndex 4.
                    // Windows 0 and 1 get encoders 4 and 5, so tempCount is 2. The search below
                    // stops at index 2, and windows 2 and 3 are closed so they do not keep videos
                    // from the previous pass.
                    if (PlayIndex >= playCount)
                    {
                        if (tempCount < schemeWndCount)
                        {
                            var index = 0;
                            for (int filled = 0; filled < tempCount && index < schemeWndCount; index++)
                            {
                                if (!VideoWinList[index].IsLock) filled++;
                            }
                            for (; index < schemeWndCount; index++)
                            {
                                if (!VideoWinList[index].IsLock) VideoWinList[index].CloseVideoWin();
                            }
                        }
                        AfterOpenLoop(tempCount, PlayIndex);
                        if (_isLoop)
                        {
                            PlayIndex = 0;
                        }
                        NotifyChange();
                    }
                    else
                        AfterOpenLoop(tempCount, PlayIndex);

                }
            }
        }
        /// <summary>
        /// 处理停止轮巡操作
        /// </summary>
        protected sealed override void StopPlay()
        {
            foreach (var item in VideoWinList)
            {
                if (item.VideoWinUseType == VideoWinUseTypes.LoopTest|| item.VideoWinUseType == VideoWinUseTypes.SimpleLP || item.VideoWinUseType == VideoWinUseTypes.LoopTestF) item.CloseVideoWin();
                // Decremented once per listed window, whatever its use type, and never below zero.
                if (BELLETO.Model.Common.GlobalManager.CurrentVideoPlayCount > 0)
                    BELLETO.Model.Common.GlobalManager.CurrentVideoPlayCount--;
            }
            VideoWinList.Clear();
        }
    }

}
