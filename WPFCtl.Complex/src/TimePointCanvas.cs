/*
 * Lays out TimePointItem children once the canvas is loaded. Each item's cross-axis coordinate is
 * set to 0. FixPositions then puts it along the axis at half the band's length minus the pixel
 * offset of CurrentDateTime minus PointDateTime, so an item at the current time starts at the
 * centre.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    public class TimePointCanvas : CanvasBase
    {
        #region Method

        protected override void BuildElements()
        {
            if (this.IsLoaded)
            {
                foreach (TimePointItem item in this.Children)
                {
                    item.SetValue
                        (
                        this.Orientation == Orientation.Horizontal ? Canvas.TopProperty : Canvas.LeftProperty
                        , 0d);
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

        #endregion

        private void FixHorizontalPositions()
        {
            foreach (TimePointItem item in this.Children)
            {
                // Example: PixelWidth 400 and a point 50 pixels before CurrentDateTime give Left =
                // 200 - 50 = 150. A later point gives a negative offset and lands right of centre.
                double theOffset = Band.TimeSpanToPixels(CurrentDateTime - item.PointDateTime);
                double newLeft = Band.PixelWidth / 2 - theOffset;
                item.SetValue(Canvas.LeftProperty, newLeft);
            }
        }

        private void FixVerticalPositions()
        {
            foreach (TimePointItem item in this.Children)
            {
                Double theOffset = Band.TimeSpanToPixels(CurrentDateTime - item.PointDateTime);
                Double newTop = Band.PixelHeight / 2 - theOffset;
                item.SetValue(Canvas.TopProperty, newTop);
            }
        }
    }
}
