/*
 * Runs loop tests on TV-wall video screens. On each timer tick it refills VideoScreenCol through
 * InitPlayContainer, then passes successive entries of EncoderCol to the unlocked screens and
 * advances PlayIndex as it goes. Subclasses decide which screens take part. When the index runs
 * past the end, StopPlay closes the screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public abstract class ATVWallLTOperator : ALoopTestOperator
    {
        /// <summary>
        /// With 3 unlocked screens and 5 encoders, the first tick plays encoders 0–2 and the next
        /// plays 3 and 4. PlayIndex then reaches 5: it wraps to 0 when looping, or on the following
        /// tick play stops and PlayIndex resets to 0.
        /// </summary>
        protected sealed override void OnTimerTick()
        {
            if (!_isPlay) PlayTimer.Stop();
            if (PlayIndex >= EncoderCol.Count)
            {
                _isPlay = false;
                PlayTimer.Stop();
                StopPlay();
                IsStarted = false;
                NotifyChange();
                PlayIndex = 0;
                return;
            }
            InitPlayContainer();
            var videoCount = VideoScreenCol.Count;
            var encCount = EncoderCol.Count;
            for (var i = 0; i < videoCount; i++)
            {
                if (VideoScreenCol[i].IsLock) continue;
                if (VideoScreenCol.Count == 0) return;
                VideoScreenCol[i].OpenVideoWinLT(EncoderCol[PlayIndex]);
                PlayIndex++;
                if (PlayIndex >= encCount)
                {
                    if (_isLoop)
                    {
                        PlayIndex = 0;
                    }
                    NotifyChange();
                    return;
                }

            }
        }


        protected sealed override void StopPlay()
        {
            // Screens of other use types stay open.
            foreach (var videoScreen in VideoScreenCol)
            {
                if (videoScreen.VideoWinUseType == VideoWinUseTypes.LoopTest
                    || videoScreen.VideoWinUseType == VideoWinUseTypes.RealTime
                    || videoScreen.VideoWinUseType == VideoWinUseTypes.SimpleLP
                    || videoScreen.VideoWinUseType == VideoWinUseTypes.GroupPlanLP)
                    videoScreen.CloseVideoWin();
            }
        }

        protected TVWallLTType CurrentLTType;
        public List<VideoScreen> VideoScreenCol = new List<VideoScreen>();
    }
}
