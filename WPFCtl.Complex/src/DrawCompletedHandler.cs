using System;
using System.Drawing;

namespace WPFCtl.Complex
{
    /// <summary>
    /// Delegate DrawCompletedHandler
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="WPFCtl.Complex.DrawCompletedArgs" /> instance containing the event data.</param>
    public delegate void DrawCompletedHandler(object sender, DrawCompletedArgs e);
    /// <summary>
    /// Delegate DrawHandler
    /// </summary>
    /// <param name="sender">The sender.</param>
    public delegate void DrawHandler(object sender);

    /// <summary>
    /// Class DrawCompletedArgs
    /// </summary>
     public partial class DrawCompletedArgs
    {
         /// <summary>
         /// Gets or sets the content bounds.
         /// </summary>
         /// <value>The content bounds.</value>
        public Rectangle ContentBounds { get; set; }
         /// <summary>
         /// Gets or sets the graphics.
         /// </summary>
         /// <value>The graphics.</value>
        public Graphics Graphics { get; set; }
    }
}
