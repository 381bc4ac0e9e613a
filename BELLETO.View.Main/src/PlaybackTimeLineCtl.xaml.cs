/*
 * Turns a span drawn on the timeline band into a download. Spans under five seconds are rejected
 * with a message. Otherwise any open download-management window is closed, and OpenManageWin is
 * called on a TimeLineRegionOperator built from the span and the TimePlayControl's encoder and
 * level ID. Dragging the band seeks: pressing and releasing run the TimePlayControl's MouseDownCmd
 * and MouseUpCmd, and the drag moves the band's current time by the time dragged across.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using BELLETO.ViewModel.Main;
using WPFCtl.Complex;
using WPFCtl.Simple;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    public partial class PlaybackTimeLineCtl : UserControl
    {
        public PlaybackTimeLineCtl()
        {
            InitializeComponent();
        }

        private void TimelineBandDragStart(Point point)
        {
            (DataContext as TimePlayControl)?.MouseDownCmd.Execute(null);
        }

        private void TimelineBandDragMove(Point previous, Point point)
        {
            double pixels = Band.Orientation == Orientation.Horizontal ? previous.X - point.X : previous.Y - point.Y;
            Band.CurrentDateTime = Band.CurrentDateTime.AddMilliseconds(pixels / Band.TimeSpanToPixels(TimeSpan.FromMilliseconds(1)));
        }

        private void TimelineBandDragStop(Point point)
        {
            (DataContext as TimePlayControl)?.MouseUpCmd.Execute(null);
        }

        private void TimelineBandDrawTimeCompleted(object sender, TimeLineDrawCompletedArgs e)
        {
            // The string round trip drops fractions of a second, so 10:00:00.900 to 10:00:05.100
            // counts as exactly 5 seconds and passes.
            DateTime startDateTime = Convert.ToDateTime(e.StartDateTime.ToString("yyyy-MM-dd HH:mm:ss")); 
            DateTime endDateTime = Convert.ToDateTime(e.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss")); 
            if ((endDateTime-startDateTime).TotalSeconds < 5)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("时间跨度小于5秒，下载数据无效");
                return;
            }

            DownloadManageCtl.CloseDownloadManageWin();
            FrameworkElement fe = (FrameworkElement) sender;
            TimePlayControl control = fe.DataContext as TimePlayControl;
            if (null != control)
            {
                TimeLineRegionOperator tlOperator = new TimeLineRegionOperator(startDateTime,endDateTime,control.RelationEncoder,control.TimePlayCtrlItem.LevelID);
                tlOperator.OpenManageWin();
            }
        }
    }
}
