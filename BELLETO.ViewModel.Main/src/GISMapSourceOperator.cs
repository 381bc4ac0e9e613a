/*
 * Edits the map data source. It shows one GISMapSource control for each GISMapSourceTypes value
 * over the shared MGISMapSource, and its bound bounds write straight through to that model. The
 * config command deep-copies the map assist and opens a popup on a second operator over the copy.
 * When that operator's ObjectNotified reaches EditObjectNotified, the layers, bounds, type and
 * URLs are copied back and saved, the controls are rebuilt, and SourceChanged is raised. OK checks
 * the bounds and, for ArcGIS sources, each layer's URL before notifying listeners.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using System.Windows.Input;
using ESRI.ArcGIS.Client.Geometry;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// GIS地图数据源操作器
    /// </summary>
    public class GISMapSourceOperator : ConfigControl
    {
        private readonly MGISMapAssist _gisMapA;

        /// <summary>
        /// This is the same instance as mGISMapA.GISMapM.GISMapSource, so the bound setters below
        /// change the model directly.
        /// </summary>
        private readonly MGISMapSource _gisMapSource;
        /// <summary>
        /// GIS地图数据源项
        /// </summary>
        public MGISMapSource GISMapSourceItem
        {
            get { return _gisMapSource; }
        }

        #region Combo源数据
        /// <summary>
        /// 地图浏览范围
        /// </summary>
        public Rect FullExtent;
        /// <summary>
        /// Built from the bounds on first access and cleared after an edit, so it is rebuilt from
        /// the new bounds.
        /// </summary>
        private Envelope _customExtent;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mGISMapA">GIS地图辅助类</param>
        public GISMapSourceOperator(MGISMapAssist mGISMapA)
        {
            this._gisMapA = mGISMapA;
            this._gisMapSource = mGISMapA.GISMapM.GISMapSource;
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected sealed override void InitData()
        {
            // Every control wraps the same model; InitData does not clear the list, so callers
            // clear ObjectControlS first.
            foreach (GISMapSourceTypes sType in Enum.GetValues(typeof(GISMapSourceTypes)))
            {
                this.ObjectControlS.Add(new GISMapSource(sType, this._gisMapSource));
            }
        }

        #region 视图绑定
        /// <summary>
        /// 地图浏览范围最小X坐标
        /// </summary>
        public double MinX
        {
            get { return this._gisMapSource.MinX; }
            set { this._gisMapSource.MinX = value; this.NotifyChange(); }
        }
        /// <summary>
        /// 地图浏览范围最小Y坐标
        /// </summary>
        public double MinY
        {
            get { return this._gisMapSource.MinY; }
            set { this._gisMapSource.MinY = value; this.NotifyChange(); }
        }
        /// <summary>
        /// 地图浏览范围最大X坐标
        /// </summary>
        public double MaxX
        {
            get { return this._gisMapSource.MaxX; }
            set { this._gisMapSource.MaxX = value; this.NotifyChange(); }
        }
        /// <summary>
        /// 地图浏览范围最大Y坐标
        /// </summary>
        public double MaxY
        {
            get { return this._gisMapSource.MaxY; }
            set { this._gisMapSource.MaxY = value; this.NotifyChange(); }
        }
        /// <summary>
        /// 自定义地图浏览范围
        /// </summary>
        public Envelope CustomExtent
        {
            get
            {
                return this._customExtent ??
                    (this._customExtent = new Envelope(this.MinX, this.MinY, this.MaxX, this.MaxY));
            }
        }
        #endregion

        #region Commnad
        private ICommand _configCmd;
        /// <summary>
        /// 配置命令
        /// </summary>
        public ICommand ConfigCmd
        {
            get
            {
                return this._configCmd ??
                    (this._configCmd = new DelegateCommand((param) => ExConfigCmd()));
            }
        }

        private void ExConfigCmd()
        {
            // Editing happens on a deep copy, so closing the popup without notifying leaves the
            // live model untouched; values come back only through EditObjectNotified.
            var clone = CloneCom.DeepCopy<MGISMapAssist>(this._gisMapA);
            var gomC = new GISMapSourceOperator(clone);
            gomC.ObjectNotified += EditObjectNotified;
            var popUpWR = new WindowData()
            {
                WinName = "GIS地图数据配置界面",
                RefStr = "GISSourceConfigCtl",
                DataContext = gomC
            };
            // The popup is requested through the event aggregator, with the copy's operator as its
            // DataContext.
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(popUpWR);
        }

        /// <summary>
        /// 编辑对象或新增对象后通知
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">事件参数</param>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // Only a GISMapSourceOperator sender causes the copy-back; the base handling and
            // SourceChanged run for any sender.
            var gmsOper = sender as GISMapSourceOperator;
            if(gmsOper != null)
            {
                // The layer list is cleared and refilled in place rather than replaced.
                this._gisMapSource.ArcGISLayerList.Clear();
                this._gisMapSource.ArcGISLayerList.AddRange(gmsOper._gisMapA.GISMapM.GISMapSource.ArcGISLayerList);
                this._gisMapSource.MaxX = gmsOper.MaxX;
                this._gisMapSource.MaxY = gmsOper.MaxY;
                this._gisMapSource.MinX = gmsOper.MinX;
                this._gisMapSource.MinY = gmsOper.MinY;
                this._gisMapSource.SourceType = gmsOper._gisMapSource.SourceType;
                this._gisMapSource.SourceUrl = gmsOper._gisMapSource.SourceUrl;
                this._gisMapSource.SourceBUrl = gmsOper._gisMapSource.SourceBUrl;
                // Saves, then resets the cached extent and rebuilds the controls so they show the
                // copied values.
                this._gisMapA.SaveData();
                this._customExtent = null;
                this.ObjectControlS.Clear();
                InitData();
            }

            base.EditObjectNotified(sender, e);

            OnSourceChanged();
        }

        /// <summary>
        /// 执行确定命令
        /// </summary>
        protected override void ExOKCommand()
        {
            // The bounds must be strictly increasing: MinX 10 with MaxX 10 is rejected, as is any
            // MinY that is not below MaxY.
            if (this.MinX >= this.MaxX || this.MinY >= this.MaxY)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("地图范围数值不合理，请修正！");
            }
            else
            {
                if (this._gisMapSource.SourceType == GISMapSourceTypes.ArcGIS)
                {
                    // For ArcGIS sources, the first layer with an empty SourceUrl shows a message
                    // with its Name and stops the OK.
                    foreach (var item in this._gisMapSource.ArcGISLayerList)
                    {
                        if (string.IsNullOrEmpty(item.SourceUrl))
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show(string.Format("{0}名称为空", item.Name));
                            return;
                        }
                    }
                }

                OnObjectNotified();

                base.ExOKCommand();
            }
        }
        #endregion

        /// <summary>
        /// 数据源更改后
        /// </summary>
        public event Action<GISMapSourceOperator> SourceChanged;
        private void OnSourceChanged()
        {
            if (SourceChanged != null)
                SourceChanged(this);
        }
    }
}
