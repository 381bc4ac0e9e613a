/*
 * View model for one image file. It exposes the path, a bitmap built from that path on every read
 * of FileSource, and two commands that are created on first use. Both commands first hide the
 * window that hosts the element passed as the command parameter. One then publishes a
 * ShowWindowEvent for an image viewer window bound to this same object. The other opens Windows
 * Explorer with the file selected, or shows a message if the file no longer exists.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 图片控件的数据
    /// </summary>
    public class ImageExplorerData : ViewModelBase
    {
        /// <summary>
        /// 图片控件
        /// </summary>
        /// <param name="filename"></param>
        public ImageExplorerData(string filename)
        {
            _fileName = filename;
        }
        private readonly string _fileName;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }
        /// <summary>
        /// 图片源
        /// </summary>
        public System.Windows.Media.ImageSource FileSource
        {
            // Nothing is cached: each binding read calls GlobalMethod.CreateBitmapImage again.
            get
            {  
                return GlobalMethod.CreateBitmapImage(_fileName);
            }
        }
         /// <summary>
        /// 打开图片
        /// </summary>
        private ICommand _imageExplorerCmd;

        public ICommand ImageExplorerCmd
        {
            get
            {
                // The command is built on the first read and reused afterwards.
                return _imageExplorerCmd ??
                       (_imageExplorerCmd = new DelegateCommand(ExImageExplorerCmd));
            }
        }

        private void ExImageExplorerCmd(object param)
        { 
            CloseHostWindw(param); // 先关闭窗口
            // DataContext is this instance, so the viewer window binds to the same FileName and
            // FileSource; RefStr names the window to show.
            WindowData data = new WindowData
            {
                WinName = "图片查看",
                DataContext = this,
                RefStr = "ImageExplorerWin"
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Publish(data);
        }

        /// <summary>
        /// 文件浏览命令
        /// </summary>
        private ICommand _fileBrowserCmd;

        public ICommand FileBrowserCmd
        {
            get
            {
                return _fileBrowserCmd ??
                       (_fileBrowserCmd = new DelegateCommand(ExFileBrowserCmd));
            }
        }

        private void ExFileBrowserCmd(object param)
        {
            CloseHostWindw(param); // 先关闭窗口
            // The file is checked when the command runs, not when this object is made.
            if (!File.Exists(_fileName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("找不到对应的图像文件:" + _fileName);
            }
            else
            {
                // The /e,/select, switch makes Explorer open the containing folder with the file
                // highlighted; for C:\img\a.jpg the arguments become /e,/select,C:\img\a.jpg.
                var psi = new ProcessStartInfo("Explorer.exe")
                          {
                              Arguments = "/e,/select," + _fileName
                          };
                Process.Start(psi);
            }
        }

        /// <summary>
        /// 关闭浏览窗口
        /// </summary>
        /// <param name="obj"></param>
        private void CloseHostWindw(object obj)
        {
            // The parameter must be an element inside a window. Any other object, or an element
            // with no window, leaves every window as it is. Hide keeps the window object rather
            // than closing it.
            var element = obj as DependencyObject;
            if (element != null)
            {
                var hostWin = Window.GetWindow(element);
                if (hostWin != null) hostWin.Hide();
            }
        }
    }
}
