/*
 * Serializable frame-tag record with lowercase public fields; the MFrameTag constructor copies all
 * eleven of them into its own properties.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MFrameTagData
    {
        public string channelName;

        public string createTime;

        public string createUser;

        public string description;

        public int id;

        public int level;

        public string modifyTime;

        public string modifyUser;

        public string tagName;

        public string tagTime;

        public int tagType;
    }
}
