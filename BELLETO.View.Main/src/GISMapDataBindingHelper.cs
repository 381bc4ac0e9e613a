/*
 * Builds an ArcGIS map inside a parent WPF control, tears it down again, and keeps a shared
 * graphics layer in step with the view model's map data. The constructor looks up the parent's
 * named parts. InitalDataContext then subscribes to the Explorer or Config operator found in the
 * DataContext. Each source change cleans the old map and builds a new Map: base layers for the
 * source type come first, the shared graphics layer goes on top, and a fresh item control helper
 * is created. When a base layer finishes loading, the data groups are walked recursively and one
 * Graphic is added for each enabled item; _entityItemDic tracks these per operator so later
 * collection changes only add or remove the difference. Other handlers keep the info window inside
 * the extent, pan to items, edit list membership, delete selected items and rotate selected
 * elements.
 */
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.View.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using WPFCtl.Simple;
using System.Threading.Tasks;
using ExtendCtl.ArcGIS;
using System.Windows.Ink;
using ESRI.ArcGIS.Client.Symbols;
using System.Windows.Controls.Primitives;

namespace BELLETO.View.Main
{
    /// <summary>
    /// _myMap, _overviewMap and _controlHelper are replaced together when the source changes and
    /// released together by CleanData. Handlers wired to a map or to its graphics therefore run
    /// against the map that is current at the time.
    /// </summary>
    public class GISMapDataBindingHelper
    {
        /// <summary>
        /// Supplies every named part and resource, and the DataContext that decides which operator
        /// is used. It is also cast to GISMapMapCtl to report the info window's status, so the
        /// parent must be of that type whenever those paths run.
        /// </summary>
        private readonly UserControl _parentControl;
        private readonly Grid _mapGrid, _overviewMapGrid;
        /// <summary>
        /// Taken from the parent's resources, not created here. The same instance is added to each
        /// new map after CleanData has cleared its graphics.
        /// </summary>
        private readonly GraphicsLayer _graphicsLayer;
        private readonly TextBlock _msgBlock;
        private readonly Grid _msgGrid;
        private readonly GISMapToolControlCtl _toolControl;
        private readonly SerialButton _serialButton;
        /// <summary>
        /// Stays null until a source that has layers arrives, and is set back to null by CleanData.
        /// </summary>
        private Map _myMap=null;
        private OverviewMap _overviewMap=null;
        /// <summary>
        /// Can be null. In Explorer mode its DataContext holds the real-time VideoWin and its Tag
        /// holds the temporary one; the encoder handler reads both.
        /// </summary>
        private readonly InfoWindow _infoWindow;
        /// <summary>
        /// Maps each data operator to the graphics created for its items. Each graphic's
        /// "ItemDataContext" attribute points back to its item, which is how removals, selections
        /// and GotoEntityItem find the item behind a graphic.
        /// </summary>
        private readonly Dictionary<GISMapDataOperator, List<Graphic>> _entityItemDic;
        private readonly ContentModels _contentModel;
        private GISMapItemControlHelper _controlHelper;
        /// <summary>
        /// False from the moment an encoder window starts opening until InfoWindowOpened finishes.
        /// While it is false, MyMapExtentChanging does not report the hidden status.
        /// </summary>
        private bool _isopenVideoWined = true;
        /// <summary>
        /// _isSetExtent lets only the first loaded layer of each map set the extent, and each
        /// source change resets it. _isItemUpdata blocks re-entry while selected items are being
        /// deleted.
        /// </summary>
        private bool _isSetExtent,_isItemUpdata;

        /// <summary>
        /// The casts expect the parent to define these names with these types. FindName returns
        /// null for a missing name, and that null is stored as is. The graphics layer resource is
        /// used at once, so it must exist. The constructor ends by wiring the DataContext, which
        /// builds the first map.
        /// </summary>
        public GISMapDataBindingHelper(UserControl parentControl, ContentModels model)
        {
            _parentControl = parentControl;
            _contentModel = model;
            _mapGrid = (Grid)parentControl.FindName("MyMapGrid");
            _overviewMapGrid = (Grid)parentControl.FindName("MyOverviewMapGrid");
            _msgBlock = (TextBlock)parentControl.FindName("MyMsgBlock");
            _msgGrid = (Grid)parentControl.FindName("MyMsgGrid");
            _toolControl = (GISMapToolControlCtl)parentControl.FindName("MyToolControl");
            _graphicsLayer=(GraphicsLayer)parentControl.TryFindResource("MyGraphicsLayer");
            // Gives the shared layer a fixed ID. Base layers instead get a new Guid suffix each
            // time they are created.
            _graphicsLayer.ID = "MyGraphicsLayer";
            _infoWindow = (InfoWindow)parentControl.FindName("MyInfoWindow");
           
            _serialButton = (SerialButton)parentControl.FindName("RefreshBtn");
            _entityItemDic = new Dictionary<GISMapDataOperator, List<Graphic>>();

            InitalDataContext();
        }

