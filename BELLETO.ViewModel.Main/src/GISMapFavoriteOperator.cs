/*
 * Manages saved map views. It holds one GISMapFavorite control for each MGISMapFavorite in the
 * shared map data. Its commands add a view taken from the current map and pan to typed
 * coordinates. Both commands read MapElement, so the map must be assigned before either one runs.
 * New favorites are appended to MapFavoriteList and saved through MGISMapAssist.SaveData, and
 * deletion is handed to the selected control.
 */
using System;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.ISDK;
using ExtendCtl.ArcGIS;
using System.Windows.Input;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// GIS地图预存视角控制器
    /// </summary>
    public class GISMapFavoriteOperator : ConfigControl
    {
        private readonly MGISMapAssist _gisMapA;

        /// <summary>
        /// Set from outside; the add and pan commands read its Extent, Resolution, SpatialReference
        /// and Layers.
        /// </summary>
        private Map _map;
        /// <summary>
        /// 地图元素
        /// </summary>
        public Map MapElement
        {
            get { return _map; }
            set { _map = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mGISMapA">GIS地图辅助类</param>
        public GISMapFavoriteOperator(MGISMapAssist mGISMapA)
        {
            this._gisMapA = mGISMapA;
            InitData();

            // The add command takes an MGISMapFavoriteTypes value as its parameter.
            this._addCommand = new DelegateCommand(ExAddCommand);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            // Controls are appended without clearing ObjectControlS first, and the constructor is
            // the only caller.
            foreach (MGISMapFavorite data in _gisMapA.GISMapM.MapFavoriteList)
            {
                this.ObjectControlS.Add(new GISMapFavorite(data, this._gisMapA) { ParentObject = this });
            }
        }

        private void ExAddCommand(object param)
        {
            // The parameter is cast directly, so it must be an MGISMapFavoriteTypes value.
            MGISMapFavoriteTypes fType = (MGISMapFavoriteTypes)param;

            MGISMapFavorite mData = null;
            switch (fType)
            {
                case MGISMapFavoriteTypes.Area:
                    mData = new MGISMapFavorite()
                    {
                        Name = ConfigHepler.GetFreeName(this._gisMapA.GISMapM.MapFavoriteList, "预存区域"),
                        FavoriteType = MGISMapFavoriteTypes.Area
                    };
                    // An area keeps the current extent with its corners rounded to three decimals,
                    // so an XMin of 120.123456 becomes 120.123; the current resolution is stored
                    // with it.
                    Point pmin = new Point(Math.Round(this.MapElement.Extent.XMin, 3), Math.Round(this.MapElement.Extent.YMin, 3));
                    Point pmax = new Point(Math.Round(this.MapElement.Extent.XMax, 3), Math.Round(this.MapElement.Extent.YMax, 3));
                    mData.Extent = new Rect(pmin, pmax);
                    mData.Resolution = this.MapElement.Resolution;
                    break;
                case MGISMapFavoriteTypes.Point:
                    mData = new MGISMapFavorite()
                    {
                        Name = ConfigHepler.GetFreeName(this._gisMapA.GISMapM.MapFavoriteList, "预存点位"),
                        FavoriteType = MGISMapFavoriteTypes.Point
                    };
                    // A point keeps the center of the current extent, with each coordinate rounded
                    // to three decimals.
                    var mp = this.MapElement.Extent.GetCenter();
                    mData.Longitude = Math.Round(mp.X, 3);
                    mData.Latitude = Math.Round(mp.Y, 3);
                    break;
                default:
                    break;
            }

            // The control is created first, then the model is appended to the shared list and
            // saved, and last the control is shown.
            GISMapFavorite control = new GISMapFavorite(mData, this._gisMapA) { ParentObject = this };
            this._gisMapA.GISMapM.MapFavoriteList.Add(mData);
            this._gisMapA.SaveData();
            this.ObjectControlS.Add(control);
        }

        /// <summary>
        /// 执行删除命令
        /// </summary>
        protected override void ExDelCommand()
        {
            // Deletion is handed to the selected favorite control; nothing happens if no favorite
            // is selected.
            var control = _currentObject as GISMapFavorite;
            if(control != null)
            {
                control.OnDelCommand();
            }
        }

        /// <summary>
        /// Longitude and latitude typed in for the pan command, taken as geographic degrees.
        /// </summary>
        double _longitude;
        /// <summary>
        /// 经度
        /// </summary>
        public double Longitude
        {
            get { return this._longitude; }
            set
            {
                this._longitude = value;
                this.NotifyChange();
            }
        }

        double _latitude;
        /// <summary>
        /// 纬度
        /// </summary>
        public double Latitude
        {
            get { return this._latitude; }
            set
            {
                this._latitude = value;
                this.NotifyChange();
            }
        }

        #region Command
        public ICommand _panToPointCmd;
        public ICommand PanToPointCmd
        {
            get
            {
                return this._panToPointCmd ??
                    (this._panToPointCmd = new DelegateCommand((param) => ExPanToPointCmd()));
            }
        }

        private void ExPanToPointCmd()
        {
            // The typed coordinates are taken as WGS 84 (WKID 4326) and converted to the map's
            // spatial reference before any check.
            MapPoint mp = new MapPoint(this._longitude, this._latitude,
                new SpatialReference(4326));
            MapPoint mp1 = (MapPoint)WebMercatorHepler.FromGeographic(
                MapElement.SpatialReference.WKID,
                mp);
            // An infinite converted coordinate means the input was out of the conversion's range;
            // X is reported first, and no pan happens.
            if (double.IsInfinity(mp1.X) || double.IsInfinity(mp1.Y))
            {
                if (double.IsInfinity(mp1.X))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("经度超出了坐标换算范围，请调整后再执行定位！");
                    return;
                }
                else if(double.IsInfinity(mp1.Y))
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("纬度超出了坐标换算范围，请调整后再执行定位！");
                    return;
                }
            }

            //检测超出地图图层范围
            if(this.MapElement.Layers != null && 
                this.MapElement.Layers.Count >0)
            {
                // The first layer's full extent sets the allowed range, so a Y above YMax shows
                // the latitude message and stops the pan; with no layers this check is skipped.
                var fEnv = this.MapElement.Layers[0].FullExtent;
               
                if(mp1.X < fEnv.XMin || mp1.X > fEnv.XMax)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("经度超出了地图坐标范围，请调整后再执行定位！");
                    return;
                }
                if (mp1.Y < fEnv.YMin || mp1.Y > fEnv.YMax)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("纬度超出了地图坐标范围，请调整后再执行定位！");
                    return;
                }
            }

            this.MapElement.PanTo(mp1);
        }
        #endregion
    }
}
