/*
 * Lets the user select, drag and hover over graphics on an ArcGIS map through mouse events on the
 * map and its graphics layer. The constructor looks up the layer named "MyGraphicsLayer", and
 * OnAttached hooks all handlers only if that layer exists. A left press on a graphic, or on a list
 * item inside its popup, updates the selection through ElementMouseDown and records the press
 * point in geographic coordinates. The next map mouse move captures the mouse, and later moves
 * start a drag-and-drop of the selected encoder entities (Explorer) or shift the selected graphics
 * by the pointer delta (Config). Mouse up releases capture and clears the drag state. Popups
 * opened on hover are kept in _popups so that window activation, mouse capture and aggregator
 * events can show or hide them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ValroRio.Log;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ExtendCtl.ArcGIS;
using BELLETO.View.Common;
using BELLETO.ViewModel.Main;
using WPFCtl.Common;
using WPFCtl.Simple;
using BELLETO.Model.Common;

namespace BELLETO.View.Main
{
    public class GISMapItemControlHelper
    {
        private readonly Map _myMap;
        private readonly GraphicsLayer _graphicsLayer;
        private readonly ContentModels _contentModel;
        /// <summary>
        /// Popups opened by hovering; ShowPopup, window activation and the explore event set IsOpen
        /// on every entry, and mouse leave removes popups that are not locked.
        /// </summary>
        private List<Popup> _popups;
        /// <summary>
        /// Last pointer position in geographic coordinates; it is set on press, advanced on each
        /// Config move and set to null when no drag is pending, which stops the move handler.
        /// </summary>
        private MapPoint _oldpoint;
        /// <summary>
        /// Set by a press on a graphic and cleared by the first following move, after it captures
        /// the mouse, or by mouse up, so capture is taken once per press.
        /// </summary>
        private bool _ismousedown = false;

        public GISMapItemControlHelper(Map map, ContentModels model)
        {
            _myMap = map;
            _contentModel = model;
            // If the cast yields null, OnAttached hooks nothing and _popups stays null.
            _graphicsLayer = (GraphicsLayer)_myMap.Layers["MyGraphicsLayer"];
            OnAttached();
        }

        #region Behavior内容
 
        /// <summary>
        /// Runs from the constructor; a second call would add every handler again and fire each one
        /// twice.
        /// </summary>
        protected void OnAttached()
        {
            if (_graphicsLayer != null)
            {
                _popups = new List<Popup>();
                _myMap.PreviewMouseLeftButtonDown += MyMapPreviewMouseLeftButtonDown;
                _graphicsLayer.MouseLeftButtonDown += ElementMouseLeftButtonDown;
                _graphicsLayer.MouseRightButtonDown += ElementMouseRightButtonDown;
                _graphicsLayer.MouseEnter += _graphicsLayerMouseEnter;
                _graphicsLayer.MouseLeave += _graphicsLayerMouseLeave;
                //把mouseup和move都写在map中,防止鼠标移动过快模型有残影
                _myMap.PreviewMouseMove += ElementPreviewMouseMove;
                _myMap.PreviewMouseUp += ElementPreviewMouseLeftButtonUp;
                // Taking mouse capture at the start of a drag hides the popups through this
                // handler.
                _myMap.IsMouseCapturedChanged += MyMapIsMouseCapturedChanged;

                // Other views publish these events through the shared aggregator; location changes
                // show or hide the popups, and explore changes close and forget them.
                GlobalManager.EventAggreator.GetEvent<PopupLocationChangedEvent>().Subscribe(OnPopupLocationChanged);
                GlobalManager.EventAggreator.GetEvent<PopupIsExploreChangedEvent>().Subscribe(OnIsExploreChanged);
                Application.Current.MainWindow.Activated += MainWindowActivated;
            }
        }

        private void MainWindowActivated(object sender, EventArgs e)
        {
            // Only Activated is hooked, so this normally reopens every tracked popup when the main
            // window gains focus.
            if (Application.Current.MainWindow.IsActive)
            {
                foreach (var p in _popups)
                {
                    p.IsOpen = true;
                }
            }
            else
            {
                foreach (var p in _popups)
                {
                    p.IsOpen = false;
                }
            }
        }

        private void MyMapIsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The boxed new value reads "True" only when the map has just taken capture, which
            // happens on the first move after a press.
            if (e.NewValue.ToString() == "True")
            {
                ShowPopup(false);
            }
        }

        private void _graphicsLayerMouseLeave(object sender, GraphicMouseEventArgs e)
        {
            // The popup is searched in the visual tree of the element under the mouse; graphics
            // without a popup are ignored.
            var popup = VisualHelper.FindFirstVisualChild<Popup>((FrameworkElement)e.OriginalSource);
            if (popup == null) return;

            // Popup的lock复选框是未选择的才关闭
            var grid = popup.Child as Grid;
            // The popup's root Grid must contain a CheckBox named lockCheckBox; when it is
            // checked, the popup stays open after the mouse leaves.
            var lockCheck = VisualHelper.FindFirstVisualChild<CheckBox>(grid, "lockCheckBox");
            if (lockCheck.IsChecked.Value)
                return;

            popup.PlacementTarget = (FrameworkElement)e.OriginalSource;
            // The press handler is removed before closing so that the next mouse enter can add it
            // again without stacking a second copy.
            popup.PreviewMouseLeftButtonDown -= OnPopupPreviewMouseLeftButtonDown;
            popup.IsOpen = false;
            if (_popups.Contains(popup)) _popups.Remove(popup);
        }

        private void _graphicsLayerMouseEnter(object sender, GraphicMouseEventArgs e)
        {
            var popup = VisualHelper.FindFirstVisualChild<Popup>((FrameworkElement)e.OriginalSource);
            if (popup == null) return;

            popup.PlacementTarget = (FrameworkElement)e.OriginalSource;
            if(popup.IsOpen)
            {
                //Popup的鼠标移动事件会触发地理区域的鼠标移进,导致死循环
                return;
            }

            // Each opening adds the press handler once, and mouse leave removes it, so one press
            // runs it once.
            popup.PreviewMouseLeftButtonDown += OnPopupPreviewMouseLeftButtonDown;
            popup.IsOpen = true;
            if (!_popups.Contains(popup)) _popups.Add(popup);
        }

        private void OnPopupLocationChanged(bool isEnd)
        {
            ShowPopup(isEnd);
        }

        private void OnIsExploreChanged(bool isExplore)
        {
            // The bool is ignored; any change closes every tracked popup and empties the list on
            // the dispatcher thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var p in _popups)
                {
                    p.IsOpen = false;
                }
                _popups.Clear();
            }));
        }

        /// <summary>
        /// Handles presses inside a hover popup: check boxes and sources that are not ItemsControls
        /// pass through. Otherwise the ListBoxItem whose DataContext is a Graphic is selected as if
        /// the graphic itself were pressed, the press point is stored for dragging, and a
        /// SerialButton under the mouse runs its command and reopens the popups.
        /// </summary>
        private void OnPopupPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 点击按钮与CheckBox时不启用拖拽功能
            var checkBox = e.Source as CheckBox;
            if (checkBox != null) return;

            // 点击按钮,带参数的Command
            var serialButton = e.Source as ItemsControl;
            if (serialButton == null) return;

            // The ListBoxItem ancestor carries the Graphic as its DataContext; any other
            // DataContext ends the handler.
            var parentPopup = UIHelper.GetParentObject<ListBoxItem>((FrameworkElement)e.OriginalSource, "");
            var parentGraphic = parentPopup.DataContext as Graphic;
            if (parentGraphic == null) return;

            ElementMouseDown(parentGraphic);

            if (parentGraphic != null)
            {
                _ismousedown = true;
                var p = _myMap.ScreenToMap(e.GetPosition(_myMap));
                //_myMap.MapToScreen 操作之前如果没有对p做处理，会抛出异常
                _oldpoint = (MapPoint)WebMercatorHepler.ToGeographic(p.SpatialReference.WKID, p);
                var button = UIHelper.GetParentObject<SerialButton>((FrameworkElement)e.OriginalSource, "");
                if (button != null)
                    if (button.IsMouseOver)
                    {
                        button.Command.Execute(null);
                        ShowPopup(true);
                    }
            }

            // Marking the press handled keeps it from reaching the map and other handlers below
            // the popup.
            e.Handled = true;
        }

        /// <summary>
        /// Public so the owner can unhook the helper; nothing in this class calls it.
        /// </summary>
        public void OnDetaching()
        {
            if (_graphicsLayer != null)
            {
                _myMap.PreviewMouseLeftButtonDown -= MyMapPreviewMouseLeftButtonDown;
                _graphicsLayer.MouseLeftButtonDown -= ElementMouseLeftButtonDown;
                _graphicsLayer.MouseRightButtonDown -= ElementMouseRightButtonDown;
                _myMap.PreviewMouseMove -= ElementPreviewMouseMove;
                _myMap.PreviewMouseUp -= ElementPreviewMouseLeftButtonUp;

                _graphicsLayer.MouseEnter -= _graphicsLayerMouseEnter;
                _graphicsLayer.MouseLeave -= _graphicsLayerMouseLeave;

                Application.Current.MainWindow.Activated -= MainWindowActivated;
            }
        }

        /// <summary>
        /// 点击地图时,如果GraphicsLayer有两个及以上被选中,且CTL\Shift键为按下,全取消
        /// </summary>
        private void MyMapPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tempSource = (FrameworkElement)e.OriginalSource;
            // Presses on a Thumb or inside one keep the current selection.
            var thumb = tempSource.GetParentElement<Thumb>();
            if (thumb != null) return;
            // Example: three graphics selected and no modifier gives 3 > 1 and a mask of 0, so the
            // selection may be cleared; holding Ctrl makes the mask nonzero and keeps it.
            if (_graphicsLayer.SelectionCount > 1 &&
                (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
            {
                // A press on an element bound to GISMapData keeps the group, so several selected
                // items can be dragged together; any other press clears them all.
                if (tempSource.DataContext as GISMapData == null)//非绑定对象,删除全部
                    DelAllItem();
            }
        }
        /// Control\Shift转入GraphicsLayer的鼠标事件,整块三个Grid触发,最下层AreaFence事件上诉
        /// 事件包含ItemBox的子Grid触发的
        private void ElementMouseLeftButtonDown(object sender, GraphicMouseButtonEventArgs e)
        {
            // Runs for every press on the layer; the drag state below is only set when the layer
            // reports a graphic.
            ElementMouseDown(e.Graphic); 

            if (e.Graphic != null)
            {
                _ismousedown = true;
                // The point is turned from screen to map coordinates and then to geographic
                // coordinates, the same space that the move handler uses for deltas.
                var p = _myMap.ScreenToMap(e.GetPosition(_myMap));
                //_myMap.MapToScreen 操作之前如果没有对p做处理，会抛出异常
                _oldpoint = (MapPoint)WebMercatorHepler.ToGeographic(p.SpatialReference.WKID, p);
                e.Handled = true;//模型移动异常
            }
        }

        /// <summary>
        /// A right press only changes the selection, so the context menu applies to the graphic
        /// under the mouse; no drag starts.
        /// </summary>
        private void ElementMouseRightButtonDown(object sender, GraphicMouseButtonEventArgs e)
        {
            ElementMouseDown(e.Graphic);
        }

        /// <summary>
        /// 鼠标移动到Graphic时相应,Ctrl\Shift没按时,如果GraphicsLayer没有选中Graphic,先清除再选中移入对象
        /// </summary>
        private void ElementMouseDown(Graphic g)
        {
            // With Ctrl or Shift held, the graphic's selection toggles and others stay. With no
            // modifier, an unselected graphic replaces the whole selection, while an already
            // selected one leaves it unchanged so that a group drag can start from any member.
            if (g != null)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
                {
                    SetGraphicSelected(g, !g.Selected);
                }
                else
                {
                    if (!g.Selected)
                    {
                        if (!_graphicsLayer.SelectedGraphics.Contains(g))
                        {
                            DelAllItem();//先清除全部
                            SetGraphicSelected(g, true);
                        }
                    }
                }
            }
        }

        private void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The first move after a press on a graphic takes capture, so later moves still arrive
            // when the pointer leaves the map.
            if (_ismousedown && _graphicsLayer.SelectionCount > 0 && _oldpoint != null)
            {
                _myMap.CaptureMouse();//地图移动到外面上传地图事件有延时,需点击浏览取消捕捉
                _ismousedown = false;//防止Ctrl框选的时候设置到mouse
            }
            // Drag moves run only while the map holds capture, something is selected and a press
            // point is stored.
            if (_myMap.IsMouseCaptured && _graphicsLayer.SelectionCount > 0 && _oldpoint != null)
            {
                switch (_contentModel)
                {
                    case ContentModels.Explorer:
                        // DragDrop.DoDragDrop blocks until the drop ends; clearing _oldpoint
                        // afterwards lets each press start only one drag-and-drop.
                        SendDragData();
                        _oldpoint = null;
                        //Drag需要弹出
                        ShowPopup(true);
                        //丢失的鼠标点需要确认,否则下边的地图会误操作导致defaultProvider.GetNodes出异常
                        Mouse.Captured?.CaptureMouse();
                        break;
                    case ContentModels.Config://拖动只能单个操作,禁止多个操作
                        // Example: a stored point of (120.0, 30.0) and a new point of (120.5,
                        // 29.8) give a change of (0.5, -0.2), added to every selected graphic; the
                        // new point becomes the base for the next move.
                        var p = _myMap.ScreenToMap(e.GetPosition(_myMap));
                        var p1 = (MapPoint)WebMercatorHepler.ToGeographic(p.SpatialReference.WKID, p);
                        double horChange = p1.X - _oldpoint.X;
                        double verChange = p1.Y - _oldpoint.Y;
                        var ev = new DragDeltaEventArgs(horChange, verChange);
                        MoveThumbDragDelta(ev);
                        _oldpoint = p1;
                        break;
                }
            }
        }

        private void ElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //移动到地图边缘触发,Grid释放
            if (_myMap.IsMouseCaptured)
            {
                // Capture ends and both drag fields are reset, so the next move does nothing until
                // a new press.
                _myMap.ReleaseMouseCapture();
            }
            _oldpoint = null;
            _ismousedown = false;
        }

        #endregion

        #region PopUp

        /// <summary>
        /// GraphicsLayer中的Popup在GisMap中显示控制
        /// </summary>
        /// <param name="show"></param>
        private void ShowPopup(bool show)
        {
            // BeginInvoke queues the update on the UI dispatcher, so it runs after the current
            // handler returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var p in _popups)
                {
                    p.IsOpen = show;
                }
            }));
        }
        #endregion

        #region Data Operator

        /// <summary>
        /// Collects the entities of selected graphics whose related entity is an Encoder and links
        /// each back to its map data. The branch tests the graphic count, not the entity count: one
        /// selected graphic drags a single Entity, and more than one drags a List even if only one
        /// encoder is among them.
        /// </summary>
        private void SendDragData()
        {
            var entitys = new List<Entity>();
            foreach (var graphic in _graphicsLayer.SelectedGraphics)
            {
                var gdata = (GISMapData)graphic.Attributes["ItemDataContext"];
                if (gdata.RelationEntity != null && gdata.RelationEntity.EntityType == Model.ISDK.EntityTypes.Encoder)
                {
                    entitys.Add(gdata.RelationEntity);
                    gdata.RelationEntity.RelationObject = gdata;
                }
            }
            // No encoder is among the selection, so no drag starts.
            if (entitys.Count == 0) return;
            if (_graphicsLayer.SelectionCount == 1)
            {
                var entity = entitys[0];
                DragDrop.DoDragDrop(_myMap, entity, DragDropEffects.All);
            }
            else
            {
                DragDrop.DoDragDrop(_myMap, entitys, DragDropEffects.All);
            }
        }

        /// <summary>
        /// Adds the delta to each selected graphic's point in place and stores that point on the
        /// graphic's map data; the geometry must be a MapPoint, and each graphic must carry
        /// ItemDataContext.
        /// </summary>
        private void MoveThumbDragDelta(DragDeltaEventArgs e)
        {
            foreach (var item in _graphicsLayer.SelectedGraphics)
            {
                var mapPoint = (MapPoint)item.Geometry;//地图拖动可能不存在
                mapPoint.X += e.HorizontalChange;
                mapPoint.Y += e.VerticalChange;
                var gisMapItemModel = (GISMapData)item.Attributes["ItemDataContext"];//地图拖动可能不存在
                gisMapItemModel.MapPoint = mapPoint;
            }
        }

        /// <summary>
        /// One selected graphic gets the single-item menu; two or more each get the multi-item
        /// menu. Every graphic in the selection must carry GISMapData under ItemDataContext.
        /// </summary>
        private void SetContextMenu()
        {
            if (_graphicsLayer.SelectionCount == 1)
            {
                foreach (var item in _graphicsLayer.SelectedGraphics)
                {
                    var raw = item;
                    var gdata = (GISMapData)raw.Attributes["ItemDataContext"];
                    gdata.ManageSingeContextMenu();
                }
            }
            else if (_graphicsLayer.SelectionCount > 1)
            {
                foreach (var item in _graphicsLayer.SelectedGraphics)
                {
                    var raw = item;
                    var gdata = (GISMapData)raw.Attributes["ItemDataContext"];
                    gdata.ManageMultiContextMenu();
                }
            }
        }

        public void DelAllItem()
        {
            if (_graphicsLayer.SelectionCount > 0)
            {
                // The selection is copied first because deselecting removes items from
                // SelectedGraphics during the loop.
                var sel = _graphicsLayer.SelectedGraphics.ToList();
                foreach (var item in sel)
                {
                    SetGraphicSelected(item, false);
                }
            }
        }

        /// <summary>
        /// Sets the graphic's flag first, then the bound model's flag. Each new selection rebuilds
        /// the menus of every selected graphic, so selecting a second one switches both to the
        /// multi-item menu.
        /// </summary>
        public void SetGraphicSelected(Graphic graphic, bool isselected)
        {
            //防止代码控制时无法刷新UI
            graphic.Selected = isselected;
            //流动积分中的地图数据没有绑定
            var vdata = (GISMapData)graphic.Attributes["ItemDataContext"];
            // Graphics without ItemDataContext still change their own selection, but no model is
            // updated and no menu is built.
            if (vdata == null) return;
            vdata.IsSelected = isselected;
            if (isselected) SetContextMenu();
        }
        #endregion
    }
}
