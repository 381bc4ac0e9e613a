/*
 * Draws a dashed rubber-band rectangle over a PlanarMap while the left mouse button is dragged,
 * and selects the PlanarItems it touches. Each mouse move records the end point, redraws the
 * rectangle from the fixed start point, and rechecks every item in every PlanarLayer. Mouse-up
 * ends the drag, calls OnSelectedEnd on the last layer visited, and removes the adorner from its
 * AdornerLayer. The rectangle lives on a Canvas that is the adorner's only visual child.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interactivity;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;

namespace WPFCtl.Complex
{
    public class BoxSelectionAdorner : Adorner
    {
        /// <summary>
        /// Fixed when the adorner is built; if null, no rectangle is drawn and nothing is selected.
        /// </summary>
        private readonly Point? _startPoint;
        private Point? _endPoint;
        private readonly Rectangle _rubberband;
        private readonly VisualCollection _visuals;
        private readonly PlanarMap _designerMap;
        private readonly Canvas _adornerCanvas;
        /// <summary>
        /// Set to the last layer whose container was found in UpdateSelection; only that layer gets
        /// OnSelectedEnd on mouse-up.
        /// </summary>
        private PlanarLayer CurrentLayer;

        /// <summary>
        /// The only child added to _visuals is the canvas, so this is 1.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        public BoxSelectionAdorner(PlanarMap designerMap, Point? dragStartPoint) : base(designerMap)
        {
            _designerMap = designerMap;
            _startPoint = dragStartPoint;

            // A Transparent brush, unlike a null background, keeps the canvas hit-testable, so
            // mouse events reach the adorner across its whole area.
            _adornerCanvas = new Canvas { Background = Brushes.Transparent };
            _visuals = new VisualCollection(this);
            _visuals.Add(_adornerCanvas);

            _rubberband = new Rectangle();
            _rubberband.Stroke = Brushes.Navy;
            _rubberband.StrokeThickness = 1;
            _rubberband.StrokeDashArray = new DoubleCollection(new double[] { 2.0 });

            _adornerCanvas.Children.Add(_rubberband);

            this.Cursor = Cursors.Cross;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture keeps move and up events coming to the adorner when the pointer leaves
                // its bounds.
                if (!this.IsMouseCaptured) this.CaptureMouse();

                _endPoint = e.GetPosition(this);

                UpdateRubberband();

                UpdateSelection();

                // Marking the preview event handled stops elements underneath from also reacting
                // to the drag.
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();

                AdornerLayer adornerLayer = this.Parent as AdornerLayer;

                // If the parent is not an AdornerLayer, capture is still released but the adorner
                // stays and OnSelectedEnd is not called.
                if (adornerLayer != null)
                {
                    if (CurrentLayer != null)
                        CurrentLayer.OnSelectedEnd(false, null);

                    adornerLayer.Remove(this);
                }
            }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // The canvas is stretched to the full arranged size so the rectangle can be placed
            // anywhere over the map.
            _adornerCanvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        private void UpdateRubberband()
        {
            var startPoint = _startPoint;
            var endPoint = _endPoint;

            if (startPoint.HasValue && endPoint.HasValue)
            {

                // The corners are normalized for any drag direction, e.g. start (10,40) and end
                // (4,20) give left 4, top 20, width 6, height 20.
                double x = Math.Min(startPoint.Value.X, endPoint.Value.X);
                double y = Math.Min(startPoint.Value.Y, endPoint.Value.Y);
                double width = Math.Abs(startPoint.Value.X - endPoint.Value.X);
                double height = Math.Abs(startPoint.Value.Y - endPoint.Value.Y);

                _rubberband.Width = width;
                _rubberband.Height = height;

                Canvas.SetLeft(_rubberband, x);
                Canvas.SetTop(_rubberband, y);
            }
        }

        private void UpdateSelection()
        {
            var startPoint = _startPoint;
            var endPoint = _endPoint;

            if (startPoint.HasValue && endPoint.HasValue)
            {
                // Rect built from two points normalizes the corners the same way as
                // UpdateRubberband.
                Rect r = new Rect(startPoint.Value, endPoint.Value);

                foreach (var ls in _designerMap.Items)
                {
                    var layer = _designerMap.ItemContainerGenerator.ContainerFromItem(ls) as PlanarLayer;
                    if (layer != null)
                    {
                        CurrentLayer = layer;

                        foreach (var item in layer.Items)
                        {
                            PlanarItem planaritem = layer.ItemContainerGenerator.ContainerFromItem(item) as PlanarItem;
                            if (planaritem != null)
                            {
                                // Bounds come in the item's own coordinates and are moved into
                                // _designerMap space so they can be compared with r.
                                Rect itemRect = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(planaritem);
                                Rect itemBounds = planaritem.TransformToAncestor(_designerMap).TransformBounds(itemRect);

                                // Any overlap selects an item, and items outside are deselected on
                                // every move, so shrinking the box drops them again.
                                if (r.IntersectsWith(itemBounds))
                                {
                                    planaritem.IsSelected = true;
                                }
                                else
                                {
                                    planaritem.IsSelected = false;
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
