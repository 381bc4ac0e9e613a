/*
 * Groups map graphics into cluster summary graphics and remembers which summary each member went
 * into. For each cluster, OnCreateGraphic places a ClusterSymbol from the application resources at
 * the cluster point and colours it with the flare brushes. It stores the member count, size,
 * background brush and member collection as attributes. InitMapTip fills ClustererGraphicDic with
 * member→summary pairs, and ClusterGraphicsAsync empties it before each new clustering pass.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class GISMapClusterer : GraphicsClusterer
    {   
        private double size;
        private Brush flareBackground;
        private Brush flareForeground;
        private int maximumFlareCount;
        /// <summary>
        /// Maps each member graphic that has a GISMapData to its cluster's summary graphic; rebuilt
        /// on every clustering pass.
        /// </summary>
        private Dictionary<Graphic, Graphic> clustererGraphicDic;
        public GISMapClusterer()
        {
            // The default size is 20, so both symbol offsets below come to 10.
            this.Size = 20;
            this.ClustererGraphicDic = new Dictionary<Graphic, Graphic>();
        }

        #region Properties
        public double Size
        {
            get { return size; }
            set { size = value; }
        }
        public Brush FlareBackground
        {
            get { return flareBackground; }
            set { flareBackground = value; }
        }
        public Brush FlareForeground
        {
            get { return flareForeground; }
            set { flareForeground = value; }
        }
        public int MaximumFlareCount
        {
            get { return maximumFlareCount; }
            set { maximumFlareCount = value; }
        }
        public Dictionary<Graphic, Graphic> ClustererGraphicDic
        {
            get { return clustererGraphicDic; }
            set { clustererGraphicDic = value; }
        }
        #endregion
        protected override Graphic OnCreateGraphic(
          GraphicCollection cluster, MapPoint point, int maxClusterCount)
        {
            var count = cluster.Count;
            var brush = FlareBackground;
            //这里用查找的图元是不够的，因为用的Template那块不确定有多大，没办法计算出效果和Symbol的关系，所以全写成Symbol形式的
            var symbol1 = (ClusterSymbol)Application.Current.TryFindResource("MyClusterSymbol");
            symbol1.OffsetX = Size / 2;
            symbol1.OffsetY = Size / 2;
            symbol1.FillColor = FlareBackground;
            symbol1.ForeColor = FlareForeground;
            var clusterSummaryGraphic = new Graphic
            {
                Symbol = symbol1,
                Geometry = point
            };

            // "Count" is the number of members, e.g. 5 for a cluster of five points; "Color" holds
            // FlareBackground.
            clusterSummaryGraphic.Attributes.Add("Count", count);
            clusterSummaryGraphic.Attributes.Add("Size", Size);
            clusterSummaryGraphic.Attributes.Add("Color", brush);
            var mapDatas = InitMapTip(clusterSummaryGraphic, cluster);
            // The tip receives the whole member collection, not the GISMapData list.
            clusterSummaryGraphic.Attributes.Add("TipDataContext", cluster);
            return clusterSummaryGraphic;
        }

        private List<GISMapData> InitMapTip(Graphic graphic, GraphicCollection cluster)
        {
            var mapDatas = new List<GISMapData>();
            foreach (var item in cluster)
            {
                var mapData = (GISMapData)item.Attributes["ItemDataContext"];
                // Members whose "ItemDataContext" is null are skipped. Add throws if the same
                // member graphic is recorded twice within one pass.
                if (mapData != null)
                {
                    mapDatas.Add(mapData);
                    ClustererGraphicDic.Add(item,graphic);
                }
            }
            return mapDatas;
        }

        public override void ClusterGraphicsAsync(IEnumerable<Graphic> graphics, double resolution)
        {
            // Clearing before the base pass keeps stale member→summary pairs and duplicate keys
            // out of the dictionary.
            ClustererGraphicDic.Clear();
            base.ClusterGraphicsAsync(graphics,resolution);
        }
    }

}
