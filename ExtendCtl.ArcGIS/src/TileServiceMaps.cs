/*
 * Preset tile service definitions for geographic grids measured in degrees per pixel. Each private
 * static property builds a new ExtendTileMapData. GetMapData finds the property by reflection from
 * the enum name plus "Layer" and stamps MapType. It then fills in a whole-world 4326 extent and a
 * top-left origin of (-180, 90) where either is unset. ExtendTileMapData is the plain field bag
 * that ExtendTileMapServiceLayer reads.
 */
using System.Reflection;
using ESRI.ArcGIS.Client.Geometry;

namespace ExtendCtl.ArcGIS
{
  /// <summary>
  /// 百度，MapBar,谷歌，高德的地图支持的txt层级，默认是根据视频推断，可能不准确，需要自己确认。
  /// </summary>
  public static class GCSWGS84Maps
  {
     /// <summary>
     /// At 0.087890625 degrees per pixel, one 256-pixel tile spans 22.5 degrees. There is no server
     /// range, so the generic builder passes {0} level, {1} row and {2} col.
     /// </summary>
     private static ExtendTileMapData ALiYunLayer
     {
       get
       {
         return new ExtendTileMapData
         {
           BaseResolution = 0.087890625,
           LevelCount = 15,
           LevelOffset = 3,
           UrlFormat = "http://img.ditu.aliyun.com/get_png?v=v6&x={2}&y={1}&z={0}",
           WebSiteUrl = "http://ditu.aliyun.com",
         };
       }
     }

     /// <summary>
     /// Read by the Baidu builder as {0} server 1–7, {1} level, {2} y, {3} x.
     /// </summary>
     private static ExtendTileMapData BaiduLayer
     {
       get
       {
         return new ExtendTileMapData
         {
           BaseResolution = 0.3515625,
           LevelCount = 16,
           LevelOffset = 1,
           UrlFormat = "http://q{0}.baidu.com/it/u=x={3};y={2};z={1};v=015;type=web&fm=44",
           ServerBeginNum = 1,
           ServerEndNum = 8,
           WebSiteUrl = "http://map.baidu.com/",
         };
       }
     }

    /// <summary>
    /// UrlFormat is only the host; the Lintu builder appends the level, directory and tile id. The
    /// extent covers longitude 0–180 and latitude 0–85.
    /// </summary>
    private static ExtendTileMapData LintuLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 0.087890625,
          LevelCount = 15,
          LevelOffset = 4,
          UrlFormat = "http://cache8.51ditu.com",
          WebSiteUrl = "http://www.51ditu.com/",
          Extent = new Envelope(0, 0, 180, 85) { SpatialReference = new SpatialReference(4326) },
          Origin = new MapPoint(0, 180) { SpatialReference = new SpatialReference(4326) }
        };
      }
    }

    /// <summary>
    /// ServerBeginNum keeps its default 0, so with end 7 the {0} server slot gets 0 to 6.
    /// </summary>
    private static ExtendTileMapData WorldCVALayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 0.17578125,
          LevelCount = 17,
          LevelOffset = 2,
          UrlFormat = "http://t{0}.tianditu.cn/cva_c/wmts?SERVICE=WMTS&REQUEST=GetTile&VERSION=1.0.0&LAYER=cva&STYLE=default&TILEMATRIXSET=c&TILEMATRIX={1}&TILEROW={2}&TILECOL={3}&FORMAT=tiles",
          ServerEndNum = 7,
          WebSiteUrl = "http://www.tianditu.cn",
        };
      }
    }

    private static ExtendTileMapData WorldVECLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 0.17578125,
          LevelCount = 17,
          LevelOffset = 2,
          UrlFormat = "http://t{0}.tianditu.cn/vec_c/wmts?SERVICE=WMTS&REQUEST=GetTile&VERSION=1.0.0&LAYER=vec&STYLE=default&TILEMATRIXSET=c&TILEMATRIX={1}&TILEROW={2}&TILECOL={3}&FORMAT=tiles",
          ServerEndNum = 7,
          WebSiteUrl = "http://www.tianditu.cn",
        };
      }
    }

    /// <summary>
    /// A value with no matching property returns null. Each call builds a new object, so changes to
    /// the result reach no other caller.
    /// </summary>
    public static ExtendTileMapData GetMapData(GCSWGS84Types mapType)
    {
      var field = mapType.ToString() + "Layer";
      PropertyInfo li_Property = typeof(GCSWGS84Maps).GetProperty(field, BindingFlags.Static | BindingFlags.NonPublic);
      if (li_Property != null)
      {
        var layerdata = (ExtendTileMapData)li_Property.GetValue(null, null);
        layerdata.MapType = (int)mapType;
        if (layerdata.Extent == null) layerdata.Extent = new Envelope(-180, -90, 180, 90) { SpatialReference = new SpatialReference(4326) };

        if (layerdata.Origin == null) layerdata.Origin = new MapPoint(-180, 90) { SpatialReference = new SpatialReference(4326) };

        return layerdata;
      }

      return null;
    }
  }

  ///这个类主要是用于说明WGS84、WebMercator下需要的信息
  public class ExtendTileMapData
  {
    /// <summary>
    ///每个像素的分辨率 设置规则：每层除2。
    /// 计算规则：固定大小分成2^n次方个像素，然后除以块的大小。
    /// 例如：（79CM）分成2^19次方个像素，除以256。
    /// </summary>
    public double BaseResolution = -1;

    /// <summary>
    /// Its envelope becomes the layer's full extent, and its spatial reference becomes the layer's.
    /// </summary>
    public Envelope Extent;

    /// <summary>
    ///层级数量，请参考TXT
    /// </summary>
    public int LevelCount = -1;

    /// <summary>
    ///层级偏移，请参考TXT
    /// </summary>
    public int LevelOffset = -1;

    /// <summary>
    /// Holds the int value of a GCSWGS84Types or WGS84WebMercatorTypes member, and GetTileUrl
    /// compares it against both enums.
    /// </summary>
    public int MapType;

    /// <summary>
    /// The top-left corner of the tile grid, copied into TileInfo.Origin.
    /// </summary>
    public MapPoint Origin;

    public int ServerBeginNum = 0;

    /// <summary>
    /// The upper bound is exclusive. A value of -1, or one not above ServerBeginNum, means the
    /// generic builder omits the server argument.
    /// </summary>
    public int ServerEndNum = -1;
    /// <summary>
    /// Placeholder meaning depends on the builder that GetTileUrl picks for MapType.
    /// </summary>
    public string UrlFormat;

    /// <summary>
    /// 设置相应网站的WebSsite，ExtendTileMapServiceLayer内部根据这个SITE验证下载是否失败。
    /// </summary>
    public string WebSiteUrl;
  }
}
