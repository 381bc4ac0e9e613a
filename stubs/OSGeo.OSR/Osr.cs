// Stand-in for OSGeo.OSR (GDAL's spatial-reference binding): SpatialReference.ImportFromEPSG for the EPSG
// codes 002 names, and CoordinateTransformation.TransformPoint, done by ProjNET. The definitions are the
// EPSG parameters (ellipsoid, projection, shift to WGS 84) written as OGC WKT.
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace OSGeo.OSR
{
    public class SpatialReference
    {
        private const string Degree = "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]";
        private const string Xian1980 = "GEOGCS[\"Xian 1980\",DATUM[\"Xian_1980\",SPHEROID[\"IAG 1975\",6378140,298.257]]," + Degree + "]";

        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        private static readonly Dictionary<int, string> EpsgWkt = new Dictionary<int, string>
        {
            { 4326, GeographicCoordinateSystem.WGS84.WKT },
            { 3857, ProjectedCoordinateSystem.WebMercator.WKT },
            { 3785, ProjectedCoordinateSystem.WebMercator.WKT },
            { 4214, "GEOGCS[\"Beijing 1954\",DATUM[\"Beijing_1954\",SPHEROID[\"Krassowsky 1940\",6378245,298.3]," +
                    "TOWGS84[15.8,-154.4,-82.3,0,0,0,0]]," + Degree + "]" },
            { 4490, "GEOGCS[\"China Geodetic Coordinate System 2000\",DATUM[\"China_2000\",SPHEROID[\"CGCS2000\"," +
                    "6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]]," + Degree + "]" },
            { 2354, GaussKruger(30) },
            { 2363, GaussKruger(39) },
        };

        public SpatialReference(string wkt)
        {
            if (!string.IsNullOrEmpty(wkt))
            {
                CoordinateSystem = Factory.CreateFromWkt(wkt);
            }
        }

        internal CoordinateSystem CoordinateSystem { get; private set; }

        /// <summary>Takes the coordinate system of the EPSG code; returns 0 (no error).</summary>
        public int ImportFromEPSG(int epsg)
        {
            string wkt;
            if (!EpsgWkt.TryGetValue(epsg, out wkt))
            {
                throw new ApplicationException("Unsupported SRS: EPSG:" + epsg);
            }
            CoordinateSystem = Factory.CreateFromWkt(wkt);
            return 0;
        }

        /// <summary>Xian 1980 / 3-degree Gauss-Kruger zone n: central meridian 3n, false easting n·10⁶ + 500 000.</summary>
        private static string GaussKruger(int zone)
        {
            return "PROJCS[\"Xian 1980 / 3-degree Gauss-Kruger zone " + zone + "\"," + Xian1980 +
                   ",PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\"," +
                   zone * 3 + "],PARAMETER[\"scale_factor\",1],PARAMETER[\"false_easting\"," + (zone * 1000000 + 500000) +
                   "],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]";
        }
    }

    public class CoordinateTransformation
    {
        private readonly ICoordinateTransformation _transformation;

        public CoordinateTransformation(SpatialReference source, SpatialReference target)
        {
            _transformation = new CoordinateTransformationFactory().CreateFromCoordinateSystems(source.CoordinateSystem,
                                                                                                target.CoordinateSystem);
        }

        /// <summary>Transforms the point {x, y[, z]} in place (x is the longitude in a geographic system).</summary>
        public void TransformPoint(double[] inout)
        {
            var result = _transformation.MathTransform.Transform(new[] { inout[0], inout[1] });
            inout[0] = result[0];
            inout[1] = result[1];
        }
    }
}
