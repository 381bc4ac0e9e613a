/*
 * Defines a cruise as a configuration item holding a list of MLoucsData entries, each with an
 * integer TimeSpan, a PreIndex and a PreTitle. MCruiseDataAssist loads and saves a list of these
 * cruises through MAConfigAssist.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MCruiseData : MAConfigData
    {
        public MCruiseData()
        {
            LoucsDataList = new List<MLoucsData>();
        }
        
        public List<MLoucsData> LoucsDataList { get; set; }
    }

    [Serializable]
    public class MLoucsData
    {
        public int TimeSpan { get; set; }
        public int PreIndex { get; set; }
        public string PreTitle { get; set; }
    }

    public class MCruiseDataAssist : MAConfigAssist
    {
        public MCruiseDataAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MCruiseData>);
            Load();
            // Falls back to an empty list when Source is null or of another type.
            CruiseDataList = Source as List<MCruiseData> == null ? new List<MCruiseData>() : Source as List<MCruiseData>;
        }

        public List<MCruiseData> CruiseDataList { get; set; }

        public override bool SaveData()
        {
            Source = CruiseDataList;
            return Save();
        }
    }
}
