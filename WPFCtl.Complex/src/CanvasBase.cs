/*
 * Base of the items panels of a timeline row (TimeMarkCanvas, TimePointCanvas). Once loaded it
 * finds its row (_parentItem) and the row's TimelineBand (Band), follows the band's CurrentDateTime
 * and Orientation, and lays its children out again (BuildElements) when the children, the band's
 * size or its scale change; a change of CurrentDateTime only moves them (FixPositions).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WPFCtl.Common;

namespace WPFCtl.Complex
{
    public abstract class CanvasBase : Canvas
    {
        public static readonly DependencyProperty CurrentDateTimeProperty = DependencyProperty.Register("CurrentDateTime",
            typeof(DateTime), typeof(CanvasBase), new FrameworkPropertyMetadata(DateTime.Now, CurrentDateTimeChanged));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation",
            typeof(Orientation), typeof(CanvasBase), new FrameworkPropertyMetadata(Orientation.Vertical, OrientationChanged));

        protected ItemsBase _parentItem;

        protected CanvasBase()
        {
            Loaded += CanvasBaseLoaded;
        }

        public TimelineBand Band { get; private set; }

        public DateTime CurrentDateTime
        {
            get { return (DateTime)GetValue(CurrentDateTimeProperty); }
            set { SetValue(CurrentDateTimeProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>Sizes and places every child.</summary>
        protected abstract void BuildElements();

        /// <summary>Places every child for CurrentDateTime.</summary>
        protected abstract void FixPositions();

        private bool IsReady
        {
            get { return IsLoaded && Band != null && _parentItem != null; }
        }

        private void CanvasBaseLoaded(object sender, RoutedEventArgs e)
        {
            if (Band != null) return;
            _parentItem = ItemsControl.GetItemsOwner(this) as ItemsBase;
            Band = _parentItem == null ? null : _parentItem.GetParentElement<TimelineBand>();
            if (Band == null) return;
            SetBinding(CurrentDateTimeProperty, new Binding("CurrentDateTime") { Source = Band });
            SetBinding(OrientationProperty, new Binding("Orientation") { Source = Band });
            Band.SizeChanged += delegate { BuildElements(); };
            Band.NotifyBand += delegate { BuildElements(); };
            BuildElements();
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (IsReady) BuildElements();
        }

        private static void CurrentDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (CanvasBase)d;
            if (canvas.IsReady) canvas.FixPositions();
        }

        private static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (CanvasBase)d;
            if (canvas.IsReady) canvas.BuildElements();
        }
    }
}
