/*
 * Converts ArcGIS points and envelopes between WGS84 (EPSG 4326) and a projected system, using the
 * GDAL/OGR OSR bindings. Each public method builds a source and a target OSR spatial reference
 * from EPSG codes. It wraps them in a CoordinateTransformation and passes that to TransGeometry,
 * which handles only MapPoint and Envelope. On any exception a message box shows the error and the
 * input geometry is returned unchanged.
 */
using System;
using ESRI.ArcGIS.Client.Geometry;
using OSGeo.OSR;
using System.Windows;

namespace ExtendCtl.ArcGIS.Common
{
  /// <summary>
  /// 使用osr_Csharp专门做CGCS2000坐标转换
  /// </summary>
  public class CoordinateTrans
  {
    /// <summary>
    /// 地理-》投影
    /// </summary>
    /// <param name="geometry"></param>
    /// <returns></returns>
    public static Geometry FromGeographic(Geometry geometry)
    {
      try
      {
        var l_Gcs = new OSGeo.OSR.SpatialReference(string.Empty);
        l_Gcs.ImportFromEPSG(4326);
        var l_Pcs = new OSGeo.OSR.SpatialReference(string.Empty);
        // The projected side is taken from the input geometry's own WKID. Esri's Web Mercator
        // codes 102100 and 102113 are mapped to EPSG 3857 so that ImportFromEPSG receives an EPSG
        // code.
        switch (geometry.SpatialReference.WKID)
        {
          case 102100:
          case 102113:
          case 3857:
            l_Pcs.ImportFromEPSG(3857);
            break;
          default:
            l_Pcs.ImportFromEPSG(geometry.SpatialReference.WKID);
            break;
        }
        var l_CT = new CoordinateTransformation(l_Gcs, l_Pcs);
        Geometry l_TransGeometry = TransGeometry(l_CT, geometry);
        // TransGeometry builds new geometries without a spatial reference, so it is attached here.
        // For a type other than point or envelope the result is null, this assignment throws, and
        // the catch returns the input.
        l_TransGeometry.SpatialReference = new ESRI.ArcGIS.Client.Geometry.SpatialReference(geometry.SpatialReference.WKID);
        return l_TransGeometry;
      }
      catch (Exception e)
      {
        // The caller gets the untransformed input back, so a failed conversion cannot be told
        // apart from a successful one by the return value.
        MessageBox.Show("转换异常：" + e.Message);
        return geometry;
      }
    }

    /// <summary>
    /// 投影-》地理
    /// </summary>
    /// <param name="geometry"></param>
    /// <returns></returns>
    public static Geometry ToGeographic(Geometry geometry)
    {
      try
      {
        var l_Pcs = new OSGeo.OSR.SpatialReference(string.Empty);
        switch (geometry.SpatialReference.WKID)
        {
          case 102100:
          case 102113:
          case 3857:
            l_Pcs.ImportFromEPSG(3857);
            break;
          default:
            l_Pcs.ImportFromEPSG(geometry.SpatialReference.WKID);
            break;
        }
        var l_Gcs = new OSGeo.OSR.SpatialReference(string.Empty);
        l_Gcs.ImportFromEPSG(4326);
        var l_CT = new CoordinateTransformation(l_Pcs, l_Gcs);
        Geometry l_TransGeometry = TransGeometry(l_CT, geometry);
        // The result is always tagged as WGS84 (4326), whatever projected system it came from.
        l_TransGeometry.SpatialReference = new ESRI.ArcGIS.Client.Geometry.SpatialReference(4326);
        return l_TransGeometry;
      }
      catch (Exception e)
      {
        MessageBox.Show("转换异常：" + e.Message);
        return geometry;
      }
    }

    /// <summary>
    /// 转换几何体（点或矩形）
    /// </summary>
    /// <param name="transformation"></param>
    /// <param name="geometry"></param>
    /// <returns></returns>
    private static Geometry TransGeometry(CoordinateTransformation transformation, Geometry geometry)
    {
      // Stays null for any geometry that is neither a MapPoint nor an Envelope.
      Geometry l_Geometry = null;
      if (geometry is MapPoint)
      {
        var l_Point1 = (MapPoint)geometry;
        // The third element is a zero z value. TransformPoint writes the converted x and y back
        // into this array in place.
        double[] l_Pnts1 = { l_Point1.X, l_Point1.Y, 0.0 };
        transformation.TransformPoint(l_Pnts1);
        var l_Point2 = new MapPoint(l_Pnts1[0], l_Pnts1[1]);
        l_Geometry = l_Point2;
      }
      else if (geometry is Envelope)
      {
        var l_Pinter = (Envelope)geometry;
        // Only the two corners are transformed, so the new envelope spans the converted min and
        // max corners rather than the projected outline of the original box.
        double[] l_Points1 = { l_Pinter.XMin, l_Pinter.YMin, 0.0 };
        transformation.TransformPoint(l_Points1);
        double[] l_Points2 = { l_Pinter.XMax, l_Pinter.YMax, 0.0 };
        transformation.TransformPoint(l_Points2);
        var l_Pinter1 = new Envelope(l_Points1[0], l_Points1[1], l_Points2[0], l_Points2[1]);
        l_Geometry = l_Pinter1;
      }
      return l_Geometry;
    }
  }
}
