// Stand-in for ESRI.ArcGIS.Client.Toolkit.InfoWindow (ArcGIS API for WPF toolkit): a content control shown
// while IsOpen, its bottom centre kept on the Anchor point of its map (it lies over the map, top-left aligned).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Toolkit
{
    public class InfoWindow : ContentControl
    {
        private Map _map;
        private MapPoint _anchor;
        private bool _isOpen;

        public InfoWindow()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Visibility = Visibility.Collapsed;
            SizeChanged += (sender, e) => Place();
        }

        /// <summary>
        /// Map, Anchor and IsOpen are plain properties in this stub, so unlike the toolkit's
        /// InfoWindow, where they are dependency properties, none of them can be the target of a
        /// binding.
        /// </summary>
        public Map Map
        {
            get { return _map; }
            set
            {
                if (_map != null)
                {
                    _map.ExtentChanged -= MapExtentChanged;
                }
                _map = value;
                if (_map != null)
                {
                    _map.ExtentChanged += MapExtentChanged;
                }
                Place();
            }
        }

        public MapPoint Anchor
        {
            get { return _anchor; }
            set
            {
                _anchor = value;
                Place();
            }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                Place();
            }
        }

        private void MapExtentChanged(object sender, ExtentEventArgs e)
        {
            Place();
        }

        private void Place()
        {
            bool shown = _isOpen && _map != null && _anchor != null && _map.Extent != null;
            Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
            if (shown)
            {
                var point = _map.MapToScreen(_anchor);
                RenderTransform = new TranslateTransform(point.X - ActualWidth / 2, point.Y - ActualHeight);
            }
        }
    }
}
