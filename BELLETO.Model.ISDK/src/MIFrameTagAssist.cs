/*
 * Keeps lists of frame tags and tag names, queries tags with an out isEnd flag, adds, edits or
 * deletes single tags, and raises FreameTagUpdateEvent.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIFrameTagAssist
    {
        List<MFrameTag> FrameTagList { get; set; }
        List<String> TagNameList { get; set; }

        /// <summary>
        /// nameCount is an out parameter, so it is assigned whenever the call returns normally,
        /// even when it returns false.
        /// </summary>
        bool GetTagNames(out int nameCount);
        bool QueryFrameTag(MQueryFrameTagInfo queryTagData, out bool isEnd);
        bool AddFreameTag(MFrameTag frameTag);
        bool EditFrameTag(MFrameTag frameTag);
        bool DelectFrameTag(MFrameTag frameTag);
        event InfoUpdateHandler FreameTagUpdateEvent;
    }
}
