// Stand-in for ESRI.ArcGIS.Client.Geometry (ArcGIS API for WPF): the geometries the project builds and
// the arithmetic it does on them. A point tells when it is moved, so that the map places its graphic anew.
using System.ComponentModel;

namespace ESRI.ArcGIS.Client.Geometry
{
    public abstract class Geometry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SpatialReference SpatialReference { get; set; }

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>The smallest envelope that holds the geometry.</summary>
        public abstract Envelope Extent { get; }
    }

    public class SpatialReference
    {
        public SpatialReference()
        {
        }

        public SpatialReference(int wkid)
        {
            WKID = wkid;
        }

        public int WKID { get; set; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint()
        {
        }

        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public MapPoint(double x, double y, SpatialReference spatialReference) : this(x, y)
        {
            SpatialReference = spatialReference;
        }

        private double _x, _y;

        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                OnPropertyChanged("X");
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                OnPropertyChanged("Y");
            }
        }

        public override Envelope Extent
        {
            get { return new Envelope(X, Y, X, Y) { SpatialReference = SpatialReference }; }
        }
    }

    /// <summary>A rectangle given by any two opposite corners; the corners are kept as minimum and maximum.</summary>
    public class Envelope : Geometry
    {
        public Envelope()
        {
            XMin = YMin = XMax = YMax = double.NaN;
        }

        public Envelope(double x1, double y1, double x2, double y2)
        {
            XMin = System.Math.Min(x1, x2);
            YMin = System.Math.Min(y1, y2);
            XMax = System.Math.Max(x1, x2);
            YMax = System.Math.Max(y1, y2);
        }

        public Envelope(MapPoint p1, MapPoint p2) : this(p1.X, p1.Y, p2.X, p2.Y)
        {
            SpatialReference = p1.SpatialReference;
        }

        /// <summary>
        /// Unlike X and Y of MapPoint, these four setters raise no PropertyChanged in this stub, so
        /// a graphic whose envelope is changed in place is not told of the change, while the API's
        /// Envelope reports such changes.
        /// </summary>
        public double XMin { get; set; }

        public double YMin { get; set; }

        public double XMax { get; set; }

        public double YMax { get; set; }

        public double Width
        {
            get { return XMax - XMin; }
        }

        public double Height
        {
            get { return YMax - YMin; }
        }

        public override Envelope Extent
        {
            get { return this; }
        }

        public MapPoint GetCenter()
        {
            return new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
        }

        public Envelope Clone()
        {
            return new Envelope(XMin, YMin, XMax, YMax) { SpatialReference = SpatialReference };
        }
    }
}
