/*
 * Routes conversions between geographic and projected coordinates by WKID. 4326 and 4490 return
 * the input unchanged, the Web Mercator codes use the ArcGIS client WebMercator, and every other
 * WKID goes to CoordinateTrans. CoordinateTrans picks the projected system from the geometry's own
 * WKID, not from changewkit.
 */
using System;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;

namespace ExtendCtl.ArcGIS
{
  /// <summary>
  /// 投影转换类
  /// </summary>
  public class WebMercatorHepler
  {
    private static WebMercator _webMercator;
    public static WebMercator WebMercator
    {
      // Created on first use and reused after that.
      get { return _webMercator ?? (_webMercator = new WebMercator()); }
    }

    public static Geometry FromGeographic(int changewkit, Geometry geometry)
    {
      try {
        switch (changewkit)
        {
          case 4326:
          case 4490:
           return geometry;
          case 3857:
          case 102100:
          case 102113:
            return WebMercator.FromGeographic(geometry);
          // These codes share the default branch's call; changewkit itself is not passed on.
          case 2354:
          case 2363:
          case 4214:
            return ExtendCtl.ArcGIS.Common.CoordinateTrans.FromGeographic(geometry);
          default:
            return ExtendCtl.ArcGIS.Common.CoordinateTrans.FromGeographic(geometry);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public static Geometry ToGeographic(int changewkit,  Geometry geometry)
    {
      switch (changewkit)
      {
        case 4326:
        case 4490:
          return geometry;
        case 3857:
        case 102100:
        case 102113:
          return WebMercator.ToGeographic(geometry);
        case 2354:
        case 2363:
        case 4214:
          return ExtendCtl.ArcGIS.Common.CoordinateTrans.ToGeographic(geometry);
        default:
          return ExtendCtl.ArcGIS.Common.CoordinateTrans.ToGeographic(geometry);
      }
    }
  }
}
