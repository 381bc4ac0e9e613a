/*
 * Chooses the editor template for each map source from its SourceType, looking the template up by
 * key in the resources reachable from the container element.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using BELLETO.Model.Data;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 地图数据源控件选择器
    /// </summary>
    public class MapTypeDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 选择模版
        /// </summary>
        /// <param name="item">值</param>
        /// <param name="container">容器</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            GISMapSource mapSource = item as GISMapSource;
            FrameworkElement element = container as FrameworkElement;
            // A non-GISMapSource item or a non-FrameworkElement container yields null;
            // FindResource searches upward from the container and throws if the chosen key is not
            // defined.
            if (mapSource != null && element != null)
            {
                if (mapSource.SourceType == GISMapSourceTypes.ArcGIS) return element.FindResource("ArcGISDataTemplate") as DataTemplate;
                else if (mapSource.SourceType == GISMapSourceTypes.QinHai) return element.FindResource("QinhaiGISDataTemplate") as DataTemplate;
                else return element.FindResource("NormalDataTemplate") as DataTemplate;
            }
            else return null;
        }
    }
}
