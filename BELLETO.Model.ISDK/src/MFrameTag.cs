/*
 * Serializable frame tag with eleven properties, each a plain wrapper over a private field. An
 * instance is built either empty, with Type preset, or by copying an MFrameTagData record field by
 * field, so both classes hold the same data under different names.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MFrameTag
    {
        private int _id;
        private int _type;
        private int _level;
        private string _name;
        private string _channelName;
        private string _videoTime;
        private string _description;
        private string _creator;
        private string _createTime;
        private string _modifier;
        private string _modifyTime;

        /// <summary>
        /// A new tag starts with Type 1 and every other property at its default of 0 or null.
        /// </summary>
        public MFrameTag()
        {
            this.Type = 1;
        }

        /// <summary>
        /// Copies each MFrameTagData field into its matching property, renaming tagType to Type,
        /// tagName to Name, tagTime to VideoTime, createUser to Creator and modifyUser to Modifier.
        /// A null tagData raises NullReferenceException. A field added to MFrameTagData stays unset
        /// here until it is copied too.
        /// </summary>
        public MFrameTag(MFrameTagData tagData)
        {
            this.ID = tagData.id;
            this.Type = tagData.tagType;
            this.Level = tagData.level;
            this.Name = tagData.tagName;
            this.ChannelName = tagData.channelName;
            this.VideoTime = tagData.tagTime;
            this.Description = tagData.description;
            this.Creator = tagData.createUser;
            this.CreateTime = tagData.createTime;
            this.Modifier = tagData.modifyUser;
            this.ModifyTime = tagData.modifyTime;
        }

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }

        public string VideoTime
        {
            get { return _videoTime; }
            set { _videoTime = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        public string CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        public string Modifier
        {
            get { return _modifier; }
            set { _modifier = value; }
        }

        public string ModifyTime
        {
            get { return _modifyTime; }
            set { _modifyTime = value; }
        }
    }
}
