/*
 * Entity with map placement: a data path, longitude, latitude and angle, stored as given without
 * range checks, added to the MEntityData fields.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MMapData : MEntityData
    {
        private String _dataPath;
        private Double _longitude;
        private Double _latitude;
        private Double _angle;
        public String DataPath
        {
            get { return _dataPath; }
            set { _dataPath = value; }
        }
        public Double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        public Double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
        public Double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
    }
}
