/*
 * Tests of the map extension: tile URLs built by ExtendTileMapServiceLayer from each map's data,
 * Web Mercator conversion through WebMercatorHepler, degree and DMS conversion, and
 * CoordinateTrans's private geometry transformation called through reflection on OSR spatial
 * references. The expected numbers are traced from the inputs, for example the level plus the
 * map's offset in a tile URL.
 */
using System.Reflection;
using ESRI.ArcGIS.Client.Geometry;
using OSGeo.OSR;
using ExtendCtl.ArcGIS;
using ExtendCtl.ArcGIS.Common;
using Xunit;

namespace BELLETO.Tests
{
    public class ExtendCtlArcGISTests
    {
        private static string TileUrl(ExtendTileMapData mapData, int level, int row, int col)
        {
            // A new layer per URL, given only the map data; the arguments are level, row and
            // column.
            return new ExtendTileMapServiceLayer { MapData = mapData }.GetTileUrl(level, row, col);
        }

        [Fact]
        public void TileUrlPutsLevelPlusOffsetRowAndColumnIntoTheMapsFormat()
        {
            // Level 2 comes out as z=5, so this map adds 3 to the level; column 3 is x and row 1
            // is y.
            Assert.Equal("http://img.ditu.aliyun.com/get_png?v=v6&x=3&y=1&z=5",
                         TileUrl(GCSWGS84Maps.GetMapData(GCSWGS84Types.ALiYun), 2, 1, 3));
            // Tianditu's DataServer takes the column as X and the row as Y
            Assert.Matches(@"^http://tile[0-6]\.tianditu\.com/DataServer\?T=vec_c&X=3&Y=1&L=4$",
                           TileUrl(WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.WorldVEC), 2, 1, 3));
        }

        [Fact]
        public void BaiduTileUrlCountsFromTheCentreAndWritesNegativesWithM()
        {
            // level 2: four columns and rows either side of the centre; column 1 is x=-3, row 0 is y=3
            var url = TileUrl(GCSWGS84Maps.GetMapData(GCSWGS84Types.Baidu), 2, 0, 1);

            // z=3 shows an offset of 1 on this map, and the negative column -3 is written M3.
            Assert.Matches(@"^http://q[1-7]\.baidu\.com/it/u=x=M3;y=3;z=3;v=015;type=web&fm=44$", url);
        }

        [Fact]
        public void LintuTileUrlNestsFolderDigitsAndPacksColumnRowAndLevel()
        {
            // level 2 + offset 4 = 6: 32 rows, so row 1 counts as 30 from the bottom
            Assert.Equal("http://cache8.51ditu.com/6/0001/6597101223939.png",
                         TileUrl(GCSWGS84Maps.GetMapData(GCSWGS84Types.Lintu), 2, 1, 3));
        }

        [Fact]
        public void WebMercatorLintuMapProjectsItsExtentAndBuildsLintuUrls()
        {
            var mapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.Lintu);

            // The extent is in metres: XMax is half the equator, π × 6378137 ≈ 20037508.343.
            Assert.Equal(20037508.343, mapData.Extent.XMax, 3);
            Assert.Equal(19971868.880, mapData.Extent.YMax, 3);
            Assert.Equal(102100, mapData.Extent.SpatialReference.WKID);
            // The same URL as the geographic Lintu map: the URL depends only on level, row and
            // column.
            Assert.Equal("http://cache8.51ditu.com/6/0001/6597101223939.png", TileUrl(mapData, 2, 1, 3));
        }

        [Fact]
        public void WebMercatorRoundTripThroughTheHelperGivesTheSamePoint()
        {
            var point = (MapPoint)WebMercatorHepler.FromGeographic(102100, new MapPoint(116.4, 39.9));

            // 116.4 × π/180 × 6378137 ≈ 12957588.728 m east.
            Assert.Equal(12957588.728, point.X, 3);
            Assert.Equal(4851421.175, point.Y, 3);
            var back = (MapPoint)WebMercatorHepler.ToGeographic(102100, point);
            Assert.Equal(116.4, back.X, 9);
            Assert.Equal(39.9, back.Y, 9);
            // The point converted back is tagged with WKID 4326.
            Assert.Equal(4326, back.SpatialReference.WKID);
        }

        [Fact]
        public void GeographicSystemsAreLeftAsTheyAre()
        {
            var point = new MapPoint(116.4, 39.9);

            // Assert.Same: for geographic systems the very same instance is returned, not a copy.
            Assert.Same(point, WebMercatorHepler.FromGeographic(4490, point));
            Assert.Same(point, WebMercatorHepler.ToGeographic(4326, point));
        }

        [Fact]
        public void DegreesAndDmsConvertBothWays()
        {
            // 0.50139° × 60 = 30.083' and 0.083' × 60 ≈ 5.0", written as 30'05".
            Assert.Equal("116°30'05\"", DegreeDMSTrans.DegreeToDMS(116.50139));
            Assert.Equal(116.5 + 5 / 3600.0, DegreeDMSTrans.DMSToDegree("116°30'05\""), 9);
        }

        [Fact]
        public void DmsRoundingUpToSixtySecondsCarriesIntoMinutesAndDegrees()
        {
            double d, m, s;
            // 0.99999° × 60 = 59.9994' and 0.9994' × 60 = 59.96", which rounds to 60 and carries:
            // 60' becomes 30°.
            DegreeDMSTrans.DegreeToDMS(29.99999, out d, out m, out s);

            Assert.Equal(new[] { 30.0, 0, 0 }, new[] { d, m, s });
        }

        /// <summary>
        /// CoordinateTrans's public methods show a WPF message box on failure, so Mono can't compile them:
        /// its transformation of points and envelopes is run directly, between the EPSG systems it names.
        /// </summary>
        private static Geometry Trans(int fromEpsg, int toEpsg, Geometry geometry)
        {
            // An empty WKT leaves the coordinate system unset until ImportFromEPSG fills it.
            var source = new OSGeo.OSR.SpatialReference(string.Empty);
            source.ImportFromEPSG(fromEpsg);
            var target = new OSGeo.OSR.SpatialReference(string.Empty);
            target.ImportFromEPSG(toEpsg);
            // TransGeometry is private and static, so it is fetched by reflection and invoked with
            // no instance.
            var transGeometry = typeof(CoordinateTrans).GetMethod("TransGeometry", BindingFlags.NonPublic | BindingFlags.Static);
            return (Geometry)transGeometry.Invoke(null, new object[] { new CoordinateTransformation(source, target), geometry });
        }

        [Fact]
        public void GaussKrugerZone39PutsItsCentralMeridianAtTheFalseEastingAndBack()
        {
            // Zone 39's central meridian is 3 × 39 = 117°, so longitude 117 lands exactly on the
            // false easting 39 × 10⁶ + 500000.
            var projected = (MapPoint)Trans(4326, 2363, new MapPoint(117, 30));

            Assert.Equal(39500000, projected.X, 3);
            Assert.Equal(3320115, projected.Y, 0);
            // An envelope whose corners are both the projected point is transformed back to that
            // single point.
            var back = (Envelope)Trans(2363, 4326, new Envelope(projected, projected));
            Assert.Equal(117, back.XMin, 6);
            Assert.Equal(30, back.YMax, 6);
        }
    }
}
