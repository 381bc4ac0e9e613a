/*
 * A tiled ArcGIS layer whose tile grid and tile URLs come from an ExtendTileMapData object.
 * Initialize, or a change to MapData after initialization, calls InitalLayer. InitalLayer
 * validates the data and runs TestUrl in the background to check that WebSiteUrl can be reached.
 * TestUrl records a UrlFailedException when the site cannot be reached and always posts InitInvoke
 * to the UI dispatcher. InitInvoke builds a 256-pixel TileInfo whose resolution halves at each
 * level, then sets the map extent and initializes or refreshes the layer. GetTileUrl chooses a
 * Baidu, Lintu or generic URL builder by MapType.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ExtendCtl.ArcGIS
{
  public class ExtendTileMapServiceLayer : TiledMapServiceLayer
  {
    /// <summary>
    /// Changing MapData rebuilds the layer only after it is initialized; before that, Initialize
    /// does the first build.
    /// </summary>
    public static readonly DependencyProperty MapDataProperty =
   DependencyProperty.Register("MapData", typeof(ExtendTileMapData), typeof(ExtendTileMapServiceLayer),
                      new PropertyMetadata(null, OnPropertyChanged));

    public ExtendTileMapData MapData
    {
      get { return (ExtendTileMapData)GetValue(MapDataProperty); }
      set { SetValue(MapDataProperty, value); }
    }

    /// <summary>
    /// Supplies a random server number for the server slot of the URL format.
    /// </summary>
    private readonly Random _random = new Random();
    /// <summary>
    /// 请求瓦片信息的URL
    /// </summary>
    /// <param name="level">层级</param>
    /// <param name="row">row(纵向坐标，0开始)</param>
    /// <param name="col">col(横向坐标，0开始)</param>
    /// <returns></returns>
    public override string GetTileUrl(int level, int row, int col)
    {
      // MapData must be non-null here; with no format, no tile is requested.
      if (string.IsNullOrEmpty(MapData.UrlFormat))
      {
        return null;
      }
      if (MapData.MapType == (Int32)GCSWGS84Types.Baidu)
      {
        return CreateBaiduUrl(level, row, col);
      }
      // Both the geographic and the Web Mercator Lintu entries share one URL builder.
      if (MapData.MapType == (Int32)GCSWGS84Types.Lintu ||
          MapData.MapType == (Int32)WGS84WebMercatorTypes.Lintu)
      {
        return CreateLintuUrl(level, row, col);
      }
      return CreateNormalUrl(level, row, col);
    }

    public override void Initialize()
    {
      InitalLayer();
    }

    /// <summary>
    /// 回调函数
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var layer = d as ExtendTileMapServiceLayer;
      if (layer != null && layer.IsInitialized)
      {
        layer.InitalLayer();
      }
    }

    /// <summary>
    /// 创建百度瓦片的URL
    /// </summary>
    /// <param name="level"></param>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <returns></returns>
    private string CreateBaiduUrl(int level, int row, int col)
    {
      // The level offset is applied only to the level written into the URL; the grid arithmetic
      // uses the raw level. Example at level 2: halfNumber is 4 and numberMinusOne is 3. Col 5,
      // row 1 gives x 1 and y 1, while col 2, row 5 gives x -2 and y -2.
      int levelAdd = level + MapData.LevelOffset;
      int halfNumber = (int)Math.Pow(2, level);
      int numberMinusOne = halfNumber - 1;

      int numberX = col - halfNumber;
      int numberY = -row + numberMinusOne;

      // Negative indices are written with an "M" prefix instead of a minus sign, so -2 becomes
      // "M2".
      string resultX = numberX < 0 ? "M" + (-numberX) : numberX.ToString();
      string resultY = numberY < 0 ? "M" + (-numberY) : numberY.ToString();
      // Arguments map to {0} server, {1} level, {2} y, {3} x. Random.Next excludes its upper
      // bound, so begin 1 and end 8 yields servers 1 to 7.
      return string.Format(MapData.UrlFormat, _random.Next(MapData.ServerBeginNum, MapData.ServerEndNum), levelAdd, resultY, resultX);
    }

    /// <summary>
    /// 创建图吧瓦片的URL
    /// </summary>
    /// <param name="level"></param>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <returns></returns>
    private string CreateLintuUrl(int level, int row, int col)
    {
      level = level + MapData.LevelOffset;
      // There are 2^(level-1) tiles per axis, and tileY flips the row so that rows count upward
      // from the bottom.
      int max = (int)Math.Pow(2, level - 1);

      int tileX = col;
      int tileY = max - row - 1;

      // The number of directory segments is ceil((level-5)/4). Level 9 gives 1, level 10 gives 2,
      // and levels up to 5 give 0; level 1 computes -1 and is clamped to 0.
      int xyCount = (int)Math.Ceiling((level - 5f) / 4f);
      if (xyCount < 0)
      {
        xyCount = 0;
      }

      int xLast = 0;
      int yLast = 0;
      int xyDiffLast = 0;
      var sb = new System.Text.StringBuilder();

      sb.Append(MapData.UrlFormat);
      sb.Append("/");
      sb.Append(level);
      sb.Append("/");

      for (int i = 0; i < xyCount; i++)
      {
        // Shift binds looser than multiply, so this is 1 << (4*(xyCount-i)). With xyCount 2 it
        // gives 256 and then 16.
        int xyDiff = 1 << 4 * (xyCount - i);
        // Each segment indexes within the block chosen by the previous segment. Example with tileX
        // 300 and xyCount 2: the first segment is 300/256 = 1, the second is (300-256)/16 = 2.
        int xC = (tileX - xLast * xyDiffLast) / xyDiff;
        int yC = (tileY - yLast * xyDiffLast) / xyDiff;

        // Values up to 9 are zero-padded to two digits, so 2 is written as "02".
        if (xC <= 9)
        {
          sb.Append("0");
        }

        sb.Append(xC);

        if (yC <= 9)
        {
          sb.Append("0");
        }

        sb.Append(yC);
        sb.Append("/");

        xLast = xC;
        yLast = yC;
        xyDiffLast = xyDiff;
      }

      // Packs tileX into the low 20 bits, tileY into the next 20 (times 2^20), and the level from
      // bit 40 (2^40 = 1099511627776). Example: x 3, y 2, level 9 gives 3 + 2*1048576 + 9*2^40.
      long tileId = (tileX & 0xFFFFF) + ((tileY & 0xFFFFF) * 0x100000L) + ((level & 0xFF) * 1099511627776);

      sb.Append(tileId);
      sb.Append(".png");

      return sb.ToString();
    }

    /// <summary>
    /// 创建常规瓦片URL
    /// </summary>
    /// <param name="level"></param>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <returns></returns>
    private string CreateNormalUrl(int level, int row, int col)
    {
      var li_Url = MapData.UrlFormat;
      level += MapData.LevelOffset;
      // With no valid server range (end negative or not above begin) the format gets {0} level,
      // {1} row, {2} col. Otherwise a random server goes into {0} and the others shift up by one.
      var li_Result = MapData.ServerEndNum < 0 || MapData.ServerEndNum <= MapData.ServerBeginNum
                        ? string.Format(li_Url, level, row, col)
                        : string.Format(li_Url, _random.Next(MapData.ServerBeginNum, MapData.ServerEndNum), level, row, col);
      return li_Result;
    }

    /// <summary>
    /// 初始化显示
    /// </summary>
    private void InitInvoke()
    {
      // After TestUrl recorded a failure, building the tile grid is skipped and the call goes
      // straight to base.Initialize.
      if (InitializationFailure != null)
      {
        base.Initialize();
        return;
      }
      FullExtent = MapData.Extent;
      SpatialReference = MapData.Extent.SpatialReference;
      var resolution = MapData.BaseResolution;
      // The resolutions halve per level. Example: base 0.3515625 gives 0.17578125 at level 1 and
      // 0.087890625 at level 2.
      TileInfo = new TileInfo
      {
        Height = 256,
        Width = 256,
        Origin = MapData.Origin,
        Lods = new Lod[MapData.LevelCount]
      };
      for (int i = 0; i < MapData.LevelCount; i++)
      {
        TileInfo.Lods[i] = new Lod { Resolution = resolution };
        resolution /= 2;
      }

      // Without a map only the tile grid is built; the extent and initialization steps are
      // skipped.
      if (Map == null)
        return;
      Map.Extent = MapData.Extent;
      // The first build initializes the base layer; later builds, triggered by a MapData change,
      // refresh it instead.
      if (IsInitialized)
        Refresh();
      else
        base.Initialize();

      // The map background is cleared only when the map and the layer share a WKID.
      if (Map.SpatialReference.WKID == SpatialReference.WKID)
        Map.Background = Brushes.Transparent;
    }

    /// <summary>
    ///初始化图层
    /// </summary>
    private void InitalLayer()
    {
      // BaseResolution and LevelCount default to -1 in ExtendTileMapData, so these checks reject
      // unset values while zero still passes.
      if (MapData == null || MapData.Extent == null || MapData.Origin == null ||
          MapData.BaseResolution < 0 || MapData.LevelCount < 0)
      {
        return;
      }
      Action<string> li_Action = TestUrl;
      // The delegate's BeginInvoke runs TestUrl asynchronously, so the reachability check does not
      // block the caller.
      li_Action.BeginInvoke(MapData.WebSiteUrl, null, null);
    }

    private void TestUrl(string url)
    {
      if (!SystemInfoCom.IsUrlAccess(url))
      {
        InitializationFailure = new UrlFailedException("Url网络不可达，无法获取数据");
      }
      // Runs on success and failure alike, because InitInvoke reads InitializationFailure to pick
      // its path; it is marshalled to the dispatcher because it touches layer and map properties.
      Dispatcher.BeginInvoke(new Action(InitInvoke));
    }
  }
}
