/*
 * Event argument that carries only an InfoUpdateTypes value; an unset instance reports Empty, the
 * enum's zero value.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public class InfoUpdateEventArgs : EventArgs
    {
        private InfoUpdateTypes _infoUpdateType;

        /// <summary>
        /// 信息变化方式
        /// </summary>
        public InfoUpdateTypes InfoUpdateType
        {
            get { return _infoUpdateType; }
            set { _infoUpdateType = value; }
        }
    }
}
