/*
 * Lays out TimeMarkItem children as bars, but only once the canvas is loaded. Length along the
 * axis comes from End minus Start through Band.TimeSpanToPixels, raised to at least 3 pixels;
 * thickness comes from _parentItem.Space; the cross-axis coordinate is 0. FixPositions then puts
 * each bar's start edge at half the band's length minus the pixel offset of CurrentDateTime minus
 * StartDateTime.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public class TimeMarkCanvas : CanvasBase
    {
        protected override void BuildElements()
        {
            if (this.IsLoaded)
            {
                foreach (TimeMarkItem item in this.Children)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        //根据tray的大小计算宽度, 并给定最小宽度 
                        item.Width = Math.Max(3, Band.TimeSpanToPixels(item.EndDateTime - item.StartDateTime));
                        item.Height = _parentItem.Space;
                        item.SetValue(Canvas.TopProperty, 0d);
                    }
                    else
                    {
                        item.Height = Math.Max(3, Band.TimeSpanToPixels(item.EndDateTime - item.StartDateTime));
                        item.Width = _parentItem.Space;
                        item.SetValue(Canvas.LeftProperty, 0d);
                    }
                }
                FixPositions();
            }
        }

        protected override void FixPositions()
        {
            if (Orientation == Orientation.Horizontal)
                FixHorizontalPositions();
            else
                FixVerticalPositions();
        }

        private void FixHorizontalPositions()
        {
            foreach (TimeMarkItem item in this.Children)
            {
                // Example: PixelWidth 400 and a start 100 pixels before CurrentDateTime give Left
                // = 200 - 100 = 100, so the bar begins left of centre. A start after
                // CurrentDateTime gives a negative offset and lands right of centre.
                Double theOffset = Band.TimeSpanToPixels(CurrentDateTime - item.StartDateTime);
                Double newLeft = Band.PixelWidth / 2 - theOffset;
                item.SetValue(Canvas.LeftProperty, newLeft);
            }
        }

        private void FixVerticalPositions()
        {
            foreach (TimeMarkItem item in this.Children)
            {
                Double theOffset = Band.TimeSpanToPixels(CurrentDateTime - item.StartDateTime);
                Double newTop = Band.PixelHeight / 2 - theOffset;
                item.SetValue(Canvas.TopProperty, newTop);
            }
        }
    }
}
