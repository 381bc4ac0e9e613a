/*
 * A configuration item that adds only a switch name string.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MSwitchData:MAConfigData
    {
        /// <summary>
        /// 交换名称
        /// </summary>
        public string SwitchName { get; set; }
    }
}
