/*
 * Code-behind for the TV wall configuration control. Besides loading its markup, it handles a
 * press on the decoder button by clearing MultiDecoderBT's IsDock flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WPFCtl.Simple;
using ValroRio;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class TVWallConfigCtl : UserControl
    {
        public TVWallConfigCtl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 点击解码器按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiDecoderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // IsDock is written only when it is true, so a press while the button is not docked
            // changes nothing.
            if (MultiDecoderBT.IsDock)
                MultiDecoderBT.IsDock = false;
        }
    }
}
