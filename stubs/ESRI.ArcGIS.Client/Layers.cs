// Stand-in for the layers of ESRI.ArcGIS.Client (ArcGIS API for WPF): Layer and its tiled and dynamic
// map-service kinds. A tiled layer works out which tiles cover a map extent and asks the subclass's
// GetTileUrl for each; the ArcGIS REST layers read their service's description (Url?f=json) and end
// their initialisation with its full extent and spatial reference (a tiled one also its tiling scheme),
// or with the failure when the service doesn't answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client
{
    public abstract class Layer : DependencyObject
    {
        public string ID { get; set; }

        public Envelope FullExtent { get; set; }

        public SpatialReference SpatialReference { get; set; }

        public Exception InitializationFailure { get; protected internal set; }

        public bool IsInitialized { get; private set; }

        // Held as a DependencyObject so that a layer loads where WPF's presentation assemblies are missing
        // (the tests under Mono run the project's layers without a map).
        private DependencyObject _map;

        /// <summary>The map whose Layers hold this layer.</summary>
        public Map Map
        {
            get { return (Map)_map; }
            internal set { _map = value; }
        }

        public event EventHandler<EventArgs> Initialized;

        public event EventHandler<EventArgs> InitializationFailed;

        /// <summary>Marks the layer initialized: tells first whether it failed, then that it is initialized.</summary>
        public virtual void Initialize()
        {
            IsInitialized = true;
            if (InitializationFailure != null && InitializationFailed != null)
            {
                InitializationFailed(this, EventArgs.Empty);
            }
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
        }

        /// <summary>Redraws the layer on its map.</summary>
        public virtual void Refresh()
        {
            if (Map != null)
            {
                Map.InvalidateVisual();
            }
        }
    }

    public class Lod
    {
        public double Resolution { get; set; }
    }

    public class TileInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public MapPoint Origin { get; set; }

        public Lod[] Lods { get; set; }

        public SpatialReference SpatialReference { get; set; }
    }

    public abstract class TiledLayer : Layer
    {
        public TileInfo TileInfo { get; set; }
    }

    public abstract class TiledMapServiceLayer : TiledLayer
    {
        public abstract string GetTileUrl(int level, int row, int col);

        /// <summary>
        /// The tiles of the level nearest to the resolution (map units per pixel) that cover the extent:
        /// each tile's URL and its rectangle in map units.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, Rect>> GetTiles(Envelope extent, double resolution)
        {
            if (TileInfo == null || TileInfo.Origin == null || TileInfo.Lods == null || TileInfo.Lods.Length == 0)
            {
                yield break;
            }
            int level = 0;
            for (int i = 1; i < TileInfo.Lods.Length; i++)
            {
                if (Math.Abs(TileInfo.Lods[i].Resolution - resolution) < Math.Abs(TileInfo.Lods[level].Resolution - resolution))
                {
                    level = i;
                }
            }
            var origin = TileInfo.Origin;
            double tileWidth = TileInfo.Lods[level].Resolution * TileInfo.Width;
            double tileHeight = TileInfo.Lods[level].Resolution * TileInfo.Height;
            int colMin = Math.Max(0, (int)Math.Floor((extent.XMin - origin.X) / tileWidth));
            int colMax = (int)Math.Floor((extent.XMax - origin.X) / tileWidth);
            int rowMin = Math.Max(0, (int)Math.Floor((origin.Y - extent.YMax) / tileHeight));
            int rowMax = (int)Math.Floor((origin.Y - extent.YMin) / tileHeight);
            for (int row = rowMin; row <= rowMax; row++)
            {
                for (int col = colMin; col <= colMax; col++)
                {
                    var url = GetTileUrl(level, row, col);
                    if (url != null)
                    {
                        var rect = new Rect(origin.X + col * tileWidth, origin.Y - (row + 1) * tileHeight, tileWidth, tileHeight);
                        yield return new KeyValuePair<string, Rect>(url, rect);
                    }
                }
            }
        }
    }

    /// <summary>An ArcGIS Server tiled map service: its tiles by the tiling scheme of its description.</summary>
    public class ArcGISTiledMapServiceLayer : TiledMapServiceLayer
    {
        public string Url { get; set; }

        public override string GetTileUrl(int level, int row, int col)
        {
            return string.Format("{0}/tile/{1}/{2}/{3}", Url, level, row, col);
        }

        public override void Initialize()
        {
            MapService.Read(this, Url, ReadTileInfo, base.Initialize);
        }

        private void ReadTileInfo(IDictionary<string, object> service)
        {
            var tiling = service.ContainsKey("tileInfo") ? (IDictionary<string, object>)service["tileInfo"] : null;
            if (tiling == null)
            {
                return;
            }
            var origin = (IDictionary<string, object>)tiling["origin"];
            TileInfo = new TileInfo
            {
                Width = (int)MapService.Number(tiling["cols"]),
                Height = (int)MapService.Number(tiling["rows"]),
                Origin = new MapPoint(MapService.Number(origin["x"]), MapService.Number(origin["y"]), SpatialReference),
                Lods = ((object[])tiling["lods"]).Select(lod => new Lod { Resolution = MapService.Number(((IDictionary<string, object>)lod)["resolution"]) }).ToArray(),
                SpatialReference = SpatialReference
            };
        }
    }

    /// <summary>An ArcGIS Server dynamic map service; the stand-in draws no image for it.</summary>
    public class ArcGISDynamicMapServiceLayer : Layer
    {
        public string Url { get; set; }

        public override void Initialize()
        {
            MapService.Read(this, Url, service => { }, base.Initialize);
        }
    }

    /// <summary>The description an ArcGIS Server map service gives at Url?f=json, read as a layer initialises.</summary>
    internal static class MapService
    {
        /// <summary>
        /// Asks the service for its description (the answer comes on the caller's synchronisation context,
        /// the map's thread), sets the layer's full extent and spatial reference from it and lets the layer
        /// read the rest, or sets the failure; then ends the initialisation.
        /// </summary>
        public static void Read(Layer layer, string url, Action<IDictionary<string, object>> readRest, Action initialized)
        {
            var client = new WebClient { Encoding = Encoding.UTF8 };
            client.DownloadStringCompleted += (sender, e) =>
            {
                client.Dispose();
                try
                {
                    if (e.Error != null)
                    {
                        throw e.Error;
                    }
                    var service = (IDictionary<string, object>)new JavaScriptSerializer().DeserializeObject(e.Result);
                    if (service.ContainsKey("error"))
                    {
                        throw new WebException((string)((IDictionary<string, object>)service["error"])["message"]);
                    }
                    var extent = (IDictionary<string, object>)service["fullExtent"];
                    layer.SpatialReference = Reference(service.ContainsKey("spatialReference") ? service["spatialReference"] : extent["spatialReference"]);
                    layer.FullExtent = new Envelope(Number(extent["xmin"]), Number(extent["ymin"]), Number(extent["xmax"]), Number(extent["ymax"]))
                    {
                        SpatialReference = extent.ContainsKey("spatialReference") ? Reference(extent["spatialReference"]) : layer.SpatialReference
                    };
                    readRest(service);
                }
                catch (Exception ex)
                {
                    layer.InitializationFailure = ex;
                }
                initialized();
            };
            try
            {
                client.DownloadStringAsync(new Uri(url + "?f=json"));
            }
            catch (Exception ex)
            {
                client.Dispose();
                layer.InitializationFailure = ex;
                initialized();
            }
        }

        public static double Number(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static SpatialReference Reference(object value)
        {
            var reference = (IDictionary<string, object>)value;
            return new SpatialReference((int)Number(reference["wkid"]));
        }
    }
}
