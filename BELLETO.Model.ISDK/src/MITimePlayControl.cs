/*
 * Time-based playback control holding the play window, the current time, play, end and reverse
 * flags, and a speed. It offers stop, slow, normal, fast, frame-step and backward commands, each
 * reporting success. It inherits BeginDateTime and EndDateTime as well as having BeginPlayTime and
 * EndPlayTime.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MITimePlayControl : MIRecordBaseInfo
    {
        PlaybackTypes PlaybackType { get; set; }
        DateTime BeginPlayTime { get; set; }
        DateTime EndPlayTime { get; set; }
        DateTime CurrentPlayTime { get; set; }
        bool IsPlay { get; set; }
        bool IsEnd { get; set; }
        double PlaySpeed { get; set; }
        bool IsReverse { get; set; }
        bool ReversePlayMode { get;set; }

        bool Stop();
        bool PlaySlow();
        bool PlayNormal();
        bool PlayFast();
        bool PlayFrame();
        bool PlayBackward();
    }
}
