/*
 * Measuring on the GIS map: while IsActivated, each left click on MyMap adds a map point and a
 * right click starts over. The length of the clicked line (Distance) or the area of the polygon
 * it closes (Area) is worked out in map units and, with ShowTotals, shown as the map's tool tip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace BELLETO.View.Main
{
    public class GISMapMeasure
    {
        private readonly List<MapPoint> _points = new List<MapPoint>();
        private Map _myMap;
        private bool _isActivated;

        public bool ShowTotals { get; set; }

        public MeasureTypes MeasureType { get; set; }

        public Map MyMap
        {
            get { return _myMap; }
            set
            {
                if (_myMap != null)
                {
                    _myMap.MouseLeftButtonDown -= MapMouseLeftButtonDown;
                    _myMap.MouseRightButtonDown -= MapMouseRightButtonDown;
                }
                _myMap = value;
                _points.Clear();
                if (_myMap != null)
                {
                    _myMap.MouseLeftButtonDown += MapMouseLeftButtonDown;
                    _myMap.MouseRightButtonDown += MapMouseRightButtonDown;
                }
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                _points.Clear();
                if (_myMap != null) _myMap.ToolTip = null;
            }
        }

        /// <summary>
        /// 测量结果：Distance为折线长度，Area为多边形面积（地图单位）
        /// </summary>
        private double Total
        {
            get
            {
                double total = 0;
                for (int i = 1; i < _points.Count; i++)
                {
                    MapPoint a = _points[i - 1], b = _points[i];
                    total += MeasureType == MeasureTypes.Area
                                 ? a.X * b.Y - b.X * a.Y
                                 : Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
                }
                if (MeasureType != MeasureTypes.Area) return total;
                if (_points.Count < 3) return 0;
                MapPoint last = _points[_points.Count - 1], first = _points[0];
                return Math.Abs(total + last.X * first.Y - first.X * last.Y) / 2;
            }
        }

        private void MapMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isActivated) return;
            _points.Add(_myMap.ScreenToMap(e.GetPosition(_myMap)));
            if (ShowTotals)
                _myMap.ToolTip = MeasureType == MeasureTypes.Area ? "面积：" + Total.ToString("F2") : "距离：" + Total.ToString("F2");
        }

        private void MapMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isActivated) return;
            _points.Clear();
            _myMap.ToolTip = null;
        }
    }
}
