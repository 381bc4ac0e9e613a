/*
 * View model for a saved map favorite, which is either an area extent or a point. The constructor
 * picks the icon key from the favorite type and builds a tooltip with the coordinates. A
 * double-click moves the parent operator's map to the stored extent and resolution, or pans to the
 * stored point. Renames and deletes update the map model and save it right away.
 */
using System.Windows;
using ESRI.ArcGIS.Client.Geometry;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 标注实体类
    /// </summary>
    public class GISMapFavorite : ConfigControl
    {
        private readonly MGISMapFavorite _gisMapFavoriteItem;
        private readonly MGISMapAssist _gisMapA;

        public GISMapFavorite(MGISMapFavorite favorite, MGISMapAssist GISMapA)
        {
            _gisMapFavoriteItem = favorite;
            _gisMapA = GISMapA;
            // For example, a Point favorite gives the key GISMapPointIcoSource.
            ControlImageKey = string.Format("GISMap{0}IcoSource", favorite.FavoriteType.ToString());
            InitData();
            _mouseDoubleClickCommand = new DelegateCommand(ExMouseDoubleClickCommand);
        }

        protected sealed override void InitData()
        {
            switch (_gisMapFavoriteItem.FavoriteType)
            {
                case MGISMapFavoriteTypes.Area:
                    // The tooltip lists Left, Top, Right and Bottom in that order. Types other
                    // than these two leave it unchanged.
                    ControlToolTip = string.Format("范围：({0},{1}) ({2},{3})", _gisMapFavoriteItem.Extent.Left,
                        _gisMapFavoriteItem.Extent.Top,
                        _gisMapFavoriteItem.Extent.Right, _gisMapFavoriteItem.Extent.Bottom);
                    break;
                case MGISMapFavoriteTypes.Point:
                    ControlToolTip = string.Format("点位：({0},{1})", _gisMapFavoriteItem.Longitude,
                        _gisMapFavoriteItem.Latitude);
                    break;
            }
        }

        public string Name
        {
            get { return _gisMapFavoriteItem.Name; }
            set
            {
                // A name that another favorite already uses is ignored, but the save and the
                // notification still run.
                SetFavoriteName(value);
                _gisMapA.SaveData();
                NotifyChange();
            }
        }

        private void SetFavoriteName(string value)
        {
            if (!ConfigHepler.NameContains(_gisMapA.GISMapM.MapFavoriteList, _gisMapFavoriteItem, value))
                _gisMapFavoriteItem.Name = value;
        }

        protected void ExMouseDoubleClickCommand(object param)
        {
            // The parent must be a GISMapFavoriteOperator, or the cast throws.
            GISMapFavoriteOperator gisMapFavoriteOper = (GISMapFavoriteOperator)ParentObject;
            switch (_gisMapFavoriteItem.FavoriteType)
            {
                case MGISMapFavoriteTypes.Area:
                    MapPoint mapPointLT = new MapPoint(_gisMapFavoriteItem.Extent.Left, _gisMapFavoriteItem.Extent.Top);
                    MapPoint mapPointRB = new MapPoint(_gisMapFavoriteItem.Extent.Right,
                        _gisMapFavoriteItem.Extent.Bottom);
                    Envelope extent = new Envelope(mapPointLT, mapPointRB);
                    // The extent is set first, then the map zooms to the stored resolution.
                    gisMapFavoriteOper.MapElement.Extent = extent;
                    gisMapFavoriteOper.MapElement.ZoomToResolution(_gisMapFavoriteItem.Resolution);
                    break;
                case MGISMapFavoriteTypes.Point:
                    MapPoint mapPoint = new MapPoint(_gisMapFavoriteItem.Longitude, _gisMapFavoriteItem.Latitude);
                    gisMapFavoriteOper.MapElement.PanTo(mapPoint);
                    break;
            }
        }

        protected override void ExDelCommand()
        {
            // The parent moves the selection before the model and this node are removed. The
            // change is saved before the base delete runs.
            ParentObject.SetCurrentSimpleDel(null);
            _gisMapA.GISMapM.MapFavoriteList.Remove(_gisMapFavoriteItem);
            ParentObject.ObjectControlS.Remove(this);
            _gisMapA.SaveData();
            base.ExDelCommand();
        }

        /// <summary>
        /// Public entry point to the protected delete logic.
        /// </summary>
        public void OnDelCommand()
        {
            ExDelCommand();
        }
    }
}
