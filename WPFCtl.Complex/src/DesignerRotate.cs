/*
 * Turns the selected items of a design surface when one of four corner grips in this control's
 * template is dragged. Applying the template hooks each grip's drag events. Drag start records the
 * pivot, the start vector and the base angle, and finds the selection through reflection. Each
 * drag step turns those values into a whole-degree increment and adds it to every selected item's
 * rotation. All of this shared state is only valid after a drag start.
 */
namespace WPFCtl.Complex
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// The designer rotate.
    /// </summary>
    public class DesignerRotate : Control
    {
        #region Fields

        /// <summary>
        /// The _center point.
        /// </summary>
        private Point _centerPoint;

        /// <summary>
        /// The _start vector.
        /// </summary>
        private Vector _startVector;

        /// <summary>
        /// The _initial angle.
        /// </summary>
        private double _initialAngle;

        /// <summary>
        /// The _designer canvas.
        /// </summary>
        private Canvas _designerCanvas;

        /// <summary>
        /// The _rotate transform.
        /// </summary>
        private RotateTransform _rotateTransform;

        /// <summary>
        /// The associated object.
        /// </summary>
        private FrameworkElement AssociatedObject;

        /// <summary>
        /// The _selected items.
        /// </summary>
        private IList _selectedItems;

        /// <summary>
        /// The _parent contain.
        /// </summary>
        private ItemsControl _parentContain;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes static members of the <see cref="DesignerRotate"/> class.
        /// </summary>
        static DesignerRotate()
        {
            // Makes the control take its look from the theme style keyed to its own type, which
            // must supply the four named grips.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerRotate), new FrameworkPropertyMetadata(typeof(DesignerRotate)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerRotate"/> class.
        /// </summary>
        public DesignerRotate()
        {
            this.Cursor = Cursors.Cross;
            // The link to the host item comes through the DataContext, so it is looked up again
            // whenever the DataContext changes.
            this.DataContextChanged += this.DesignerRotateDataContextChanged;
        }

        /// <summary>
        /// The designer rotate data context changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void DesignerRotateDataContextChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext is expected to be the item being rotated. Its templated parent
            // becomes the object whose properties are read by reflection at drag start.
            var associatedObject = this.DataContext as FrameworkElement;
            if (associatedObject != null)
                AssociatedObject = associatedObject.TemplatedParent as FrameworkElement;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The on apply template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null when a name is missing, and OnAttached skips anything that is
            // not a Thumb, so a template may leave out grips.
            var rotateTopLeft = Template.FindName("RotateTopLeft", this);
            var rotateTopRight = Template.FindName("RotateTopRight", this);
            var rotateBottomLeft = Template.FindName("RotateBottomLeft", this);
            var rotateBottomRight = Template.FindName("RotateBottomRight", this);
            OnAttached(rotateTopLeft);
            OnAttached(rotateTopRight);
            OnAttached(rotateBottomLeft);
            OnAttached(rotateBottomRight);
        }

        /// <summary>
        /// The on attached.
        /// </summary>
        /// <param name="control">
        /// The control.
        /// </param>
        protected void OnAttached(object control)
        {
            // Every grip shares the same two handlers, so a drag behaves the same whichever corner
            // starts it.
            var rotateThumb = control as Thumb;
            if (rotateThumb != null)
            {
                rotateThumb.DragDelta += this.RotateThumbDragDelta;
                rotateThumb.DragStarted += this.RotateThumbDragStarted;
            }
        }

        /// <summary>
        /// The rotate thumb drag started.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RotateThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            var designerItem = this.DataContext as FrameworkElement;

            if (designerItem != null)
            {
                // Positions are measured in the coordinate space of the item's direct parent. If
                // that parent is not a Canvas, no pivot or start vector is stored.
                _designerCanvas = VisualTreeHelper.GetParent(designerItem) as Canvas;

                if (_designerCanvas != null)
                {
                    e.Handled = true;
                    // The pivot is the item's RenderTransformOrigin turned into canvas
                    // coordinates. For example, a 100 by 50 item with origin (0.5, 0.5) pivots at
                    // its local point (50, 25), translated to the canvas.
                    _centerPoint = designerItem.TranslatePoint(
                                   new Point(
                                       designerItem.ActualWidth * designerItem.RenderTransformOrigin.X,
                                       designerItem.ActualHeight * designerItem.RenderTransformOrigin.Y),
                                   _designerCanvas);

                    Point startPoint = Mouse.GetPosition(_designerCanvas);
                    // The start vector runs from the pivot to the mouse. Each drag step measures
                    // its turn against this vector, not against the previous step.
                    _startVector = Point.Subtract(
                        startPoint, _centerPoint);

                    _rotateTransform = designerItem.RenderTransform as RotateTransform;

                    if (_rotateTransform == null)
                    {
                        // An item with no RotateTransform gets a zero-degree one, so the drag
                        // steps have a transform to read and the base angle is 0.
                        designerItem.RenderTransform = new RotateTransform(0);
                        _initialAngle = 0;
                    }
                    else
                    {
                        _initialAngle = _rotateTransform.Angle;
                    }
                }
                // The selection is read by reflection, and each missing property ends the lookup.
                // The selection fields then keep whatever an earlier drag stored.
                if (AssociatedObject == null) return;
                var propertyInfo = AssociatedObject.GetType().GetProperty("ParentControl");
                if (propertyInfo == null) return;
                var gp_ParentContainerValue = propertyInfo.GetValue(AssociatedObject, null);
                var propertyInfo1 = gp_ParentContainerValue.GetType().GetProperty("IsEditable");
                if (propertyInfo1 == null) return;
                var propertyInfo2 = AssociatedObject.GetType().GetProperty("ParentContain");
                if (propertyInfo2 == null) return;
                var gp_ParentContainValue = propertyInfo2.GetValue(AssociatedObject, null);
                var propertyInfo3 = gp_ParentContainValue.GetType().GetProperty("SelectedItems");
                if (propertyInfo3 == null) return;
                // The selection list and its ItemsControl are both kept, because the drag steps
                // need the control to map each selected item to its container.
                _selectedItems = (IList)propertyInfo3.GetValue(gp_ParentContainValue, null);
                _parentContain = gp_ParentContainValue as ItemsControl;
            }
        }

        /// <summary>
        /// The rotate thumb drag delta.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RotateThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // A drag step does nothing unless a drag start found a canvas.
            var designerItem = this.DataContext as FrameworkElement;
            if (designerItem != null && _designerCanvas != null)
            {
                Point currentPoint = Mouse.GetPosition(_designerCanvas);
                Vector deltaVector = Point.Subtract(
                    currentPoint, _centerPoint);

                //获取角度
                double angle = Vector.AngleBetween(
                    _startVector, deltaVector);

                var dragDeltaRotateTransform = designerItem.RenderTransform as RotateTransform;

                double ldbTransAngle = 0.0;  //角度增量
                if (dragDeltaRotateTransform != null)
                {
                    //当前角度
                    var angleTemp = dragDeltaRotateTransform.Angle;   
                    // The target angle is the base angle plus the turn rounded to whole degrees.
                    // Math.Round rounds halves to even, so 44.5 becomes 44. For example, a base of
                    // 30 and a turn of 44.6 give a target of 75.
                    angle = _initialAngle + Math.Round(angle, 0);
                    // The increment is the target minus the item's current angle. With a target of
                    // 75 and a current angle of 70, every selected item turns 5 more degrees.
                    ldbTransAngle = angle - angleTemp;
                }
                // Requests a new layout pass for the dragged item while its rotation changes.
                designerItem.InvalidateMeasure();

                // Without a selection from drag start, the increment is worked out but never
                // applied.
                if (_selectedItems == null || _parentContain == null) return;

                foreach (var v in _selectedItems)
                {
                    //找到每个控件
                    var i = _parentContain.ItemContainerGenerator.ContainerFromItem(v) as ContentControl;
                    if (i == null)
                    {
                        continue;
                    }
                    // The rotation is applied to the element named ParentContent inside each
                    // container's template, not to the container itself.
                    var gp_ParentContent = i.Template.FindName(
                                               "ParentContent", i) as FrameworkElement;
                    //修改属性
                    if (gp_ParentContent != null)
                    {
                        var dragDeltaForEach = gp_ParentContent.RenderTransform as RotateTransform;
                        if (dragDeltaForEach == null)
                        {
                            // A selected item with no rotation yet gets a zero-degree
                            // RotateTransform before the increment is added.
                            gp_ParentContent.RenderTransform = new RotateTransform(0);
                            dragDeltaForEach = gp_ParentContent.RenderTransform as RotateTransform;
                        }
                        // Each item adds the same increment to its own angle, so the items keep
                        // their angle differences to one another.
                        dragDeltaForEach.Angle += ldbTransAngle;
                    }
                }
            }
        }

        #endregion
    }
}
