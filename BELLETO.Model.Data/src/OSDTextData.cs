/*
 * Models OSD caption layouts: each MOSDTextData gives a caption type code, its description,
 * position, size and alignment. OSDTextDataManage groups them into a real-time set and a playback
 * set, and MOSDTextDataAssist loads and saves one OSDTextDataManage object rather than a list.
 * Setting DataEnumType on a set rebuilds its OSDTextDataSourceList with one entry per value of the
 * named enum, separate from OSDTextDataList.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MOSDTextData
    {
        /// <summary>
        /// OSD字幕内容类型（配置、时钟、台标、节目名、技术参数等）
        /// </summary>
        public int OSDTextType { get; set; }

        /// <summary>
        /// OSD字幕内容类型描述（配置、时钟、台标、节目名、技术参数等）
        /// </summary>
        public string TypeDescription { get; set; }

        /// <summary>
        /// 左上角X
        /// </summary>
        public double PointX { get; set; }

        /// <summary>
        /// 左上角Y
        /// </summary>
        public double PointY { get; set; }

        /// <summary>
        /// 右下角X
        /// </summary>
        public double EndPointX { get; set; }

        /// <summary>
        /// 宽
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// OSD字幕内容对齐方式（居左、居中、自动(设备参数值为0)(system open 专有)）
        /// </summary>
        public OSDTextDataAlignTypes AlignType { get; set; }


    }
    public class MOSDTextDataAssist : MAConfigAssist
    {
        public MOSDTextDataAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(OSDTextDataManage);
            Load();
            // A missing or mismatched Source falls back to a new OSDTextDataManage, whose
            // constructor already sets both enum names.
            OSDTextDataM = Source as OSDTextDataManage == null ? new OSDTextDataManage() : Source as OSDTextDataManage;
        }
        public OSDTextDataManage OSDTextDataM { get; set; }

        public override bool SaveData()
        {
            Source = OSDTextDataM;
            return Save();
        }
    }

    [Serializable]
    public class OSDTextDataManage
    {
        public OSDTextDataManage()
        {
            // Setting DataEnumType in the initializer triggers InitSourceList, so both sets have
            // their source lists built as soon as the manager exists.
            RealTimeTypeA = new OSDTextDataByTypeAssist() { DataEnumType = "RealTimeOSDTextTypes" };
            PlaybackTypeA = new OSDTextDataByTypeAssist() { DataEnumType = "PlaybackOSDTextTypes" };
        }
        public OSDTextDataByTypeAssist RealTimeTypeA { get; set; }
        public OSDTextDataByTypeAssist PlaybackTypeA { get; set; }
    }

    [Serializable]
    public class OSDTextDataByTypeAssist
    {
        public OSDTextDataByTypeAssist()
        {
            OSDTextDataList = new List<MOSDTextData>();
        }

        private string _dataEnumType;
        public string DataEnumType
        {
            get { return _dataEnumType; }
            set
            {
                _dataEnumType = value;
                // The source list is rebuilt on every assignment, replacing any earlier list.
                InitSourceList();
            }
        }

        private void InitSourceList()
        {
            // If the name does not resolve to a type, enumObj is null and the source list stays
            // empty.
            var enumObj = CreatorCom.GetObjType("BELLETO.Model.Data", _dataEnumType);
            OSDTextDataSourceList = new List<MOSDTextData>();
            if (enumObj != null)
            {
                foreach (var item in Enum.GetValues(enumObj))
                {
                    // Each enum value becomes one entry holding its description text and its
                    // integer value as OSDTextType; position and size stay at 0.
                    var temp = new MOSDTextData { TypeDescription = DescriptionCom.GetDescription(item), OSDTextType = (int)item };
                    OSDTextDataSourceList.Add(temp);
                }
            }
        }
        public List<MOSDTextData> OSDTextDataList { get; set; }

        /// <summary>
        /// XmlIgnore keeps this derived list out of XmlSerializer output; it is rebuilt whenever
        /// DataEnumType is set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<MOSDTextData> OSDTextDataSourceList { get; set; }
    }
}
