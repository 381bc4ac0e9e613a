/*
 * Preset tile service definitions for Web Mercator (102100) grids measured in metres per pixel.
 * This is the same pattern as the geographic presets: private static properties build new
 * ExtendTileMapData, and GetMapData finds one by enum name plus "Layer". GetMapData fills in the
 * full ±20037508.342787 square and its top-left origin where unset. Each service's base resolution
 * is the whole-world value 156543.033928 halved once per step of LevelOffset.
 */
using System.Reflection;
using ESRI.ArcGIS.Client.Geometry;

namespace ExtendCtl.ArcGIS
{
  /// <summary>
  /// 百度，MapBar,谷歌，高德的地图支持的txt层级，默认是根据视频推断，可能不准确，需要自己确认。
  /// </summary>
  public static class WGS84WebMercatorMaps
  {
    /// <summary>
    /// 78271.516964 is 156543.033928 / 2, matching LevelOffset 1. Servers 1 to 3 go into {0}.
    /// </summary>
    private static ExtendTileMapData AMapLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 78271.516964,
          LevelCount = 16,
          LevelOffset = 1,
          UrlFormat = "http://webrd0{0}.is.autonavi.com/appmaptile?x={3}&y={2}&z={1}&lang=zh_cn&size=1&scale=1&style=7",
          ServerBeginNum = 1,
          ServerEndNum = 4,
          WebSiteUrl = "http://www.amap.com/",
        };
      }
    }

    /// <summary>
    /// 156543.033928 × 256 is about 40075017 m, so one tile covers the whole Mercator width at
    /// level 0; servers 0 to 2 fill {0}.
    /// </summary>
    private static ExtendTileMapData GoogleLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 156543.033928,
          LevelCount = 20,
          LevelOffset = 0,
          UrlFormat = "http://mt{0}.google.cn/vt/lyrs=m@213000000&hl=zh-CN&gl=CN&src=app&x={3}&y={2}&z={1}&s=",
          ServerEndNum = 3,
          WebSiteUrl = "http://ditu.google.cn/",
        };
      }
    }

    private static ExtendTileMapData LintuLayer
    {
      get
      {
        SpatialReference sourceReference = new SpatialReference(4326);
        SpatialReference destReference = new SpatialReference(102100);
        var wkid = destReference.WKID;
        Envelope wgs84Envelope = new Envelope(0, 0, 180, 85) { SpatialReference = sourceReference };
        // The geographic box from longitude 0–180 and latitude 0–85 is projected through
        // WebMercatorHepler with WKID 102100, which routes it to the ArcGIS WebMercator class.
        var extent = (Envelope)WebMercatorHepler.FromGeographic(wkid,wgs84Envelope);
        var origin = new MapPoint(0, 20037508.342787) { SpatialReference = destReference };
        return new ExtendTileMapData
        {
          BaseResolution = 9783.9396205,
          LevelCount = 13,
          LevelOffset = 4,
          UrlFormat = "http://cache8.51ditu.com",
          WebSiteUrl = "http://www.51ditu.com/",
          Extent = extent,
          Origin = origin
        };
      }
    }

    /// <summary>
    /// 39135.758482 is 156543.033928 / 4, matching LevelOffset 2.
    /// </summary>
    private static ExtendTileMapData WorldCVALayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 39135.758482,
          LevelCount = 17,
          LevelOffset = 2,
          UrlFormat = "http://tile{0}.tianditu.com/DataServer?T=cva_c&X={3}&Y={2}&L={1}",
          ServerEndNum = 7,
          WebSiteUrl = "http://www.tianditu.com",
        };
      }
    }

    private static ExtendTileMapData WorldVECLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 39135.758482,
          LevelCount = 17,
          LevelOffset = 2,
          UrlFormat = "http://tile{0}.tianditu.com/DataServer?T=vec_c&X={3}&Y={2}&L={1}",
          ServerEndNum = 7,
          WebSiteUrl = "http://www.tianditu.com",
        };
      }
    }

    /// <summary>
    /// 19567.879241 is 156543.033928 / 8, matching LevelOffset 3. There is no server range, so the
    /// format receives {0} level, {1} row, {2} col.
    /// </summary>
    private static ExtendTileMapData YahooLayer
    {
      get
      {
        return new ExtendTileMapData
        {
          BaseResolution = 19567.879241,
          LevelCount = 15,
          LevelOffset = 3,
          UrlFormat = "http://img.ditu.aliyun.com/get_png?v=v6&x={2}&y={1}&z={0}",
          WebSiteUrl = "http://ditu.yahoo.cn/",
        };
      }
    }

    /// <summary>
    /// Returns null when no property matches the enum name, and a new object otherwise.
    /// </summary>
    public static ExtendTileMapData GetMapData(WGS84WebMercatorTypes mapType)
    {
      var field = mapType.ToString() + "Layer";
      PropertyInfo li_Property = typeof(WGS84WebMercatorMaps).GetProperty(field,
                                                                     BindingFlags.Static | BindingFlags.NonPublic);
      if (li_Property != null)
      {
        var layerdata = (ExtendTileMapData)li_Property.GetValue(null, null);
        layerdata.MapType = (int)mapType;
        if (layerdata.Extent == null)
          layerdata.Extent = new Envelope(-20037508.342787, -20037508.342787, 20037508.342787, 20037508.342787)
          {
            SpatialReference = new SpatialReference(102100)
          };

        if (layerdata.Origin == null)
          layerdata.Origin = new MapPoint(-20037508.342787, 20037508.342787)
          {
            SpatialReference = new SpatialReference(102100)
          };

        return layerdata;
      }

      return null;
    }
  }
}
