/*
 * Creates the control by running InitializeComponent on its XAML in the constructor; the class
 * body declares no fields, properties or handlers beyond that.
 */
#region using
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using BELLETO.ViewModel.Main;
#endregion

namespace BELLETO.View.Main
{
    /// <summary>
    /// 图层资料配置用户控件.
    /// </summary>
    public partial class GISSourceConfigCtl    
    {
        #region 初始化
        /// <summary>
        /// 初始化<see cref="GISSourceConfigCtl"/>类的新实例.
        /// </summary>
        public GISSourceConfigCtl()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
