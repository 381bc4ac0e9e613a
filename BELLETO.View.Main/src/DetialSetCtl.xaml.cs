/*
 * Hosts the detail settings panel; its constructor only loads the XAML content, and code adds no
 * other behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELLETO.Model.Data;
using BELLETO.Model.Common;

namespace BELLETO.View.Main
{
    /// <summary>
    /// 详细信息控件
    /// </summary>
    public partial class DetialSetCtl : UserControl
    {
        /// <summary>
        /// 详细信息显示控件
        /// </summary>
        public DetialSetCtl()
        {
            this.InitializeComponent();
        }
    }
}
