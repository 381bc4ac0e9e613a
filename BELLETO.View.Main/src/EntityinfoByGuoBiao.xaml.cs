/*
 * Code-behind for the EntityinfoByGuoBiao user control; it only loads the XAML layout and adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;
using ESRI.ArcGIS.Client.Geometry;
using Point = System.Windows.Point;
using BELLETO.Model.Common;

namespace BELLETO.View.Main
{
    public partial class EntityinfoByGuoBiao : UserControl
    {
        public EntityinfoByGuoBiao()
        {
            InitializeComponent();
        }
    }
}
