/*
 * Configuration entity that adds a display entity name, a PTZ flag and an entity type to the Name
 * and ObjName it inherits; MAAction keeps a list of these.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEntityData : MAConfigData
    {
        private String _entityName;
        private Boolean _isPTZ;
        private EntityDataTypes _entityObjectType;
        public String EntityName
        {
            get { return _entityName; }
            set { _entityName = value; }
        }
        public Boolean IsPTZ
        {
            get { return _isPTZ; }
            set { _isPTZ = value; }
        }
        public EntityDataTypes EntityObjectType
        {
            get { return _entityObjectType; }
            set { _entityObjectType = value; }
        }
    }
}
