/*
 * Holds a single date, which defaults to the local time at construction.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MOneDayAssist
    {
        public MOneDayAssist()
        {
            OneDay = DateTime.Now;
        }

        private DateTime _oneDay;
        public DateTime OneDay
        {
            get { return _oneDay; }
            set { _oneDay = value; }
        }
    }
}
