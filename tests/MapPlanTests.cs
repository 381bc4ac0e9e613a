/*
 * Saves an ArcGIS source with two layers through MGISMapAssist and reads it back with a new
 * assist. It then builds ArcGIS layers from the URLs it read. One URL points at a local
 * HttpListener that answers every request with a fixed service description; the other points at a
 * port nobody listens on. Each layer is initialized and waited on. The answered layer must take
 * its extent, spatial reference and tiling from the JSON, and the unanswered one must fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BELLETO.Model.Data;
using ESRI.ArcGIS.Client;
using Xunit;

namespace BELLETO.Tests
{
    /// <summary>
    /// The GIS map's sources. The map views, their binding helper and the map control (017) don't load under Mono: the
    /// map's layers are initialised as GISMapDataBindingHelper makes them from the saved source, as the map does when
    /// they are added to it.
    /// </summary>
    public class MapPlanTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own unique directory, which Dispose deletes together with
        /// its contents.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mapplan-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The service description as JSON: wkid 102100, a full extent whose xmax has a fractional
        /// part, and two levels of detail; the test compares these values exactly.
        /// </summary>
        private const string CityService =
            "{\"currentVersion\":10.1,\"spatialReference\":{\"wkid\":102100,\"latestWkid\":3857}," +
            "\"fullExtent\":{\"xmin\":12900000,\"ymin\":4800000,\"xmax\":13000000.5,\"ymax\":4900000,\"spatialReference\":{\"wkid\":102100}}," +
            "\"tileInfo\":{\"rows\":256,\"cols\":256,\"origin\":{\"x\":-20037508.342787,\"y\":20037508.342787},\"spatialReference\":{\"wkid\":102100}," +
            "\"lods\":[{\"level\":0,\"resolution\":156543.033928,\"scale\":591657527.591555},{\"level\":1,\"resolution\":78271.5169639999,\"scale\":295828763.795777}]}}";

        /// <summary>A web server on 127.0.0.1 answering every request with the text; stopped by disposing it.</summary>
        private static HttpListener Serve(string text, out string root)
        {
            // The prefix ends in "/", which HttpListener requires of every prefix.
            root = "http://127.0.0.1:" + Hosts.FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            // Requests are served on a pool thread so the test can go on; once the listener stops,
            // GetContext throws and the catch ends the loop.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        // The same body answers every URL, whatever path or query the layer asks
                        // for.
                        var body = Encoding.UTF8.GetBytes(text);
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            return listener;
        }

        /// <summary>Initialises a layer as the map does when it is added, until it tells that it is initialized.</summary>
        private static bool InitializeFailed(Layer layer)
        {
            bool failed = false;
            // The test expects Initialized for both outcomes, and that sets the event;
            // InitializationFailed only sets the flag. If no Initialized comes within 10 seconds,
            // the test fails.
            var done = new ManualResetEventSlim();
            layer.InitializationFailed += (sender, e) => failed = true;
            layer.Initialized += (sender, e) => done.Set();
            layer.Initialize();
            Assert.True(done.Wait(10000));
            return failed;
        }

        [Fact]
        public void AnArcGISSourcesLayersTakeTheServicesFullExtentAndTiling_AServiceThatDoesNotAnswerFailsItsLayer()
        {
            string root;
            using (var service = Serve(CityService, out root))
            {
                // The source as GISSourceConfigCtl saves it: one tiled layer of the service, one dynamic layer of none.
                var file = Path.Combine(_dir, "GISMap.xml");
                var gis = new MGISMapAssist(file);
                gis.GISMapM.GISMapSource.SourceType = GISMapSourceTypes.ArcGIS;
                gis.GISMapM.GISMapSource.ArcGISLayerList.Add(new MArcGISLayer { ObjName = "city", LayerType = ArcGISLayerTypes.Tiled, SourceUrl = root + "arcgis/rest/services/City/MapServer" });
                // This port is fetched free but nothing listens on it, so the dynamic layer's
                // request gets no answer.
                gis.GISMapM.GISMapSource.ArcGISLayerList.Add(new MArcGISLayer { ObjName = "roads", LayerType = ArcGISLayerTypes.Dynamic, SourceUrl = "http://127.0.0.1:" + Hosts.FreePort() + "/arcgis/rest/services/Roads/MapServer" });
                Assert.True(gis.SaveData());
                // A fresh assist reads the saved file, so the layer URLs come from disk and not
                // from the list built above.
                var layers = new MGISMapAssist(file).GISMapM.GISMapSource.ArcGISLayerList;
                var city = new ArcGISTiledMapServiceLayer { Url = layers[0].SourceUrl };
                var roads = new ArcGISDynamicMapServiceLayer { Url = layers[1].SourceUrl };

                Assert.False(InitializeFailed(city));
                Assert.True(InitializeFailed(roads));

                Assert.Null(city.InitializationFailure);
                Assert.Equal(102100, city.SpatialReference.WKID);
                Assert.Equal(102100, city.FullExtent.SpatialReference.WKID);
                // The extent matches the JSON's fullExtent numbers exactly, including the
                // fractional xmax.
                Assert.Equal(new[] { 12900000, 4800000, 13000000.5, 4900000 }, new[] { city.FullExtent.XMin, city.FullExtent.YMin, city.FullExtent.XMax, city.FullExtent.YMax });
                Assert.Equal(new[] { 156543.033928, 78271.5169639999 }, city.TileInfo.Lods.Select(l => l.Resolution));
                Assert.Equal(-20037508.342787, city.TileInfo.Origin.X);
                // GetTileUrl(level, row, column) appends /tile/level/row/column to the service
                // URL, so 1, 2, 3 gives ".../MapServer/tile/1/2/3".
                Assert.Equal(layers[0].SourceUrl + "/tile/1/2/3", city.GetTileUrl(1, 2, 3));
                Assert.NotNull(roads.InitializationFailure);
                // A layer that failed to initialize has no extent.
                Assert.Null(roads.FullExtent);
            }
        }
    }
}
