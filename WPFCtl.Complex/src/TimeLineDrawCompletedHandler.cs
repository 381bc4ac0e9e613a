using System;
using System.Collections.Generic;

namespace WPFCtl.Complex
{
    /// <summary>
    /// Delegate TimeLineDrawCompletedHandler
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="WPFCtl.Complex.TimeLineDrawCompletedArgs" /> instance containing the event data.</param>
    public delegate void TimeLineDrawCompletedHandler(object sender, TimeLineDrawCompletedArgs e);
   
    /// <summary>
    /// Class TimeLineDrawCompletedArgs
    /// </summary>
    public partial class TimeLineDrawCompletedArgs
    {
        /// <summary>
        /// Gets or sets the text parts.
        /// </summary>
        /// <value>The text parts.</value>
        public List<string> TextParts { get; set; }

        /// <summary>
        /// Gets or sets the style.
        /// </summary>
        /// <value>The style.</value>
        public TimeLineTypes Style { get; set; }
        
        /// <summary>
        /// Gets or sets the width stretch ratio.
        /// </summary>
        /// <value>The width stretch ratio.</value>
        public double WidthStretchRatio { get; set; }
        /// <summary>
        /// Gets or sets the height stretch ratio.
        /// </summary>
        /// <value>The height stretch ratio.</value>
        public double HeightStretchRatio { get; set; }
    
        /// <summary>
        /// Gets or sets the adjusting value.
        /// </summary>
        /// <value>The adjusting value.</value>
        public DateTime AdjustingValue { get; set; }
      
    }
}
