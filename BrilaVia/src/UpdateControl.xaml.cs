using System.Windows.Controls;

namespace BrilaVia
{
    /// <summary>
    /// UpdateControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UpdateControl()
        {
            InitializeComponent();
        }
    }
}
