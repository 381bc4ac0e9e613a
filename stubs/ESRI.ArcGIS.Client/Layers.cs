// Stand-in for the layers of ESRI.ArcGIS.Client (ArcGIS API for WPF): Layer and its tiled and dynamic
// map-service kinds. A tiled layer works out which tiles cover a map extent and asks the subclass's
// GetTileUrl for each; the ArcGIS REST layers only hold their service Url.
using System;
using System.Collections.Generic;
using System.Windows;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client
{
    public abstract class Layer : DependencyObject
    {
        public string ID { get; set; }

        public Envelope FullExtent { get; set; }

        public SpatialReference SpatialReference { get; set; }

        public Exception InitializationFailure { get; protected set; }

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

        /// <summary>Marks the layer initialized and tells whether it failed.</summary>
        public virtual void Initialize()
        {
            IsInitialized = true;
            var handler = InitializationFailure == null ? Initialized : InitializationFailed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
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

    /// <summary>An ArcGIS Server tiled map service; the stand-in reads no service description, so it shows no tiles.</summary>
    public class ArcGISTiledMapServiceLayer : TiledMapServiceLayer
    {
        public string Url { get; set; }

        public override string GetTileUrl(int level, int row, int col)
        {
            return string.Format("{0}/tile/{1}/{2}/{3}", Url, level, row, col);
        }
    }

    /// <summary>An ArcGIS Server dynamic map service; the stand-in draws nothing for it.</summary>
    public class ArcGISDynamicMapServiceLayer : Layer
    {
        public string Url { get; set; }
    }
}
