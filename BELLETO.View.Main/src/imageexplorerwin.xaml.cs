/*
 * Image viewer window that fits the picture to the screen on load, zooms around the cursor with
 * the wheel, pans by dragging, and closes on Escape or a close button. The zoom factor, the aspect
 * ratio and the drag anchor are kept in fields shared by these handlers. Each resize or move
 * repositions the close button, and each image resize briefly shows the zoom percentage.
 * InitImageSize must run before zooming or dragging, because it sets the canvas position and a
 * nonzero _oldScale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;
using System.Windows.Media.Effects;

namespace BELLETO.View.Main
{
    /// <summary>
    /// ImageExplorerWin.xaml 的交互逻辑
    /// </summary>
    public partial class ImageExplorerWin
    {
        /// <summary>
        /// Holds the source aspect ratio, width divided by height, which scales each wheel step.
        /// </summary>
        private double _sourceScale;
        private ScaleModes _scaleMode;
        /// <summary>
        /// Displayed width divided by source width before the current zoom, used to keep the cursor
        /// point fixed.
        /// </summary>
        private double _oldScale;
        private bool _ismouseDown;
        /// <summary>
        /// Grab point inside ImageContain. The element moves with the pointer, so this point stays
        /// fixed during a drag.
        /// </summary>
        private Point _oldPoint;

        public ImageExplorerWin()
        {
            InitializeComponent();
            AttachEvent();
        }

        private void AttachEvent()
        {
            MouseWheel += ImageExplorerWinMouseWheel;
            KeyDown +=ImageExplorerWinKeyDown;
            ImageContain.MouseDown+=ImageContainMouseDown;
            ImageContain.MouseMove+=ImageContainMouseMove; 
            ImageContain.MouseUp+=ImageContainMouseUp;
            ImageContain.SizeChanged+=ImageContainSizeChanged;
        }

        private void ImageExplorerWinKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Escape)
                Close();
        }

        private void ImageContainSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetCloseBT();  
        }

        /// <summary>
        /// Ignored while dragging. The step grows with the current zoom, and the target width is
        /// clamped to at least 160 px and to a zoom of 0.1 to 5. Example: source 800x600 shown 400
        /// wide (zoom 0.5, step 0.2), aspect 1.333, Delta 120 gives 400+32=432, so ss is 0.54 and
        /// the size becomes 432x324.
        /// </summary>
        private void ImageExplorerWinMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (MyImage.Source == null || ImageContain.IsMouseCaptured) return;
            double sWidth = MyImage.Source.Width;
            double sHeight = MyImage.Source.Height;
            double curScale;
            if (_scaleMode == ScaleModes.Width)
                curScale = ImageContain.ActualWidth/sWidth;
            else
                curScale = ImageContain.ActualHeight/sHeight;
            double deltaScale;
            if (curScale < 1)    deltaScale = 0.2;
            else if (curScale < 5)  deltaScale = 1;
            else if (curScale < 10) deltaScale = 2;
            else if (curScale < 15) deltaScale = 4;
            else if (curScale < 20) deltaScale = 6;
            else                    deltaScale = 8;


            double dscale = ImageContain.ActualWidth + e.Delta * deltaScale * _sourceScale;
            if (dscale < 160) dscale = 160;
            double ss = dscale / sWidth;
            if (ss < 0.1) ss = 0.1;
            else if (ss > 5) ss = 5;  
            ImageContain.Width = sWidth * ss;
            ImageContain.Height = sHeight * ss;
            Point ps = e.GetPosition(this);
            SetZoomPosition(_oldScale, ss, ps);
            _oldScale = ss;
        }

        /// <summary>
        /// Only a single left click arms a drag; a double click or any other button clears it.
        /// </summary>
        private void ImageContainMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1 && e.LeftButton == MouseButtonState.Pressed)
            {
                _ismouseDown = true;
                _oldPoint = e.GetPosition(ImageContain);
            }
            else
            {
                _ismouseDown = false;
                _oldPoint = new Point();
            }
        }

        private void ImageContainMouseMove(object sender, MouseEventArgs e)
        {
            // Capture starts on the first move after the press, so a press without movement never
            // captures the mouse.
            if (_ismouseDown)
            {
                ImageContain.CaptureMouse();
                _ismouseDown = false;
            }
            if (ImageContain.IsMouseCaptured)
            {
                var newPoint = e.GetPosition(ImageContain);
                if (!newPoint.Equals(_oldPoint))
                {
                    double ii = Canvas.GetLeft(ImageContain);
                    double jj = Canvas.GetTop(ImageContain);
                    ii += (newPoint.X - _oldPoint.X);
                    jj += (newPoint.Y - _oldPoint.Y);
                    // An axis is applied only while at least 160 px horizontally or 120 px
                    // vertically stays visible. A position of exactly 0 meets neither test and is
                    // not applied.
                    if ((ii < 0 && ii + ImageContain.ActualWidth >= 160) || (ii > 0 && ActualWidth - ii >= 160)) Canvas.SetLeft(ImageContain, ii);
                    if ((jj < 0 && jj + ImageContain.Height >= 120) || (jj > 0 && ActualHeight - jj >= 120)) Canvas.SetTop(ImageContain, jj);
                    SetCloseBT();
                }
            }
        }

        private void ImageContainMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_ismouseDown || ImageContain.IsMouseCaptured)
            {
                _ismouseDown = false;
                ImageContain.ReleaseMouseCapture();
                _oldPoint = new Point();
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shows the zoom as a percentage (0.54 becomes 54%), and the storyboard hides it again
            // after one second.
            double dScale=MyImage.ActualWidth/MyImage.Source.Width;
            string sScale = string.Format("{0:0%}", dScale);
            MyMsgBlock.Text = sScale;
            var sb = (Storyboard) FindResource("TipStoryboard");
            sb.Begin();
        }

        private void ImageLoaded(object sender, RoutedEventArgs e)
        {
            InitImageSize();
        }
        /// <summary>
        /// The image fits by width when it is wider in proportion than the screen or work area, and
        /// by height otherwise, shrinking only if it is larger. Example: 4000x3000 (aspect 1.33) in
        /// a 1920x1040 area (aspect 1.85) fits by height, giving 1386.7x1040.
        /// </summary>
        private void InitImageSize()
        {
            if (MyImage.Source == null)
            {

                TipGrid.Visibility = Visibility.Visible;
                MyMsgBlock.Text = "无预览图片";
            }
            else
            {
                TipGrid.Visibility = Visibility.Hidden;
                BTGrid.Visibility = Visibility.Hidden;
                double iWidth = MyImage.ActualWidth;
                double iHeight = MyImage.ActualHeight;
                ImageContain.Width = iWidth;
                ImageContain.Height = iHeight;

                double containWidth, containHeight;
                double imgScale = MyImage.Source.Width / MyImage.Source.Height;
                if (GlobalBinding.Instance.SysConfigOper.IsFullScreen)
                {
                    containWidth = SystemParameters.PrimaryScreenWidth;
                    containHeight = SystemParameters.PrimaryScreenHeight;                    
                }
                else
                {
                    containWidth = SystemParameters.WorkArea.Width;
                    containHeight = SystemParameters.WorkArea.Height;                    
                }
                double wlScale = containWidth / containHeight;
                _scaleMode = imgScale > wlScale ? ScaleModes.Width : ScaleModes.Height;
                if (_scaleMode == ScaleModes.Width && iWidth > containWidth)
                {
                    ImageContain.Width = containWidth;
                    ImageContain.Height = containWidth / imgScale;
                }
                if (_scaleMode == ScaleModes.Height && iHeight > containHeight)
                {
                    ImageContain.Width = containHeight * imgScale;
                    ImageContain.Height = containHeight;
                }
                _sourceScale = imgScale;
                _oldScale = ImageContain.Width/MyImage.Source.Width;
                SetPostion();    
            }

        }

        /// <summary>
        /// Centres the image in the window and puts the tip's top-left corner at the centre.
        /// </summary>
        private void SetPostion()
        {
            double wIndex = ActualWidth/2 - ImageContain.Width/2;
            double hIndex = ActualHeight/2 - ImageContain.Height/2;
            Canvas.SetLeft(ImageContain,wIndex);
            Canvas.SetTop(ImageContain,hIndex);
            Canvas.SetLeft(TipGrid,ActualWidth/2);
            Canvas.SetTop(TipGrid,ActualHeight/2);
        }
        /// <summary>
        /// Scales the offset from the anchor point by newscale/oldscale. Example: left 100, cursor
        /// 300, zoom 0.5 to 0.54 gives (100-300)/0.5*0.54+300=84.
        /// </summary>
        private void SetZoomPosition(double oldscale, double newscale, Point point)
        {
            double iinow = (double)ImageContain.GetValue(Canvas.LeftProperty);
            double jjnow = (double)ImageContain.GetValue(Canvas.TopProperty);
            double iinew = (iinow - point.X) / oldscale * newscale + point.X;
            double jjnew = (jjnow - point.Y) / oldscale * newscale + point.Y;
            ImageContain.SetValue(Canvas.LeftProperty, iinew);
            ImageContain.SetValue(Canvas.TopProperty, jjnew);
        }
        /// <summary>
        /// When the image passes the right edge or the top, the inner button would be off screen.
        /// The floating one is then shown 42 px from the right edge, clamped to the window, and 6
        /// px below the top.
        /// </summary>
        private void SetCloseBT()
        {
            double iinow = Canvas.GetLeft(ImageContain);
            double jjnow = Canvas.GetTop(ImageContain);
            if (iinow + ImageContain.ActualWidth > ActualWidth || jjnow < 0)
            {
                CloseBT.Visibility = Visibility.Hidden;
                BTGrid.Visibility = Visibility.Visible;
                double dwIndex = iinow + ImageContain.ActualWidth - 42;
                double dhIndex =jjnow  + 6;
                if (iinow + ImageContain.ActualWidth > ActualWidth) dwIndex = ActualWidth - 42;
                if (jjnow < 0) dhIndex = 6;
                Canvas.SetLeft(BTGrid, dwIndex);
                Canvas.SetTop(BTGrid, dhIndex);
            }
            else
            {
                CloseBT.Visibility = Visibility.Visible;
                BTGrid.Visibility = Visibility.Hidden;
            }
        }
    }
}
