/*
 * Simple coordinate holders plus a static Lintu projection helper. GetTile scales longitude and
 * latitude by 100000 and converts them to Web Mercator metres. It then divides by the tile size at
 * the given level. GetTileBound runs the reverse path for a tile's lower and upper corners and
 * scales back to degrees. Tile sizes are EARTH_HALF_CIRCUM divided by 2^(level-1).
 */
using System;

namespace ExtendCtl.ArcGIS
{
  public class TilePoint
  {
    public double X;
    public double Y;

    public TilePoint(double lon, double lat)
    {
      X = lon;
      Y = lat;
    }
  }

  /// <summary>
  /// X and Y hold fractional tile coordinates as produced by TilePointToTile, despite the
  /// constructor's parameter names.
  /// </summary>
  public class Tile
  {
    public int Level;
    public double X;
    public double Y;

    public Tile(double lon, double lat, int level)
    {
      X = lon;
      Y = lat;
      Level = level;
    }
  }

  public class LonLat
  {
    public double Lon;
    public double Lat;

    public LonLat(double lon, double lat)
    {
      Lon = lon;
      Lat = lat;
    }
  }

  public class LonLatBounds
  {
    public LonLat PointX;
    public LonLat PointY;

    public LonLatBounds(LonLat pointX, LonLat pointY)
    {
      PointX = pointX;
      PointY = pointY;
    }
  }

  public class LingtuProjection
  {
    /// <summary>
    /// Half the equator length in metres for radius 6378137, that is π × 6378137.
    /// </summary>
    private const double EARTH_HALF_CIRCUM = 20037508.3427892;
    private const int EARTH_RADIUS = 6378137;
    private const int GRID_PIC_PELS = 256;

    private const double PI = Math.PI;

    /// <summary>
    /// Metres per pixel for indices 0 to 31: EARTH_HALF_CIRCUM / 2^(index-1) / 256. Index 0 gives
    /// about 156543.03 and index 1 about 78271.52.
    /// </summary>
    private static readonly double[] EachPelsNtu;

    static LingtuProjection()
    {
      if (EachPelsNtu != null)
        return;
      EachPelsNtu = new double[32];
      int index = 0;
      for (; index < EachPelsNtu.Length; index = index+1)
        EachPelsNtu[index] = EARTH_HALF_CIRCUM/Math.Pow(2.0, index - 1)/GRID_PIC_PELS;
    }

    public static double GetEachPelsNtu(int scale)
    {
      // scale must lie between 0 and 31, or array indexing throws.
      return EachPelsNtu[scale];
    }

    public static Tile GetTile(LonLat latLon, int level)
    {
      // Coordinates are scaled by 100000 because WGS84ToMercator expects degrees in that unit.
      TilePoint point = WGS84ToMercator(new TilePoint(latLon.Lon*100000.0, latLon.Lat*100000.0));
      return TilePointToTile(point, level);
    }

    public static LonLatBounds GetTileBound(Tile tile)
    {
      // The tile edge in metres: level 1 spans EARTH_HALF_CIRCUM, and each further level halves
      // it.
      double tileSize = EARTH_HALF_CIRCUM/Math.Pow(2.0, tile.Level - 1);
      // Casting to long drops the fractional metres before the inverse projection.
      TilePoint point1 = new TilePoint((long) (tile.X*tileSize), (long) (tile.Y*tileSize));
      TilePoint point2 = new TilePoint((long) ((tile.X + 1.0)*tileSize), (long) ((tile.Y + 1.0)*tileSize));
      point1 = MercatorToWGS84(point1);
      point2 = MercatorToWGS84(point2);
      // MercatorToWGS84 returns degrees × 100000, so the values are divided back into degrees
      // here.
      return new LonLatBounds(new LonLat(point1.X/100000.0, point1.Y/100000.0), new LonLat(point2.X/100000.0, point2.Y/100000.0));
    }

    private static TilePoint MercatorToWGS84(TilePoint point)
    {
      // Writes into and returns the same object it was given, so the caller's point is
      // overwritten.
      TilePoint tilePoint = point;
      // 111319.49079327358 is 20037508.342789244 / 180, the metres per degree at the equator.
      double mercatorYDegrees = point.Y/111319.49079327358;
      double lon = point.X/111319.49079327358;
      // The inverse Mercator latitude is 2·atan(e^y) − π/2, converted to degrees with 180/π =
      // 57.29577951308232.
      double lat = 57.29577951308232*(2.0*Math.Atan(Math.Exp(mercatorYDegrees*Math.PI/180.0)) - 1.5707963267948966);
      // Results are stored as rounded integers in degrees × 100000.
      tilePoint.Y = (int) Math.Round(lat*100000.0);
      tilePoint.X = (int) Math.Round(lon*100000.0);
      return tilePoint;
    }

    private static Tile TilePointToTile(TilePoint point, int level)
    {
      double tileSize = EARTH_HALF_CIRCUM/Math.Pow(2.0, level - 1);
      // Tile indices are left fractional; no flooring is done here.
      return new Tile(point.X/tileSize, point.Y/tileSize, level);
    }

    private static TilePoint WGS84ToMercator(TilePoint point)
    {
      // Also mutates the incoming object in place.
      TilePoint tilePoint = point;
      double lon = point.X/100000.0;
      double lat = point.Y/100000.0;
      double mercatorX = lon*20037508.342789244/180.0;
      // The forward Mercator formula ln(tan((90+lat)·π/360)) gives radians; dividing by π/180
      // turns it into degrees.
      double mercatorYDegrees = Math.Log(Math.Tan((90.0 + lat)*Math.PI/360.0))/0.017453292519943295;
      double mercatorY = mercatorYDegrees*20037508.342789244/180.0;
      // Results are rounded to whole metres.
      tilePoint.Y = (int) Math.Round(mercatorY);
      tilePoint.X = (int) Math.Round(mercatorX);
      return tilePoint;
    }
  }
}
