/*
 * A floor-plan map: an image (MapSource) with layers of items (PlanarLayer) on it. Map coordinates
 * are pixels of the source image; Scale is screen pixels per map unit. The image and the layers sit
 * in PART_Content, which MapControlHelper pans (Canvas.Left/Top inside PART_Canvas) and zooms (its
 * Width/Height). SetMapGlobalData reads Scale, CenterPoint and Extent back from PART_Content and
 * places the items again; setting Extent or CenterPoint moves the map.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(PlanarLayer))]
    [TemplatePart(Name = "PART_Content", Type = typeof(FrameworkElement))]
    public class PlanarMap : ItemsControl
    {
        public static readonly DependencyProperty MapSourceProperty = DependencyProperty.Register("MapSource",
            typeof(ImageSource), typeof(PlanarMap), new FrameworkPropertyMetadata(null, MapSourceChanged));
        public static readonly DependencyProperty ScaleModelProperty = DependencyProperty.Register("ScaleModel",
            typeof(ScaleModes), typeof(PlanarMap), new FrameworkPropertyMetadata(ScaleModes.Width));
        public static readonly DependencyProperty ToolModeProperty = DependencyProperty.Register("ToolMode",
            typeof(ToolModes), typeof(PlanarMap), new FrameworkPropertyMetadata(ToolModes.Pan, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale",
            typeof(double), typeof(PlanarMap), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register("CenterPoint",
            typeof(Point), typeof(PlanarMap), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CenterPointChanged));
        public static readonly DependencyProperty ExtentProperty = DependencyProperty.Register("Extent",
            typeof(Rect), typeof(PlanarMap), new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ExtentChanged));
        public static readonly DependencyProperty DefautExtendProperty = DependencyProperty.Register("DefautExtend",
            typeof(Rect), typeof(PlanarMap), new FrameworkPropertyMetadata(Rect.Empty));
        public static readonly DependencyProperty MapProportionProperty = DependencyProperty.Register("MapProportion",
            typeof(double), typeof(PlanarMap), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MapProportionDiscribleProperty = DependencyProperty.Register("MapProportionDiscrible",
            typeof(string), typeof(PlanarMap), new FrameworkPropertyMetadata("m"));

        private MapControlHelper _controlHelper;
        /// <summary>Set while the map writes CenterPoint and Extent from its own position.</summary>
        private bool _isReading;

        static PlanarMap()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlanarMap), new FrameworkPropertyMetadata(typeof(PlanarMap)));
        }

        public PlanarMap()
        {
            SizeChanged += delegate { if (_controlHelper != null) _controlHelper.Restrict(); };
        }

        public ImageSource MapSource
        {
            get { return (ImageSource)GetValue(MapSourceProperty); }
            set { SetValue(MapSourceProperty, value); }
        }

        public ScaleModes ScaleModel
        {
            get { return (ScaleModes)GetValue(ScaleModelProperty); }
            set { SetValue(ScaleModelProperty, value); }
        }

        public ToolModes ToolMode
        {
            get { return (ToolModes)GetValue(ToolModeProperty); }
            set { SetValue(ToolModeProperty, value); }
        }

        /// <summary>Screen pixels per map unit.</summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>The map point at the centre of the control.</summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        /// <summary>The part of the map the control shows, in map coordinates.</summary>
        public Rect Extent
        {
            get { return (Rect)GetValue(ExtentProperty); }
            set { SetValue(ExtentProperty, value); }
        }

        /// <summary>The extent shown at the start; the whole map unless set.</summary>
        public Rect DefautExtend
        {
            get
            {
                var extent = (Rect)GetValue(DefautExtendProperty);
                return extent.IsEmpty ? FullExtend : extent;
            }
            set { SetValue(DefautExtendProperty, value); }
        }

        /// <summary>The whole map: the source image, or the control's own size without one.</summary>
        public Rect FullExtend
        {
            get
            {
                return MapSource == null ? new Rect(0, 0, ActualWidth, ActualHeight)
                    : new Rect(0, 0, MapSource.Width, MapSource.Height);
            }
        }

        /// <summary>Real length of one screen pixel, for measuring.</summary>
        public double MapProportion
        {
            get { return (double)GetValue(MapProportionProperty); }
            set { SetValue(MapProportionProperty, value); }
        }

        /// <summary>The unit of MapProportion, shown after a measured length.</summary>
        public string MapProportionDiscrible
        {
            get { return (string)GetValue(MapProportionDiscribleProperty); }
            set { SetValue(MapProportionDiscribleProperty, value); }
        }

        /// <summary>The scale at which the whole map fills the control along the ScaleModel side.</summary>
        public double SourceScale
        {
            get
            {
                var full = FullExtend;
                if (full.Width <= 0 || full.Height <= 0) return 1;
                return ScaleModel == ScaleModes.Height ? ActualHeight / full.Height : ActualWidth / full.Width;
            }
        }

        public FrameworkElement PartContent { get; private set; }

        /// <summary>A point on the content (a layer) to map coordinates.</summary>
        public Point ToPoint(Point point)
        {
            return new Point(point.X / Scale, point.Y / Scale);
        }

        /// <summary>A map point to a point on the content.</summary>
        public Point FromPoint(Point point)
        {
            return new Point(point.X * Scale, point.Y * Scale);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PartContent = Template.FindName("PART_Content", this) as FrameworkElement;
            if (PartContent == null) return;
            Canvas.SetLeft(PartContent, 0);
            Canvas.SetTop(PartContent, 0);
            _controlHelper = new MapControlHelper(this, MoveDistrictModes.Boundary);
            CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, _controlHelper.ZoomIn));
            CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, _controlHelper.ZoomOut));
            CommandBindings.Add(new CommandBinding(NavigationCommands.Zoom, _controlHelper.Original));
            CommandBindings.Add(new CommandBinding(ComponentCommands.MoveRight, _controlHelper.East));
            CommandBindings.Add(new CommandBinding(ComponentCommands.MoveUp, _controlHelper.North));
            CommandBindings.Add(new CommandBinding(ComponentCommands.MoveLeft, _controlHelper.West));
            CommandBindings.Add(new CommandBinding(ComponentCommands.MoveDown, _controlHelper.South));
            Loaded += delegate { Extent = DefautExtend; };
        }

        /// <summary>Reads Scale, CenterPoint and Extent from the content's place and size, and places the items.</summary>
        public void SetMapGlobalData()
        {
            if (PartContent == null) return;
            var full = FullExtend;
            double width = double.IsNaN(PartContent.Width) ? PartContent.ActualWidth : PartContent.Width;
            double height = double.IsNaN(PartContent.Height) ? PartContent.ActualHeight : PartContent.Height;
            if (full.Width <= 0 || full.Height <= 0 || width <= 0) return;
            Scale = ScaleModel == ScaleModes.Height ? height / full.Height : width / full.Width;
            double left = Canvas.GetLeft(PartContent), top = Canvas.GetTop(PartContent);
            _isReading = true;
            CenterPoint = new Point((ActualWidth / 2 - left) / Scale, (ActualHeight / 2 - top) / Scale);
            Extent = new Rect(-left / Scale, -top / Scale, ActualWidth / Scale, ActualHeight / Scale);
            _isReading = false;
            foreach (var item in Items)
            {
                var layer = ItemContainerGenerator.ContainerFromItem(item) as PlanarLayer;
                if (layer != null) layer.PlaceItems();
            }
        }

        private static void MapSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (PlanarMap)d;
            if (map.IsLoaded) map.Extent = map.DefautExtend;
        }

        private static void CenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (PlanarMap)d;
            if (map._isReading || map._controlHelper == null) return;
            map._controlHelper.PanToPoint((Point)e.NewValue);
            map.SetMapGlobalData();
        }

        /// <summary>Zooms so that the extent fills the control along the ScaleModel side, centred on it.</summary>
        private static void ExtentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (PlanarMap)d;
            var extent = (Rect)e.NewValue;
            if (map._isReading || map.PartContent == null || extent.IsEmpty || extent.Width <= 0 || extent.Height <= 0) return;
            var full = map.FullExtend;
            double scale = map.ScaleModel == ScaleModes.Height ? map.ActualHeight / extent.Height : map.ActualWidth / extent.Width;
            if (scale <= 0) return;
            map.PartContent.Width = full.Width * scale;
            map.PartContent.Height = full.Height * scale;
            Canvas.SetLeft(map.PartContent, map.ActualWidth / 2 - (extent.X + extent.Width / 2) * scale);
            Canvas.SetTop(map.PartContent, map.ActualHeight / 2 - (extent.Y + extent.Height / 2) * scale);
            map.SetMapGlobalData();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PlanarLayer();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PlanarLayer;
        }
    }
}
