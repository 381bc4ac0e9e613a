// Stand-in for ESRI.ArcGIS.Client.Projection.WebMercator (ArcGIS API for WPF): the spherical Web Mercator
// projection (WKID 102100) to and from geographic WGS84 degrees (WKID 4326), for points and envelopes.
using System;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Projection
{
    /// <summary>
    /// Converts points and envelopes between geographic degrees and spherical Web Mercator metres.
    /// </summary>
    public class WebMercator
    {
        private const double EarthRadius = 6378137.0;
        private const double DegreesToRadians = Math.PI / 180.0;

        public Geometry.Geometry FromGeographic(Geometry.Geometry geometry)
        {
            var reference = new SpatialReference(102100);
            var point = geometry as MapPoint;
            if (point != null)
            {
                return new MapPoint(ToX(point.X), ToY(point.Y), reference);
            }
            // Any geometry that is not a point is cast to an envelope here, unlike the ArcGIS
            // class, which also projects polylines, polygons and multipoints.
            var envelope = (Envelope)geometry;
            return new Envelope(ToX(envelope.XMin), ToY(envelope.YMin), ToX(envelope.XMax), ToY(envelope.YMax))
            {
                SpatialReference = reference
            };
        }

        public Geometry.Geometry ToGeographic(Geometry.Geometry geometry)
        {
            var reference = new SpatialReference(4326);
            var point = geometry as MapPoint;
            if (point != null)
            {
                return new MapPoint(ToLongitude(point.X), ToLatitude(point.Y), reference);
            }
            var envelope = (Envelope)geometry;
            return new Envelope(ToLongitude(envelope.XMin), ToLatitude(envelope.YMin),
                                ToLongitude(envelope.XMax), ToLatitude(envelope.YMax))
            {
                SpatialReference = reference
            };
        }

        private static double ToX(double longitude)
        {
            return EarthRadius * longitude * DegreesToRadians;
        }

        private static double ToY(double latitude)
        {
            return EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + latitude * DegreesToRadians / 2));
        }

        private static double ToLongitude(double x)
        {
            return x / EarthRadius / DegreesToRadians;
        }

        private static double ToLatitude(double y)
        {
            return (Math.PI / 2 - 2 * Math.Atan(Math.Exp(-y / EarthRadius))) / DegreesToRadians;
        }
    }
}
