/*
 * Describes monitored nodes, each with a name, IP, node type, check flag and MDateTimeAssist.
 * MNodeInfoAssist loads a List<MNodeInfo> into NodeInfoList and saves it by passing the list back
 * to Save through Source.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    public class MNodeInfo
    {
        public MNodeInfo()
        {
            // Each node gets its own MDateTimeAssist instance up front, so DateTimeA is not null
            // on a new node.
            DateTimeA = new MDateTimeAssist();
        }
        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 节点IP
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// 节点类型
        /// </summary>
        public NodeType Type { get; set; }
        /// <summary>
        /// 是否检测
        /// </summary>
        public bool IsCheck { get; set; }
        public MDateTimeAssist DateTimeA { get; set; }

    }

    public class MNodeInfoAssist : MAConfigAssist
    {
        public MNodeInfoAssist( string filename):base(filename)
        {
            SourceType = typeof(List<MNodeInfo>);
            Load();
            // Null or mismatched Source leaves NodeInfoList as a new empty list.
            NodeInfoList =Source as List<MNodeInfo> ==null?new List<MNodeInfo>(): Source  as List<MNodeInfo>;
        }
        public List<MNodeInfo> NodeInfoList { get; set; }

        public override bool SaveData()
        {
            Source = NodeInfoList;
            return Save();
        }
    }
}