        /// <summary>
        /// Subscribes to the operator found in the DataContext according to _contentModel. It then
        /// calls the source handler directly, so the map is built for the current source without
        /// waiting for an event. Each += is preceded by -=, so a repeated call, as Refresh makes,
        /// still leaves one subscription per event.
        /// </summary>
        private void InitalDataContext()
        {
            if (_contentModel== ContentModels.Explorer)
            {
                // Only Explorer mode listens for config refreshes and hands the video windows to
                // the info window.
                var opar = _parentControl.DataContext as GISMapExplorerOperator;
                if (opar != null)
                {
                    opar.ConfigRefreshed -= OperConfigRefreshed;
                    opar.ConfigRefreshed += OperConfigRefreshed;
                    if (_infoWindow!=null)
                    {
                        _infoWindow.DataContext = opar.RealTimeVideoWin;
                        _infoWindow.Tag = opar.TempVideoWin;
                    }
                    opar.GISMapSourceOper.SourceChanged -= GISMapSourceOperObjectControlSChanged;
                    opar.GISMapSourceOper.SourceChanged += GISMapSourceOperObjectControlSChanged;
                    // Direct call so that a source already set on the operator builds the map
                    // immediately.
                    GISMapSourceOperObjectControlSChanged(opar.GISMapSourceOper);
                }
            }
            else if (_contentModel == ContentModels.Config)
            {
                // Only Config mode handles deleting selected items.
                var opar = _parentControl.DataContext as GISMapConfigOperator;
                if (opar != null)
                {
                    opar.GISMapSourceOper.SourceChanged -= GISMapSourceOperObjectControlSChanged;
                    opar.GISMapSourceOper.SourceChanged += GISMapSourceOperObjectControlSChanged;

                    opar.GISMapDataGroupOper.DelItemsEvent -= GISMapEntityLayerOperDelItemsEvent;
                    opar.GISMapDataGroupOper.DelItemsEvent += GISMapEntityLayerOperDelItemsEvent;

                    GISMapSourceOperObjectControlSChanged(opar.GISMapSourceOper);
                }
            }

            // The flag passed to the handler is not used; false is published every time
            // IsExplorerChanged fires.
            ContentData ocf = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            ocf.IsExplorerChanged += isExp => {
                    GlobalManager.EventAggreator.GetEvent<PopupIsExploreChangedEvent>().Publish(false);
            };
        }
        /// <summary>
        /// Raised by the Explorer operator. Reloads everything through Refresh.
        /// </summary>
        private void OperConfigRefreshed()
        {
            Refresh();
        }
        /// <summary>
        /// Replaces the map for a new source. An ArcGIS source with no layers shows the message
        /// grid with empty text and leaves no map. Any other source cleans the old map and builds a
        /// new Map, OverviewMap and item helper, adds base layers in source order, and adds the
        /// graphics layer last so it draws above them. Layers load asynchronously, and
        /// LayerInitialized continues the work.
        /// </summary>
        private void GISMapSourceOperObjectControlSChanged(ObjectControl sender)
        {
            _msgBlock.Text = "初始化中...";
            // Resetting the flag lets the first layer of the new map apply its full extent.
            _isSetExtent = false;
            _msgGrid.Visibility = Visibility.Collapsed;
            var mapsorceopar = sender as GISMapSourceOperator;

            if (mapsorceopar != null)
            {
                if (mapsorceopar.GISMapSourceItem.SourceType == GISMapSourceTypes.ArcGIS &&
                    mapsorceopar.GISMapSourceItem.ArcGISLayerList.Count == 0)
                {
                    _msgBlock.Text="";
                    _msgGrid.Visibility = Visibility.Visible;
                    // CleanData still runs here so that a map left from a previous source is
                    // removed.
                    CleanData();
                }
                else
                {
                    //清空数据
                    CleanData();

                    _myMap = new Map();
                    // ExtentChanging keeps the info window's shown or hidden state current during
                    // navigation. ExtentChanged writes the status text.
                    _myMap.ExtentChanging += MyMapExtentChanging;
                    _myMap.ExtentChanged += MyMapExtentChanged;
                    _mapGrid.Children.Add(_myMap);
                    // Registers the name so lookups of "MyMap" find the current map. CleanData
                    // unregisters it before the next map registers the same name, because WPF
                    // rejects a name that is already registered.
                    _parentControl.RegisterName("MyMap", _myMap);

                    _overviewMap = new OverviewMap();
                    _overviewMapGrid.Children.Add(_overviewMap);
                    _overviewMap.Map = _myMap;
                    if (_infoWindow!=null) _infoWindow.Map = _myMap;
                    if (_contentModel == ContentModels.Explorer)
                    {
                        var eorpar = _parentControl.DataContext as GISMapExplorerOperator;
                        // The favorites operator is given the new map element, so favorites act on
                        // the current map.
                        if (eorpar != null) eorpar.GISMapFavoriteOper.MapElement = _myMap;
                    }

                    switch (mapsorceopar.GISMapSourceItem.SourceType)
                    {
                        case GISMapSourceTypes.Lintu:
                            var lintuLayer = new ExtendTileMapServiceLayer()
                            {
                                MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.Lintu)
                            };
                            lintuLayer.Initialized += LayerInitialized;
                            lintuLayer.InitializationFailed += LayerInitializationFailed;
                            // The Guid suffix keeps each layer ID unique across rebuilds.
                            lintuLayer.ID = "Lintu" + Guid.NewGuid();
                            _myMap.Layers.Add(lintuLayer);
                            break;
                        case GISMapSourceTypes.AMap:
                            var amaplayer = new ExtendTileMapServiceLayer()
                            {
                                MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.AMap)
                            };
                            amaplayer.Initialized += LayerInitialized;
                            amaplayer.InitializationFailed += LayerInitializationFailed;
                            amaplayer.ID = "AMap" + Guid.NewGuid();
                            _myMap.Layers.Add(amaplayer);
                            break;
                        // Adds two tiled layers, built from SourceUrl and then SourceBUrl. The
                        // second is added later, so it draws above the first.
                        case GISMapSourceTypes.QinHai:
                            string urlzs = mapsorceopar.GISMapSourceItem.SourceUrl;
                            string urlex = mapsorceopar.GISMapSourceItem.SourceBUrl;
                            var tdtzslayer = new ArcGISTiledMapServiceLayer
                            {
                                Url = urlzs
                            };
                            tdtzslayer.Initialized += LayerInitialized;
                            tdtzslayer.InitializationFailed += LayerInitializationFailed;
                              tdtzslayer.ID = "FenvaFenI" + Guid.NewGuid();
                            _myMap.Layers.Add(tdtzslayer);

                            var tdtexlayer = new ArcGISTiledMapServiceLayer
                            {
                                Url = urlex
                            };

                            tdtexlayer.Initialized += LayerInitialized;
                            tdtexlayer.InitializationFailed += LayerInitializationFailed;
                              tdtexlayer.ID = "FenvaFenB" + Guid.NewGuid();
                            _myMap.Layers.Add(tdtexlayer);
                            break;
                        case GISMapSourceTypes.ArcGIS:
                            // Each configured layer becomes a tiled or dynamic service layer. Any
                            // other layer type leaves mslayer null and is skipped.
                            foreach (var arcGISLayer in mapsorceopar.GISMapSourceItem.ArcGISLayerList)
                            {
                                Layer mslayer = null;
                                switch (arcGISLayer.LayerType)
                                {
                                    case ArcGISLayerTypes.Tiled:
                                        var tslayer = new ArcGISTiledMapServiceLayer
                                        {
                                            Url = arcGISLayer.SourceUrl
                                        };
                                        mslayer = tslayer;
                                        break;
                                    case ArcGISLayerTypes.Dynamic:
                                        var dslayer = new ArcGISDynamicMapServiceLayer
                                        {
                                            Url = arcGISLayer.SourceUrl
                                        };
                                        mslayer = dslayer;
                                        break;
                                }
                                if (mslayer!=null)
                                {
                                    mslayer.Initialized += LayerInitialized;
                                    mslayer.InitializationFailed += LayerInitializationFailed;
                                    // The ID combines the configured ObjName with a Guid, so two
                                    // entries with the same name still get distinct IDs.
                                    mslayer.ID = arcGISLayer.ObjName + Guid.NewGuid();
                                    _myMap.Layers.Add(mslayer);
                                }
                            }
                            break;

                    }

                    // Added after all base layers so item graphics stay on top.
                    _myMap.Layers.Add(_graphicsLayer);

                    // Each map gets a new helper, and CleanData calls OnDetaching on it before
                    // dropping it.
                    _controlHelper = new GISMapItemControlHelper(_myMap, _contentModel);
                    
                    _toolControl.RelationMap = _myMap;
                }
            }
        }

        /// <summary>
        /// While the info window is open, tests a box around its anchor: 137 pixels to each side
        /// and 255 pixels above. If any corner falls outside the current extent, the window is
        /// hidden; otherwise it is shown. The parent control is told which. Example: an anchor on
        /// screen at (400, 300) gives corners (263, 45), (537, 45), (263, 300) and (537, 300), and
        /// each is mapped back to map units before testing.
        /// </summary>
        private void MyMapExtentChanging(object sender, ExtentEventArgs e)
        {
            var fullExtent = _myMap.Extent;

            #region infowin在extent变化后出界处理
            if (_infoWindow == null||!_infoWindow.IsOpen) return;

            // The anchor goes to screen pixels so the box can be measured in pixels. The corners
            // go back to map units to compare with the extent.
            var anchorPoint = _myMap.MapToScreen(_infoWindow.Anchor);
            var mpoint1 = new Point(anchorPoint.X - 137, anchorPoint.Y - 255);
            var mpoint2 = new Point(anchorPoint.X + 137, anchorPoint.Y - 255);
            var mpoint3 = new Point(anchorPoint.X - 137, anchorPoint.Y);
            var mpoint4 = new Point(anchorPoint.X + 137, anchorPoint.Y);
         


            var mp1 = _myMap.ScreenToMap(mpoint1);
            var mp2 = _myMap.ScreenToMap(mpoint2);
            var mp3 = _myMap.ScreenToMap(mpoint3);
            var mp4 = _myMap.ScreenToMap(mpoint4);

            if (!TestPointIn(fullExtent, mp1) || !TestPointIn(fullExtent, mp2) || !TestPointIn(fullExtent, mp3) ||
                !TestPointIn(fullExtent, mp4))
            {
                VisualStateManager.GoToState(_infoWindow, "Hide", false);
                // Skipped while an open is still in progress, so the hidden status is not reported
                // before InfoWindowOpened has panned the map.
                if (_isopenVideoWined)
                {
                    var myMapCtl = (GISMapMapCtl)_parentControl;
                    myMapCtl.MyInfoWindowStatusChanged(true);
                }
            }
            else
            {
                // Restores the window as soon as the whole box fits again.
                VisualStateManager.GoToState(_infoWindow, "Show", false);

                var myMapCtl = (GISMapMapCtl)_parentControl;
                
                myMapCtl.MyInfoWindowStatusChanged(false);
              
            }
            #endregion
        }
        /// <summary>
        /// 测试某点是否在Extent范围内
        /// </summary>
        /// <param name="extent">Extent</param>
        /// <param name="mapPoint">点</param>
        /// <returns>范围内返回true,范围外返回false</returns>
        private bool TestPointIn(Envelope extent, MapPoint mapPoint)
        {
            // Bounds are inclusive, so a point exactly on an edge counts as inside.
            if (extent.XMin <= mapPoint.X && mapPoint.X <= extent.XMax &&
                extent.YMin <= mapPoint.Y && mapPoint.Y <= extent.YMax)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Publishes a location change. Then writes the extent and center to the status bar,
        /// converted to geographic coordinates and rounded to three decimals. The status text is
        /// skipped when the center or its spatial reference is null.
        /// </summary>
        private void MyMapExtentChanged(object sender, ExtentEventArgs e)
        {
            GlobalManager.EventAggreator.GetEvent<PopupLocationChangedEvent>().Publish(true);


            var replaceFe = _myMap.Extent;
            var cetpoint = replaceFe.GetCenter();
            if (cetpoint!=null && cetpoint.SpatialReference!=null)
            {

                var cetpoint2 = (MapPoint)WebMercatorHepler.ToGeographic(cetpoint.SpatialReference.WKID, cetpoint);
                // The extent is converted with its own spatial reference ID, which the center
                // point was derived from.
                var extend2 = (Envelope)WebMercatorHepler.ToGeographic(replaceFe.SpatialReference.WKID, replaceFe);

                // Math.Round keeps three decimals, so 116.39748 is shown as 116.397.
                string desStr = string.Format("范围：( {0} , {1} ) ( {2} , {3} )         中心点：( {4} , {5} )",
                    Math.Round(extend2.XMin, 3), Math.Round(extend2.YMin, 3), Math.Round(extend2.XMax, 3), Math.Round(extend2.YMax, 3),
                    Math.Round(cetpoint2.X, 3), Math.Round(cetpoint2.Y, 3));
                GlobalMethod.SetCurrentStatusInfo(new StatusInfo {Description = desStr });
            }
        }
        /// <summary>
        /// Applies the extent at most once per map, because the first call sets the flag. Whichever
        /// operator the DataContext is supplies the custom extent. If it is neither operator, the
        /// flag is still set and the extent is left unchanged.
        /// </summary>
        private void SetMapExtent(Envelope envelope)
        {
            var explorerOpar = _parentControl.DataContext as GISMapExplorerOperator;
            var configOpar = _parentControl.DataContext as GISMapConfigOperator;

            if (!_isSetExtent)
            {
                _isSetExtent = true;

                if (configOpar != null) _myMap.Extent = VilidateExtentValue(configOpar.GISMapSourceOper, envelope);
                if (explorerOpar != null) _myMap.Extent = VilidateExtentValue(explorerOpar.GISMapSourceOper, envelope);
            }
        }
        /// <summary>
        /// Narrows the layer's full extent by the source's custom extent. The custom extent is
        /// first converted from geographic coordinates into the map's spatial reference, or into
        /// the full extent's reference while the map has none yet. Each side takes the tighter
        /// bound, and a NaN side is replaced by the custom value. Example: a full extent with X
        /// 0..100 and a custom extent with X 10..200 give X 10..100.
        /// </summary>
        private Envelope VilidateExtentValue(GISMapSourceOperator gisMapSourceOper, Envelope fullExtent)
        {
            // Works on a clone so the layer's own FullExtent envelope is not changed.
            Envelope result = fullExtent.Clone();
            SpatialReference spatialReference = null;
            if (_myMap.SpatialReference == null)
            {
                spatialReference = fullExtent.SpatialReference;
            }
            else
            {
                spatialReference = _myMap.SpatialReference;
            }
            Envelope customEnv=(Envelope)WebMercatorHepler.FromGeographic(spatialReference.WKID, gisMapSourceOper.CustomExtent);
            if (customEnv.XMin > fullExtent.XMin || double.IsNaN(fullExtent.XMin))
            {
                result.XMin = customEnv.XMin;
            }
            if (customEnv.YMin > fullExtent.YMin || double.IsNaN(fullExtent.YMin))
            {
                result.YMin = customEnv.YMin;
            }
            if (customEnv.XMax < fullExtent.XMax || double.IsNaN(fullExtent.XMax))
            {
                result.XMax = customEnv.XMax;
            }
            if (customEnv.YMax < fullExtent.YMax || double.IsNaN(fullExtent.YMax))
            {
                result.YMax = customEnv.YMax;
            }
            return result;
        }
        /// <summary>
        /// Tears down the current map so a new one can be built. Clearing Layers takes the shared
        /// graphics layer out of the old map's collection before it is added to the next one. The
        /// graphics and the per-operator lists are emptied, the map and the overview are removed
        /// from their grids, the name is unregistered and the helper is detached. It does nothing
        /// when no map exists.
        /// </summary>
        public   void CleanData()
        {
            if (_myMap != null)
            {
                _myMap.ExtentChanged -= MyMapExtentChanged;

                _myMap.Layers.Clear();
                _overviewMap.Layer = null;
                _overviewMap.Map = null;
                if (_infoWindow != null) _infoWindow.Map = null;
                // Item event handlers are left attached here. Rewiring later always removes a
                // handler before adding it, so handlers are not doubled.
                _graphicsLayer.ClearGraphics();

                _entityItemDic.Clear();

                _mapGrid.Children.Remove(_myMap);
                _overviewMapGrid.Children.Remove(_overviewMap);
                _parentControl.UnregisterName("MyMap");
                // _controlHelper is set in the same branch that creates _myMap, so it is present
                // whenever this block runs.
                _controlHelper.OnDetaching();
                _controlHelper = null;
                _toolControl.RelationMap = null;

                _myMap = null;
            }

        }

        /// <summary>
        /// Runs when a base layer loads, and also for the overview layers created here, which reuse
        /// this handler. It rewires the data-group handler and rebuilds all graphics. For QinHai it
        /// fixes spatial references and zooms. It builds the overview layer if the overview has
        /// none, and applies the extent once. A layer whose InitializationFailure is set returns
        /// early, so the failure text stays on screen.
        /// </summary>
        private void LayerInitialized(object sender, EventArgs e)
        {
            var layer = sender as Layer;
            if (layer!=null)
            {
                if (layer.InitializationFailure != null) return;
                var explorerOpar = _parentControl.DataContext as GISMapExplorerOperator;
                var configOpar = _parentControl.DataContext as GISMapConfigOperator;
                bool isArcGISType = false;
                bool isTITANDJIType = false;
                if (_contentModel == ContentModels.Explorer)
                {
                    if (explorerOpar != null)
                    {
                        // Remove then add keeps one collection handler. The direct call rebuilds
                        // graphics, so each loaded layer rebuilds them again.
                        explorerOpar.GISMapDataGroupOper.UnRealColChanged(GISMapEntityLayerOperObjectControlSChanged);
                        explorerOpar.GISMapDataGroupOper.RealColChanged(GISMapEntityLayerOperObjectControlSChanged);
                        GISMapEntityLayerOperObjectControlSChanged(explorerOpar.GISMapDataGroupOper);

                        if (explorerOpar.GISMapSourceOper.GISMapSourceItem.SourceType == GISMapSourceTypes.ArcGIS)
                            isArcGISType = true;
                        if (explorerOpar.GISMapSourceOper.GISMapSourceItem.SourceType == GISMapSourceTypes.QinHai)
                        {
                            isTITANDJIType = true;
                        }
                    }
                }
                else if (_contentModel == ContentModels.Config)
                {
                    if (configOpar != null)
                    {
                        configOpar.GISMapDataGroupOper.UnRealColChanged(GISMapEntityLayerOperObjectControlSChanged);
                        configOpar.GISMapDataGroupOper.RealColChanged(GISMapEntityLayerOperObjectControlSChanged);
                        GISMapEntityLayerOperObjectControlSChanged(configOpar.GISMapDataGroupOper);

                        if (configOpar.GISMapSourceOper.GISMapSourceItem.SourceType == GISMapSourceTypes.ArcGIS)
                            isArcGISType = true;
                        if (configOpar.GISMapSourceOper.GISMapSourceItem.SourceType == GISMapSourceTypes.QinHai)
                        {

                            isTITANDJIType = true;
                        }

                    }
                }
               
                // Runs for each loaded QinHai layer, including both of its base layers.
                if (isTITANDJIType)
                {
                    CheckLayInfo(layer);
                    // Zooms to a fixed resolution, in map units per pixel, centered on a fixed
                    // point.
                    _myMap.ZoomToResolution( 2.1457672119140625E-05  , new MapPoint(101.75983718546, 36.641542824364));

                }
                // The overview layer is built only once per map, because CleanData sets it back to
                // null.
                if (_overviewMap.Layer == null)
                {

                    if (isArcGISType || isTITANDJIType)
                    {
                        // For ArcGIS and QinHai sources, the overview gets a new instance of the
                        // same layer type, created by reflection through its parameterless
                        // constructor, with Url copied over. A type without a Url property leaves
                        // the overview empty, and the next loaded layer tries again.
                        Layer overLayer = layer.GetType().Assembly.CreateInstance(layer.GetType().ToString()) as Layer;
                       
                        if (overLayer != null)
                        {

                            var urlp = layer.GetType().GetProperty("Url");
                            if(urlp!=null)
                            {
                                var url = layer.GetType().GetProperty("Url").GetValue(layer, null) as string;
                                overLayer.GetType().GetProperty("Url").SetValue(overLayer, url, null);
                                _overviewMap.Layer = overLayer;
                            }
                            
                        }
                    }
                    else
                    {

                        // Lintu and AMap get a fresh tile layer of the same kind. Because it is
                        // wired to this handler, its own load re-enters here and finds the
                        // overview layer already set.
                        if (_contentModel == ContentModels.Explorer)
                        {

                           
                            switch (explorerOpar.GISMapSourceOper.GISMapSourceItem.SourceType)
                            {
                                case GISMapSourceTypes.Lintu:
                                    var lintuLayer = new ExtendTileMapServiceLayer()
                                    {
                                        MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.Lintu)
                                    };
                                    lintuLayer.Initialized += LayerInitialized;
                                    lintuLayer.InitializationFailed += LayerInitializationFailed;
                                    lintuLayer.ID = "Lintu"+Guid.NewGuid();
                                    _overviewMap.Layer = lintuLayer;
                                    break;
                                case GISMapSourceTypes.AMap:
                                    var amaplayer = new ExtendTileMapServiceLayer()
                                    {
                                        MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.AMap)
                                    };
                                    amaplayer.Initialized += LayerInitialized;
                                    amaplayer.InitializationFailed += LayerInitializationFailed;
                                    amaplayer.ID= "AMap"+ Guid.NewGuid();
                                    _overviewMap.Layer = amaplayer;
                                    break;
                                case GISMapSourceTypes.QinHai:
                                    break;
                                case GISMapSourceTypes.ArcGIS:
                                    break;
                            }
                        }
                        else
                        {
                         
                            switch (configOpar.GISMapSourceOper.GISMapSourceItem.SourceType)
                            {
                                case GISMapSourceTypes.Lintu:
                                    var lintuLayer = new ExtendTileMapServiceLayer()
                                    {
                                        MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.Lintu)
                                    };
                                    lintuLayer.Initialized += LayerInitialized;
                                    lintuLayer.InitializationFailed += LayerInitializationFailed;
                                    lintuLayer.ID = "Lintu"+ Guid.NewGuid();
                                    _overviewMap.Layer = lintuLayer;
                                    break;
                                case GISMapSourceTypes.AMap:
                                    var amaplayer = new ExtendTileMapServiceLayer()
                                    {
                                        MapData = WGS84WebMercatorMaps.GetMapData(WGS84WebMercatorTypes.AMap)
                                    };
                                    amaplayer.Initialized += LayerInitialized;
                                    amaplayer.InitializationFailed += LayerInitializationFailed;
                                    amaplayer.ID = "AMap"+ Guid.NewGuid();
                                    _overviewMap.Layer = amaplayer;
                                    break;
                                case GISMapSourceTypes.QinHai:
                                    break;
                                case GISMapSourceTypes.ArcGIS:
                                    break;
                            }
                        }
                    }
                }
                // The _isSetExtent guard means only the first loaded layer's extent is applied.
                SetMapExtent(layer.FullExtent);
            }
            _msgBlock.Text = "";
            _msgGrid.Visibility = Visibility.Collapsed;
        }

        private void LayerInitializationFailed(object sender, EventArgs e)
        {
            var layer = (Layer)sender;
            // LayerInitialized returns early for a failed layer, so it does not clear this text.
            _msgBlock.Text = "图层加载失败:\n" + layer.InitializationFailure.Message;
        }

        /// <summary>
        /// Only tiled layers are changed. The full extent's reference is set to WKID 4326 even when
        /// it already had one.
        /// </summary>
        private void CheckLayInfo(Layer layer)
        {
            var tiledLayer = layer as TiledLayer;
            if (tiledLayer == null) return;
            //先默认按照4326处理，以后在根据实际情况处理
            if (tiledLayer.TileInfo!=null)
            {
                if (tiledLayer.TileInfo.SpatialReference==null )
                {
                    tiledLayer.TileInfo.SpatialReference=new SpatialReference(4326);
                }

            }

            //同样在处理fullextent
            if (tiledLayer.FullExtent!=null)
            {
                tiledLayer.FullExtent.SpatialReference = new SpatialReference(4326);
            }


        }


        /// <summary>
        /// Handles a change in the data-group collection. All graphics and tracking lists are
        /// dropped and rebuilt from scratch, with no diffing at this level.
        /// </summary>
        private void GISMapEntityLayerOperObjectControlSChanged(ObjectControl sender)
        {
            _graphicsLayer.ClearGraphics();
            _entityItemDic.Clear();

            InitEntityLayer(sender);
        }

        /// <summary>
        /// Walks the group tree depth first. For each group it rewires its item operator's change
        /// handler, builds that operator's graphics, and recurses into child groups. A sender that
        /// is not an ObjectControl is ignored.
        /// </summary>
        private void InitEntityLayer(object sender)
        {
            var po = sender as ObjectControl;
            if (po != null)
                foreach (GISMapDataGroup gisEntityGroup in po.ObjectControlS)
                {
                    gisEntityGroup.GISMapLayerDataOper.UnRealColChanged(GISMapEntityItemOperObjectControlSChanged);
                    gisEntityGroup.GISMapLayerDataOper.RealColChanged(GISMapEntityItemOperObjectControlSChanged);
                    GISMapEntityItemOperObjectControlSChanged(gisEntityGroup.GISMapLayerDataOper);

                    if (gisEntityGroup.ObjectControlS.Count > 0)
                        InitEntityLayer(gisEntityGroup);
                }
        }

        /// <summary>
        /// Brings one operator's graphics in line with its items. Graphics whose item has left the
        /// collection are removed and their handlers detached; items still present are recorded in
        /// addList. Each remaining enabled item then gets handlers and a new graphic. Example:
        /// graphics exist for A and B and the items are now B and C, so A is removed, B is kept and
        /// C is added. An existing graphic stays even if its item has since become disabled.
        /// </summary>
        private void GISMapEntityItemOperObjectControlSChanged(ObjectControl sender)
        {
            var op = sender as GISMapDataOperator;
            if (op != null)
            {
                var addList = new List<GISMapData>();

                List<Graphic> graphicList;
                _entityItemDic.TryGetValue(op, out graphicList);
                if (graphicList != null)
                {
                    // Iterates over a copy because graphicList is changed inside the loop.
                    var graphicItemList = graphicList.ToList();
                    foreach (var graphicItem in graphicItemList)
                    {
                        //通过附加属性找到绑定项
                        var itemData = (GISMapData)graphicItem.Attributes["ItemDataContext"];
                        if (!op.ObjectControlS.Contains(itemData))
                        {
                            itemData.OpenEncoderEvent -= GISMapEntityItemOpenEncoderEvent;
                            itemData.AddLPListEvent -= GISMapEntityItemAddLPListEvent;
                            itemData.DelLPListEvent -= GISMapEntityItemDelLPListEvent;
                            itemData.GotoEntityItemEvent -= GISMapEntityItemGotoEntityItemEvent;

                            _graphicsLayer.Graphics.Remove(graphicItem);
                            graphicList.Remove(graphicItem);
                        }
                        else
                        {
                            addList.Add(itemData);
                        }
                    }
                }
                else
                {
                    // First call for this operator, so its list is created and every enabled item
                    // is added below.
                    graphicList = new List<Graphic>();
                    _entityItemDic.Add(op, graphicList);
                }

                foreach (GISMapData mapItem in op.ObjectControlS)
                {
                    // Items that already have a graphic are left as they are.
                    if (addList.Contains(mapItem))
                    {

                    }
                    else
                    {
                       // Disabled items get neither a graphic nor handlers.
                       if (!mapItem.IsEnabled)
                        {
                            continue;
                        }
                        // Removing each handler before adding it gives an item exactly one
                        // subscription, even if it was wired earlier.
                        mapItem.OpenEncoderEvent -= GISMapEntityItemOpenEncoderEvent;
                        mapItem.AddLPListEvent -= GISMapEntityItemAddLPListEvent;
                        mapItem.DelLPListEvent -= GISMapEntityItemDelLPListEvent;
                        mapItem.GotoEntityItemEvent -= GISMapEntityItemGotoEntityItemEvent;

                        mapItem.OpenEncoderEvent += GISMapEntityItemOpenEncoderEvent;
                        mapItem.AddLPListEvent += GISMapEntityItemAddLPListEvent;
                        mapItem.DelLPListEvent += GISMapEntityItemDelLPListEvent;
                        mapItem.GotoEntityItemEvent += GISMapEntityItemGotoEntityItemEvent;

                        // Each item's graphic comes from the parent's "MyGraphic" resource. Its
                        // Geometry and its back-reference attribute are set on it.
                        var gpoint = (Graphic)_parentControl.TryFindResource("MyGraphic");
                        SpatialReference sr;
                        // WKID 4326 is used until the map has a spatial reference of its own.
                        if (_myMap.SpatialReference == null)
                        {
                             sr = new SpatialReference(4326);
                        }
                        else
                        {
                            sr =_myMap.SpatialReference;
                        }
                        // The item's spatial reference is set before its MapPoint is read for the
                        // geometry.
                        mapItem.SpatialReference = sr;
                        gpoint.Geometry = mapItem.MapPoint;
                        gpoint.Attributes.Add(new KeyValuePair<string, object>("ItemDataContext", mapItem));
                        graphicList.Add(gpoint);
                        _graphicsLayer.Graphics.Add(gpoint);
                    }
                }
            }
        }

        /// <summary>
        /// Anchors the info window at the item's point, converted into the map's reference. Both
        /// video windows are then opened for the item's entity on a worker task. It relies on the
        /// VideoWin objects that InitalDataContext placed in the window's DataContext and Tag.
        /// Errors are written to the trace and not rethrown.
        /// </summary>
        private void GISMapEntityItemOpenEncoderEvent(object sender)
        {
            var mapItem = (GISMapData)sender;
            var videoWin = (VideoWin)_infoWindow.DataContext;
            var tempvideoWin = (VideoWin)_infoWindow.Tag;
            _infoWindow.Anchor = (MapPoint)WebMercatorHepler.FromGeographic(_myMap.SpatialReference.WKID, mapItem.MapPoint);

            // Stops ExtentChanging from reporting hidden status while the window opens and the map
            // may still be panned.
            _isopenVideoWined = false;
            // Exceptions are caught inside the task, so the continuation always runs. It queues
            // InfoWindowOpened on the UI dispatcher because it touches the map and controls.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    videoWin.OpenVideoWin( mapItem.RelationEntity, VideoWinUseTypes.RealTime);

                    tempvideoWin.OpenVideoWin( mapItem.RelationEntity, VideoWinUseTypes.RealTime);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }

            }).ContinueWith(param => Application.Current.Dispatcher.BeginInvoke(new Action(InfoWindowOpened)));
        }
        /// <summary>
        /// Reports the window as shown, then tests only the two top corners, 140 pixels to each
        /// side and 280 pixels above the anchor. If either falls outside, the map pans by the
        /// overshoot. Example: the extent's X runs 0..1000 with center 500 and the left corner lies
        /// at X -40. The new center X is 500 + (-40 - 0) = 460, which puts the corner on the edge.
        /// </summary>
        private void InfoWindowOpened()
        {
            var myMapCtl = (GISMapMapCtl)_parentControl;
            myMapCtl.MyInfoWindowStatusChanged(false);
            //infowindow打开的时候判断定位地图到infowindow是否出界了,有出界的是需要处理,出界的部分显示
            #region infowin在打开时候判断出界处理
             var fullExtent= _myMap.Extent;

            var anchorPoint = _myMap.MapToScreen(_infoWindow.Anchor);
            var mpoint1 = new Point(anchorPoint.X - 140, anchorPoint.Y - 280);
            var mpoint2 = new Point(anchorPoint.X + 140, anchorPoint.Y - 280);
         

            var mp1 = _myMap.ScreenToMap(mpoint1);
            var mp2 = _myMap.ScreenToMap(mpoint2);
         

            bool leftCornerOutside = !TestPointIn(fullExtent, mp1);
            bool rightCornerOutside = !TestPointIn(fullExtent, mp2);
           
            MapPoint mp = null;
            var fext = _myMap.Extent.GetCenter();
            // With both corners outside, X shifts by whichever side overshoots. Y shifts by the
            // distance mp1 lies above YMax, which moves the view up by that distance.
            if (leftCornerOutside && rightCornerOutside )
            {
                double x = fext.X;

                if (mp1.X < fullExtent.XMin) x = fext.X + (mp1.X - fullExtent.XMin);
                else if (mp2.X > fullExtent.XMax) x = fext.X + (mp2.X - fullExtent.XMax);

                var y = fext.Y + (mp1.Y - fullExtent.YMax);
                mp = new MapPoint(x, y);
            }
            else if (leftCornerOutside)
            {

                var x = fext.X + (mp1.X - fullExtent.XMin);
                mp = new MapPoint(x, fext.Y);
            }
            else if (rightCornerOutside)
            {
                var x = fext.X + (mp2.X - fullExtent.XMax);
                mp = new MapPoint(x, fext.Y);
            }

            
            if (mp != null)
                _myMap.PanTo(mp);
            #endregion

            // Lets ExtentChanging report hidden status again.
            _isopenVideoWined = true;
        }
        /// <summary>
        /// Collects the entities of selected encoder items that are online or allowed to operate,
        /// but only when the user may play real-time video. Each entity is linked back to its item
        /// through RelationObject. A single entity uses the single-item AddTest and AddItem. Any
        /// other count uses the list overloads, which also receive an empty list when nothing
        /// qualifies.
        /// </summary>
        private void GISMapEntityItemAddLPListEvent(object sender)
        {
            var lpop = sender as PlanarMapLPOperator;
            if (lpop != null)
            {
                var itemLpAddList = new List<Entity>();
                foreach (var i in _graphicsLayer.SelectedGraphics)
                {
                    //通过附加属性找到绑定项
                    var itemData = (GISMapData)i.Attributes["ItemDataContext"];
                    if (itemData.MapDataItem.EntityObjectType == EntityDataTypes.Encoder && itemData.RelationEntity != null && (itemData.RelationEntity.IsOnLine || itemData.RelationEntity.IsAllowOperate) && GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    {
                        itemLpAddList.Add(itemData.RelationEntity);
                        itemData.RelationEntity.RelationObject = itemData;
                    }
                }
                if (itemLpAddList.Count == 1)
                {
                    var cameraElement = itemLpAddList[0];
                    if (lpop.AddTest(cameraElement))
                        lpop.AddItem(cameraElement);
                }
                else
                {
                    if (lpop.AddTest(itemLpAddList))
                        lpop.AddItem(itemLpAddList);
                }
            }
        }
        /// <summary>
        /// For each selected encoder item already in the list, calls the item's own delete command.
        /// A sender that is not a PlanarMapLPOperator does nothing.
        /// </summary>
        private void GISMapEntityItemDelLPListEvent(object sender)
        {
            var lpop = sender as PlanarMapLPOperator;
            if (lpop != null)
            {
                foreach (var i in _graphicsLayer.SelectedGraphics)
                {
                    //通过附加属性找到绑定项
                    var itemData = (GISMapData)i.Attributes["ItemDataContext"];
                    if (itemData.MapDataItem.EntityObjectType == EntityDataTypes.Encoder && itemData.RelationEntity != null && itemData.IsInLPList)
                    {
                        itemData.OnDelLPCmd();
                    }
                }
            }
        }

        /// <summary>
        /// Searches the parent operator's graphics for the one whose back-reference is this item
        /// and pans to the first match. If the operator has no list or no graphic matches, the map
        /// stays as it is.
        /// </summary>
        private void GISMapEntityItemGotoEntityItemEvent(object sender)
        {
            var mapData = (GISMapData)sender;
            var opar = (GISMapDataOperator)mapData.ParentObject;
            
            List<Graphic> graphicList;
            _entityItemDic.TryGetValue(opar, out graphicList);

            if (graphicList == null) return;
            foreach (var graphicItem in graphicList)
            {
                var itemData = (GISMapData)graphicItem.Attributes["ItemDataContext"];
                if (itemData == mapData)
                {
                    PanTo(graphicItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the helper's selection, selects this graphic and converts its geometry into the
        /// map's reference. If the clusterer holds a cluster entry for the graphic, the map zooms
        /// to a square 70 pixels wide at the current resolution; otherwise it only pans. Example: a
        /// resolution of 10 units per pixel gives distance 70*10/2 = 350, which makes a 700-unit
        /// square.
        /// </summary>
        private void PanTo(Graphic graphic)
        {
            _controlHelper.DelAllItem();

            _controlHelper.SetGraphicSelected(graphic, true);
            var point= (MapPoint)WebMercatorHepler.FromGeographic(_myMap.SpatialReference.WKID, graphic.Geometry);

            // The layer's Clusterer must be a GISMapClusterer for this cast to succeed.
            var clusterer = (GISMapClusterer)_graphicsLayer.Clusterer;
            Graphic clusterGraphic;
            clusterer.ClustererGraphicDic.TryGetValue(graphic, out clusterGraphic);
            if (clusterGraphic != null)
            {
                var distance = 70*_myMap.Resolution/2;
                var extent = new Envelope(point.X - distance, point.Y - distance, point.X + distance, point.Y + distance);
                _myMap.ZoomTo(extent);
            }
            else
                _myMap.PanTo(point);
        }

        /// <summary>
        /// Used in Config mode. Works on a copy of the selection and calls each item's delete
        /// command, with _isItemUpdata set so a delete event raised again meanwhile is ignored.
        /// Afterwards it rebuilds graphics from the map's DataContext when that is a config
        /// operator.
        /// </summary>
        private void GISMapEntityLayerOperDelItemsEvent()
        {
            if (_isItemUpdata) return;
            if (_graphicsLayer.SelectionCount > 0)
            {
                _isItemUpdata = true;
                var graphicListB = _graphicsLayer.SelectedGraphics.ToList();
                foreach (var item in graphicListB)
                {
                    var itemData = (GISMapData)item.Attributes["ItemDataContext"];
                    itemData.OnDelCommand();
                }
                _isItemUpdata = false;

                var opar = _myMap.DataContext as GISMapConfigOperator;
                if (opar != null) InitEntityLayer(opar.GISMapDataGroupOper);
            }
        }

        /// <summary>
        /// Shows the refresh message, disables the refresh button and calls CleanData on the
        /// operator's GISMapA. A worker then waits 500 ms and queues InitalDataContext on the UI
        /// thread, which rebuilds the map for the current source.
        /// </summary>
        public void Refresh()
        {
            _msgBlock.Text = "刷新中...";
            _serialButton.IsEnabled = false;
            if (_contentModel == ContentModels.Explorer)
            {
                var eorpar = _parentControl.DataContext as GISMapExplorerOperator;
                if (eorpar != null)
                {
                    eorpar.GISMapA.CleanData();
                }
            }
            else if (_contentModel == ContentModels.Config)
            {
                var eorpar = _parentControl.DataContext as GISMapConfigOperator;
                if (eorpar != null)
                {
                    eorpar.GISMapA.CleanData();
                }
            }
            Action refresh = () =>
            {

                System.Threading.Thread.Sleep(500);
                // BeginInvoke returns at once, so the continuation below may re-enable the button
                // before InitalDataContext has run.
                _parentControl.Dispatcher.BeginInvoke(new Action(InitalDataContext));
               
            };
            Task.Factory.StartNew(() =>{

                try
                {
                    refresh();
                }
                catch (Exception ex)
                {

                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }).ContinueWith(p =>
            {
                
                    // Re-enables the button through a synchronous dispatcher call, whether or not
                    // the worker threw.
                    _parentControl.Dispatcher.Invoke(new Action(() =>
                    {
                        _serialButton.IsEnabled = true;
                    }));
            });
        }
        /// <summary>
        /// The sender carries the angle change as a boxed double. The element named ParentContent
        /// in each selected item's element must have a RotateTransform as its RenderTransform. The
        /// change is added to that transform and the new angle is stored on the item. Example: an
        /// angle of 30 and a change of 15 give 45. Items without an element are skipped.
        /// </summary>
        public void RotateDecoratorAngleChanged(Object sender)
        {

            foreach (var graphicItem in _graphicsLayer.SelectedGraphics)
            {
                var itemData = (GISMapData)graphicItem.Attributes["ItemDataContext"];
                var element = itemData.RelationElement;
                if (element == null) continue;
                var cp = element.FindName("ParentContent") as FrameworkElement;
                if (cp != null)
                {
                    var rotateAt = (RotateTransform)cp.RenderTransform;
                    rotateAt.Angle += (double)sender;
                    itemData.Angle = rotateAt.Angle;
                }
            }
        }
    }
}
