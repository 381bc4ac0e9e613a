/*
 * Wraps the SDK's recording-tag calls for a single host server. Listing tag names and querying
 * tags fill TagNameList and FrameTagList through callbacks. Adding, modifying and deleting a tag
 * each make one SDK call and raise FreameTagUpdateEvent only on success. Each list is cleared at
 * the start of its call, so it holds only the results of the most recent call.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using Newtonsoft.Json;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 录像资料标签：标签名、查询、添加、修改、删除
    /// </summary>
    public class MFrameTagAssist : MIFrameTagAssist
    {
        private readonly MIServer _hostServer;
        //回调在调用期间必须一直被引用
        private readonly NP_NetSDK.CallBack_OnGetTagNames _onTagNames;
        private readonly NP_NetSDK.CallBack_OnQueryTag _onQueryTag;

        public MFrameTagAssist(MIServer mServer)
        {
            _hostServer = mServer;
            // Appends each name the SDK reports; the user parameter is ignored.
            _onTagNames = (tagName, userParam) => TagNameList.Add(tagName);
            _onQueryTag = OnQueryTag;
            FrameTagList = new List<MFrameTag>();
            TagNameList = new List<String>();
        }

        public List<MFrameTag> FrameTagList { get; set; }

        public List<String> TagNameList { get; set; }

        public event InfoUpdateHandler FreameTagUpdateEvent;

        public bool GetTagNames(out int nameCount)
        {
            // The list is cleared first because the callback only ever appends.
            TagNameList.Clear();
            int ret = NP_NetSDK.NP_NET_GetTagNames(_hostServer.Handle, out nameCount, _onTagNames, 0);
            return ErrorHelper.TestErrorNum(ret, "获取标签名失败");
        }

        /// <summary>
        /// 按条件查询标签，结果放在FrameTagList中
        /// </summary>
        /// <param name="isEnd">true:还有未查询的记录</param>
        public bool QueryFrameTag(MQueryFrameTagInfo queryTagData, out bool isEnd)
        {
            FrameTagList.Clear();
            int recordCount;
            // The query object is serialized to JSON and sent as the condition string.
            string condition = SerializeCom.JsonSerialize(queryTagData, typeof(MQueryFrameTagInfo));
            // Matching records arrive through OnQueryTag and are appended to FrameTagList. The
            // record count and isEnd are filled in by the SDK.
            int ret = NP_NetSDK.NP_NET_QueryTag(_hostServer.Handle, condition, out recordCount, out isEnd, _onQueryTag, 0);
            return ErrorHelper.TestErrorNum(ret, "查询标签失败");
        }

        public bool AddFreameTag(MFrameTag frameTag)
        {
            int ret = NP_NetSDK.NP_NET_AddTag(_hostServer.Handle, frameTag.Name, frameTag.VideoTime, frameTag.ChannelName,
                frameTag.Description, frameTag.Type, frameTag.Level);
            return Updated(ErrorHelper.TestErrorNum(ret, "添加标签失败"));
        }

        public bool EditFrameTag(MFrameTag frameTag)
        {
            int ret = NP_NetSDK.NP_NET_ModifyTag(_hostServer.Handle, frameTag.ID, frameTag.Name, frameTag.Description, frameTag.Level);
            return Updated(ErrorHelper.TestErrorNum(ret, "修改标签失败"));
        }

        public bool DelectFrameTag(MFrameTag frameTag)
        {
            // The SDK takes an array of IDs plus a count; here the array always holds one ID.
            int ret = NP_NetSDK.NP_NET_DeleteTags(_hostServer.Handle, new long[] { frameTag.ID }, 1);
            return Updated(ErrorHelper.TestErrorNum(ret, "删除标签失败"));
        }

        private bool Updated(bool isOk)
        {
            // Listeners receive UpdateSingle only after a successful change. A failure returns
            // false without raising the event.
            if (isOk && FreameTagUpdateEvent != null)
                FreameTagUpdateEvent(this, new InfoUpdateEventArgs { InfoUpdateType = InfoUpdateTypes.UpdateSingle });
            return isOk;
        }

        private bool OnQueryTag(string tagInfo, int userParam)
        {
            // Each record's JSON is deserialized to MFrameTagData and then wrapped in an
            // MFrameTag. Malformed JSON makes JsonConvert throw inside the callback.
            FrameTagList.Add(new MFrameTag(JsonConvert.DeserializeObject<MFrameTagData>(tagInfo)));
            return true;
        }
    }
}
