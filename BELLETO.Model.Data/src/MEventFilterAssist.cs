/*
 * Loads and saves a List<MEventFilter> through MAConfigAssist. The constructor sets the root type,
 * loads, and falls back to an empty list when nothing was read; SaveData writes the current list
 * back.
 */
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    public class MEventFilterAssist : MAConfigAssist
    {
        public List<MEventFilter> EventFilterList { get; set; }

        public MEventFilterAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MEventFilter>);
            Load();

            EventFilterList = Source as List<MEventFilter> ?? new List<MEventFilter>();
        }

        public override bool SaveData()
        {
            Source = EventFilterList;
            return Save();
        }
    }
}
