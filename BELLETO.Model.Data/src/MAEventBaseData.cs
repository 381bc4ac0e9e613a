/*
 * Base for event config records: adds an int Type and a GroupType string to MAConfigData, and the
 * second constructor fills the inherited Name and Type together.
 */
namespace BELLETO.Model.Data
{
    using System;

    [Serializable]
    public abstract class MAEventBaseData : MAConfigData
    {
        public int Type { get; set; }
        protected MAEventBaseData() { }

        protected MAEventBaseData(string eventName, int type)
        {
            Name = eventName;
            Type = type;
        }

        #region 属性

        public string GroupType { get; set; }
        #endregion
    }
}
