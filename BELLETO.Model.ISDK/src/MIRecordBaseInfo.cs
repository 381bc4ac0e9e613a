/*
 * Record time span and level, inherited by the download and time-play controls.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIRecordBaseInfo
    {
        DateTime BeginDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        int LevelID { get; set; }
    }
}
