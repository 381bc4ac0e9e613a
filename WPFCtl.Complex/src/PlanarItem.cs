/*
 * An item of a PlanarLayer, centred on its map point (PointX, PointY) at the map's scale. When the
 * layer is editable the item can be dragged (DesignerMoveHelper); its point follows it. Each change
 * of the point raises PointChangedEvent.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    public class PlanarItem : ListBoxItem
    {
        public static readonly DependencyProperty PointXProperty = DependencyProperty.Register("PointX",
            typeof(double), typeof(PlanarItem), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PointChanged));
        public static readonly DependencyProperty PointYProperty = DependencyProperty.Register("PointY",
            typeof(double), typeof(PlanarItem), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PointChanged));

        private PlanarLayer _parentLayer;
        /// <summary>Set while the item places itself, so that its own move is not read back as a new point.</summary>
        private bool _isPlacing;

        static PlanarItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlanarItem), new FrameworkPropertyMetadata(typeof(PlanarItem)));
        }

        public PlanarItem()
        {
            Focusable = false;
            // The centring offset depends on ActualWidth and ActualHeight, so every size change
            // places the item again.
            SizeChanged += delegate { Place(); };
            // Any change of Canvas.Left or Canvas.Top, including a drag, reaches Moved, which
            // turns the position back into a map point.
            DependencyPropertyDescriptor.FromProperty(Canvas.LeftProperty, typeof(PlanarItem)).AddValueChanged(this, Moved);
            DependencyPropertyDescriptor.FromProperty(Canvas.TopProperty, typeof(PlanarItem)).AddValueChanged(this, Moved);
        }

        public double PointX
        {
            get { return (double)GetValue(PointXProperty); }
            set { SetValue(PointXProperty, value); }
        }

        public double PointY
        {
            get { return (double)GetValue(PointYProperty); }
            set { SetValue(PointYProperty, value); }
        }

        public event EventHandler PointChangedEvent;

        public DesignerMoveHelper DesignerMove { get; private set; }

        public object ParentControl
        {
            get { return ParentContain; }
        }

        public object ParentContain
        {
            // Caches the owning layer once it is found; while the item is in no PlanarLayer it
            // stays null and the lookup is retried on each call.
            get { return _parentLayer ?? (_parentLayer = ItemsControl.ItemsControlFromItemContainer(this) as PlanarLayer); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Created only on the first template application, so a reapplied template keeps the
            // existing helper.
            if (DesignerMove == null) DesignerMove = new DesignerMoveHelper(this, MoveDistrictModes.Boundary, false);
            Place();
        }

        /// <summary>Centres the item on its point.</summary>
        public void Place()
        {
            // ParentContain fills _parentLayer, so _parentLayer is read only after it is known to
            // be non-null.
            var map = ParentContain == null ? null : _parentLayer.Map;
            if (map == null) return;
            // Guards the Canvas setters below, whose changes would otherwise come back through
            // Moved as a new point.
            _isPlacing = true;
            // For example, PointX 100 at Scale 2 with ActualWidth 20 gives Left 190, so the item's
            // centre sits at 200.
            Canvas.SetLeft(this, PointX * map.Scale - ActualWidth / 2);
            Canvas.SetTop(this, PointY * map.Scale - ActualHeight / 2);
            _isPlacing = false;
        }

        private void Moved(object sender, EventArgs e)
        {
            var map = ParentContain == null ? null : _parentLayer.Map;
            if (_isPlacing || map == null) return;
            _isPlacing = true;
            // The inverse of Place: Left 190 plus half of width 20 is 200, divided by Scale 2
            // gives PointX 100; with _isPlacing set, PointChanged skips Place but still raises
            // PointChangedEvent, once for X and once for Y when both change.
            PointX = (Canvas.GetLeft(this) + ActualWidth / 2) / map.Scale;
            PointY = (Canvas.GetTop(this) + ActualHeight / 2) / map.Scale;
            _isPlacing = false;
        }

        private static void PointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (PlanarItem)d;
            // The event is raised whether the change came from a drag or from outside; only an
            // outside change moves the item.
            if (!item._isPlacing) item.Place();
            if (item.PointChangedEvent != null) item.PointChangedEvent(item, EventArgs.Empty);
        }
    }
}
