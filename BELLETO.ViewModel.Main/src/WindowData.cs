using BELLETO.ViewModel.Base;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using System.Windows.Media;
using System.Windows;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 窗口数据
    /// </summary>
    public class WindowData
    {
        public WindowData()
        {
            this.IsDialog = true;
            this.Location = WindowStartupLocation.CenterScreen;
        }
        /// <summary>
        /// 窗口引用标识
        /// </summary>
        public string RefStr { get; set; }

        /// <summary>
        /// 窗口名称
        /// </summary>
        public string WinName { get; set; }

        /// <summary>
        /// 图标路径
        /// </summary>
        public ImageSource IconSource { get; set; }

        /// <summary>
        /// 窗口绑定数据
        /// </summary>
        public object DataContext { get; set; }

        /// <summary>
        /// 构造函数参数
        /// </summary>
        public object[] ConstructorParam { get; set; }

        /// <summary>
        /// 是否是win32窗口
        /// </summary>
        public bool IsWin32 { get; set; }

        /// <summary>
        /// 是否是模态窗口
        /// </summary>
        public bool IsDialog { get; set; }


        /// <summary>
        /// 窗口位置
        /// </summary>
        public WindowStartupLocation Location { get; set; }

    }
}
