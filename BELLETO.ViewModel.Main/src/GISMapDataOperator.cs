/*
 * Holds the map items of one layer group as GISMapData children and keeps the stored model list,
 * the view-model tree and the shared MMapDataForVMDic consistent. InitData wraps each stored
 * MMapData, and in config mode also registers it in the shared dictionary unless it is already
 * there. New placements come from AddEntity, either with a given point or through AddEntityByDC
 * from the current map centre, shifted so that repeated adds do not stack; each addition is saved
 * at once. SetDelState handles the removal side by resetting the device and dropping its
 * dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ExtendCtl.ArcGIS;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using WPFCtl.Common;

namespace BELLETO.ViewModel.Main
{
    public class GISMapDataOperator : ObjectControl
    {
        private readonly MGISMapDataGroup _gisMapDataGroup;
        private readonly MGISMapAssist _gisMapA;
        private readonly EntityOperator _entityOper;
        private readonly ContentModels _contentModel;

        #region 公开字段
        //图层资料组数据实体
        public MGISMapDataGroup GISMapDataGroupItem { get { return _gisMapDataGroup; } }
        #endregion

        #region 构造函数

        public GISMapDataOperator(MGISMapDataGroup mGISMapEntityLayer, MGISMapAssist mGISMapA)
        {
            _gisMapDataGroup = mGISMapEntityLayer;
            _gisMapA = mGISMapA;
            _contentModel = ContentModels.Explorer;
            InitData();
        }

        public GISMapDataOperator(MGISMapDataGroup mGISMapEntityLayer, MGISMapAssist mGISMapA, EntityOperator entityOper)
        {
            _gisMapDataGroup = mGISMapEntityLayer;
            _gisMapA = mGISMapA;
            _entityOper = entityOper;
            _contentModel = ContentModels.Config;
            InitData();
        }
        #endregion

        #region 实现父类函数

        /// <summary>
        /// Explorer items are never put in the shared dictionary. In config mode an item already
        /// registered keeps its earlier view model, though the new one is still added to this tree.
        /// </summary>
        protected sealed override void InitData()
        {
            GISMapData mapData;
            foreach (var mGISMapEntity in _gisMapDataGroup.MapDataList)
            {
                mapData = null;
                if (_contentModel == ContentModels.Explorer)
                {
                    mapData = new GISMapData(mGISMapEntity, _gisMapA) {ParentObject = this};
                }

                if (_contentModel == ContentModels.Config)
                {
                    mapData = new GISMapData(mGISMapEntity, _gisMapA, _entityOper) { ParentObject = this };
                    if (!_gisMapA.MMapDataForVMDic.Keys.Contains(mGISMapEntity))
                        _gisMapA.MMapDataForVMDic.Add(mGISMapEntity, mapData);
                }
                ObjectControlS.Add(mapData);
            }
            base.InitData();
        }

        #endregion

        /// <summary>
        /// Unlike InitData, this registers the item in the shared dictionary without checking for
        /// an existing key; the list, tree and dictionary are all updated before SaveData.
        /// </summary>
        private void AddMapItem(MMapData item)
        {
            _gisMapDataGroup.MapDataList.Add(item);
            var mapData = new GISMapData(item, _gisMapA, _entityOper) { ParentObject = this };
            ObjectControlS.Add(mapData);
            _gisMapA.MMapDataForVMDic.Add(item, mapData);
            _gisMapA.SaveData();
        }

        /// <summary>
        /// The entity type is converted to EntityDataTypes by enum name, so Enum.Parse throws if no
        /// member has that name. Point X is stored as longitude and Y as latitude.
        /// </summary>
        public void AddEntity(MapPoint point, Entity encoder)
        {
            //添加地图实体
            MMapData mapData = new MMapData()
            {
                Name = encoder.ControlName,
                ObjName = encoder.EntityItem.ObjName,
                EntityObjectType = (EntityDataTypes)Enum.Parse(typeof(EntityDataTypes), encoder.EntityItem.EntityType.ToString()),
                IsPTZ = encoder.EntityItem.IsPTZ,
                Longitude = point.X,
                Latitude = point.Y
            };
            AddMapItem(mapData);
        }

        /// <summary>
        /// Goes up two UserControl ancestors from the sender to find the map editor control by
        /// name, then the map inside it.
        /// </summary>
        public void AddEntityByDC(object sender, Entity encoder)
        {
            FrameworkElement element = sender as FrameworkElement;
            var userCtl = VisualHelper.GetParentElement<UserControl>(element);
            var userCt2 = VisualHelper.GetParentElement<UserControl>(userCtl);
            var userCtl2 = (UserControl)userCt2.FindName("MyGISMapMapEditCtl");
            if (userCtl2 != null)
            {
                var myMap = (Map)userCtl2.FindName("MyMap");
                //提示
                if (myMap == null)
                {
                    const string desp = "添加对象【{0}({1})】失败，请先配置地图服务";
                    string msg = String.Format(desp, encoder.ControlName, encoder.HandleString);
                    GlobalMethod.SetCurrentStatusInfo(new StatusInfo() { Description = msg });
                }
                else
                {
                    // The visible map centre is converted to geographic coordinates using the
                    // map's WKID.
                    MapPoint mapPoint = (MapPoint)WebMercatorHepler.ToGeographic(myMap.SpatialReference.WKID, myMap.Extent.GetCenter());
                    //如果与当前的点重了，偏移显示到另外一处
                    if (mapPoint.Equals(_gisMapA.MapCenterPoint))
                    {
                        _gisMapA.IntCount += 1;
                    }
                    else
                    {
                        _gisMapA.MapCenterPoint = mapPoint;
                        _gisMapA.IntCount = 0;
                    }
                    MapPoint mapPoit1 = new MapPoint();
                    MapPoint mapPoint2 = mapPoint;
                    // The offset is 50 pixels per earlier add at this centre, times the map
                    // resolution (map units per pixel). For example, IntCount 2 at resolution 10
                    // gives 1000 units on each axis; after ToGeographic the X value is added and
                    // the Y value subtracted, which moves the point right and down.
                    mapPoit1.X = 50 * _gisMapA.IntCount * myMap.Resolution; //手动添加地图时的偏移
                    mapPoit1.Y = 50 * _gisMapA.IntCount * myMap.Resolution;
                    MapPoint orientationPos = (MapPoint)WebMercatorHepler.ToGeographic(myMap.SpatialReference.WKID, mapPoit1);
                    mapPoint2.X += orientationPos.X;
                    mapPoint2.Y -= orientationPos.Y;

                    //添加信息到地图管理文件
                    AddEntity(mapPoint2, encoder);
                }
            }
        }

        /// <summary>
        /// For each item, a device still found in the entity tree goes back to Normal state and is
        /// marked as not added on its GIS control; the dictionary entry is removed in either case.
        /// </summary>
        public void SetDelState(List<MMapData> mMapItems)
        {
            foreach (var mapData in mMapItems)
            {
                var handle = GlobalSDKData.EntityA.GetHandleString(mapData.ObjName);
                var encoder = _entityOper.GetObjectControl(handle) as Entity;
                if (encoder != null)
                {
                    encoder.EntityState = EntityStates.Normal; //设置添加灰色
                    encoder.GISMapEncoderCtrl.SetEncoderUnAdded(); //设置不可拖动状态
                }
                _gisMapA.MMapDataForVMDic.Remove(mapData);
            }
        }

    }
}
