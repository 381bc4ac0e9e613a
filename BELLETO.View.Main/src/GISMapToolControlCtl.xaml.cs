/*
 * Switches a map between pan, rectangle select, rectangle zoom in, rectangle zoom out and area
 * measuring, and restores a configured default extent. Assigning RelationMap builds or reuses one
 * Draw tool and one GISMapMeasure, binds both to the map, picks up its "MyGraphicsLayer" layer and
 * enables the control. ButtonClickCmd records the chosen tool in _toolType and turns either Draw
 * or the measure on. When a rectangle is finished, DrawDrawComplete reads _toolType again to
 * select graphics, zoom to the rectangle or zoom out around it. Selection keeps each graphic's
 * Selected flag and its GISMapData IsSelected flag in step and refreshes the items' context menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ExtendCtl.ArcGIS;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using WPFCtl.Common;
using WPFCtl.Simple;
using Map = ESRI.ArcGIS.Client.Map;
using Brushes = System.Windows.Media.Brushes;

namespace BELLETO.View.Main
{
    /// <summary>
    /// GISMapToolControlCtl.xaml 的交互逻辑
    /// </summary>
    public partial class GISMapToolControlCtl
    {
        private Draw _drawObject;
        private GISMapMeasure _mapMeasure;
        private Map _relationMap;
        private GraphicsLayer _graphicsLayer;
        /// <summary>
        /// Set by ExButtonClickCmd and read by DrawDrawComplete, so the last tool chosen decides
        /// what a finished rectangle does.
        /// </summary>
        private GISMapToolTypes _toolType;

        public ICommand _buttonClickCmd;
        public ICommand _defaultScaleCmd;

        public GISMapToolControlCtl()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach ButtonClickCmd and DefaultScaleCmd; the
            // control stays disabled until a map is assigned.
            DataContext = this;
            IsEnabled = false;
        }

        #region 外部要使用的属性
        /// <summary>
        /// Write-only. A non-null map must have a layer keyed "MyGraphicsLayer" that is a
        /// GraphicsLayer, or the cast fails; null drops the tools and disables the control, so a
        /// later map gets a new Draw and measure.
        /// </summary>
        public Map RelationMap
        {
            set
            {
                _relationMap = value;
                if (_relationMap != null)
                {
                    InitDrawObject();
                    InitMeasureAction();
                    _graphicsLayer = (GraphicsLayer)_relationMap.Layers["MyGraphicsLayer"];
                    IsEnabled = true;
                }
                else
                {
                    if (_drawObject != null)
                    {
                        _drawObject.IsEnabled = false;
                        _drawObject.DrawComplete -= DrawDrawComplete;
                        _drawObject.Map = null;
                    }
                    if (_mapMeasure != null)
                        _mapMeasure.IsActivated = false;
                    _drawObject = null;
                    _graphicsLayer = null;
                    _mapMeasure = null;
                    IsEnabled = false;
                }
            }
        }

        #endregion

        #region 实体进行初始化工作

        private void InitDrawObject()
        {
            // One Draw is kept while a map stays assigned; assigning another map only rebinds it,
            // so the DrawComplete handler is attached once.
            if (_drawObject == null)
            {
                _drawObject = new Draw
                                  {
                                      FillSymbol = new SimpleFillSymbol
                                                       {
                                                           BorderBrush = Brushes.Green,
                                                           Fill = Brushes.Transparent,
                                                           BorderThickness = 1
                                                       },
                                      LineSymbol = new LineSymbol
                                                       {
                                                           Color = Brushes.Green,
                                                           Width = 2
                                                       },
                                      DrawMode = DrawMode.Rectangle
                                  };

                _drawObject.DrawBegin += (sender, args) => { };
                _drawObject.DrawComplete += DrawDrawComplete;
            }
            DefaultTool.IsChecked = true;
            _drawObject.Map = _relationMap;
        }

        private void InitMeasureAction()
        {
            if (_mapMeasure == null)
            {
                // Measures polygon area with running totals; like the Draw it is reused and only
                // rebound to the new map.
                _mapMeasure = new GISMapMeasure { ShowTotals = true, MeasureType = MeasureTypes.Area };
            }

            _mapMeasure.MyMap = _relationMap;
        }

        #endregion

        #region 命令

        public ICommand ButtonClickCmd
        {
            // Created on first read and then cached in the public field.
            get { return _buttonClickCmd ?? (_buttonClickCmd = new DelegateCommand(ExButtonClickCmd)); }
        }

        public ICommand DefaultScaleCmd
        {
            get { return _defaultScaleCmd ?? (_defaultScaleCmd = new DelegateCommand(ExDefaultScaleCmd)); }
        }

        private void ExDefaultScaleCmd(object param)
        {
            // The clicked element's second UserControl ancestor must carry a
            // GISMapExplorerOperator or a GISMapConfigOperator as DataContext; with neither, the
            // extent is left unchanged.
            var item = param as FrameworkElement;
            var toolBar = VisualHelper.GetParentElement<UserControl>(item);
            var containter = VisualHelper.GetParentElement<UserControl>(toolBar);
            var gisMapExplorerViewOper = containter.DataContext as GISMapExplorerOperator;
            var gisMapConfigViewOper = containter.DataContext as GISMapConfigOperator;

            GISMapSourceOperator gisMapSourceOperator = null;
            if (gisMapExplorerViewOper != null)
                gisMapSourceOperator = gisMapExplorerViewOper.GISMapSourceOper;
            if (gisMapConfigViewOper != null)
                gisMapSourceOperator = gisMapConfigViewOper.GISMapSourceOper;
            // CustomExtent is converted from geographic coordinates into the map's spatial
            // reference by WKID before it becomes the extent; _mapMeasure.MyMap is the same map as
            // _relationMap.
            if (gisMapSourceOperator != null)
                _mapMeasure.MyMap.Extent =  (Envelope)WebMercatorHepler.FromGeographic(_mapMeasure.MyMap.SpatialReference.WKID, gisMapSourceOperator.CustomExtent);
        }

        private void ExButtonClickCmd(object param)
        {
            // The parameter must be a boxed GISMapToolTypes, or the unboxing cast throws. A value
            // without a case still replaces _toolType but leaves Draw and measure as they were.
            _toolType = (GISMapToolTypes)param;
            switch (_toolType)
            {
                case GISMapToolTypes.MousePan:
                    {
                        _drawObject.IsEnabled = false;
                        _mapMeasure.IsActivated = false;
                        break;
                    }
                // The three rectangle tools only enable Draw; what each one does happens in
                // DrawDrawComplete.
                case GISMapToolTypes.RegionSelect:
                    {
                        _drawObject.IsEnabled = true;
                        _mapMeasure.IsActivated = false;
                        break;
                    }
                case GISMapToolTypes.RegionZoomIn:
                    {
                        _drawObject.IsEnabled = true;
                        _mapMeasure.IsActivated = false;
                        break;
                    }
                case GISMapToolTypes.RegionZoomOut:
                    {
                        _drawObject.IsEnabled = true;
                        _mapMeasure.IsActivated = false;
                        break;
                    }
                case GISMapToolTypes.Measure:
                    {
                        // While measuring, only the measure is active and Draw is off, so no
                        // selection or zoom rectangle is drawn.
                        _mapMeasure.IsActivated = true;
                        _drawObject.IsEnabled = false;
                        break;
                    }
            }
        }

        #endregion

        #region DrawComplete事件处理

        private void DrawDrawComplete(object sender, DrawEventArgs e)
        {
            // MousePan and Measure fall to default, and Draw is disabled for both of them.
            switch (_toolType)
            {
                case GISMapToolTypes.RegionSelect:
                    Select(e);
                    break;
                case GISMapToolTypes.RegionZoomIn:
                    _relationMap.ZoomTo(e.Geometry);
                    break;
                case GISMapToolTypes.RegionZoomOut:
                    ZoomOut(e);
                    break;
                default:
                    break;
            }
        }

        //查找图元
        private void Select(DrawEventArgs e)
        {
            if (e.Geometry.Extent == null) return;
            //这个前提是底图服务和业务数据源系统坐标系一样，不一样的话还需要转换
            var extent = (Envelope)WebMercatorHepler.ToGeographic(e.Geometry.Extent.SpatialReference.WKID, e.Geometry.Extent);
            // A graphic matches when its left edge lies between the rectangle's left and right
            // edges and its bottom and top lie within the rectangle's vertical range. The query is
            // deferred and runs only in the loop below, after any deselection.
            IEnumerable<Graphic> itemgraphic = from g in _graphicsLayer.Graphics
                                               where
                                                   g.Geometry.Extent.XMin >= extent.XMin &
                                                   g.Geometry.Extent.XMin <= extent.XMax &
                                                   g.Geometry.Extent.YMin >= extent.YMin &
                                                   g.Geometry.Extent.YMax <= extent.YMax
                                               select g;

            // Without either Ctrl key the old selection is cleared first; with Ctrl the rectangle
            // adds to it.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Copied to a list so that deselecting does not change the sequence being
                // iterated.
                List<Graphic> graphics = _graphicsLayer.SelectedGraphics.ToList();
                foreach (Graphic graphic in graphics)
                {
                    Graphic item = graphic;
                    SetGraphicSelected(item, false);
                }
            }

            foreach (Graphic graphic in itemgraphic)
            {
                Graphic item = graphic;
                SetGraphicSelected(item, true);
            }
        }

        private void SetGraphicSelected(Graphic graphic, bool isselected)
        {
            // Every graphic must carry a GISMapData under "ItemDataContext"; a missing or
            // different value makes the cast or the IsSelected assignment fail.
            graphic.Selected = isselected;
            var item = (GISMapData)graphic.Attributes["ItemDataContext"];
            item.IsSelected = isselected;
            // Runs once per newly selected graphic. With five hits the menus are rebuilt five
            // times, and the last pass sees the full selection.
            if (isselected) SetContextMenu();
        }

        //设置选择时右键菜单的选项
        private void SetContextMenu()
        {
            // One selected graphic gets the single-item menu. With several, the count of items
            // with IsInLPList is compared to the selection count, and in both outcomes every
            // selected item gets ManageMultiContextMenu. An empty selection leaves the menus
            // unchanged.
            if (_graphicsLayer.SelectionCount == 1)
            {
                foreach (Graphic graphic in _graphicsLayer.SelectedGraphics)
                {
                    var item = (GISMapData)graphic.Attributes["ItemDataContext"];
                    item.ManageSingeContextMenu();
                }
            }
            else if (_graphicsLayer.SelectionCount > 1)
            {
                var selectNumber =
                    _graphicsLayer.SelectedGraphics.Select(item => (GISMapData)item.Attributes["ItemDataContext"]).Count(mapItem => mapItem.IsInLPList);
                if (selectNumber == _graphicsLayer.SelectionCount)
                {
                    foreach (Graphic graphic in _graphicsLayer.SelectedGraphics)
                    {
                        var item = (GISMapData)graphic.Attributes["ItemDataContext"];
                        item.ManageMultiContextMenu();
                    }
                }
                else
                {
                    foreach (Graphic graphic in _graphicsLayer.SelectedGraphics)
                    {
                        var item = (GISMapData)graphic.Attributes["ItemDataContext"];
                        item.ManageMultiContextMenu();
                    }
                }
            }
        }

        //邻域放大
        private void ZoomOut(DrawEventArgs e)
        {
            // The smaller the drawn rectangle, the further the map zooms out. Aspect ratio decides
            // which side is used: for a 1000×500 map (ratio 2) and a 300×100 rectangle (ratio 3),
            // widths are used, scale is 1000/300 ≈ 3.33 and the new width is about 3333, centred
            // on the rectangle.
            Envelope myExtent = _relationMap.Extent;
            // The cast relies on the Draw's Rectangle mode producing an Envelope.
            var drawExtent = (Envelope)e.Geometry;
            MapPoint drawExtentCenter = drawExtent.GetCenter();
            double myScale = myExtent.Width / myExtent.Height;
            double drawExtentScale = drawExtent.Width / drawExtent.Height;
            Envelope newExtent;
            if (drawExtentScale > myScale)
            {
                double scale = myExtent.Width / drawExtent.Width;
                double newWidth = myExtent.Width * scale;
                // Both corners share the centre's Y, so the envelope has zero height and only its
                // width sets the zoom.
                newExtent =
                    new Envelope(new MapPoint(drawExtentCenter.X - newWidth / 2, drawExtentCenter.Y),
                                 new MapPoint(drawExtentCenter.X + newWidth / 2, drawExtentCenter.Y));
            }
            else
            {
                // Example: a 1000×500 map and a 100×100 rectangle (ratio 1 < 2) give scale 5 and a
                // new height of 2500 around the rectangle's centre, with zero width.
                double scale = myExtent.Height / drawExtent.Height;
                double newHeight = myExtent.Height * scale;
                newExtent =
                    new Envelope(new MapPoint(drawExtentCenter.X, drawExtentCenter.Y - newHeight / 2),
                                 new MapPoint(drawExtentCenter.X, drawExtentCenter.Y + newHeight / 2));
            }
            _relationMap.ZoomTo(newExtent);
        }

        #endregion
    }
}
