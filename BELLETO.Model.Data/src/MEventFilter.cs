/*
 * Event filter record: the shared event base plus an IsSub flag, with a constructor that passes
 * the name and type up to MAEventBaseData.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEventFilter : MAEventBaseData
    {
        public MEventFilter() { }

        public MEventFilter(string eventName,int type):base(eventName,type)
        {
        }

        public bool IsSub { get; set; }
    }
}
