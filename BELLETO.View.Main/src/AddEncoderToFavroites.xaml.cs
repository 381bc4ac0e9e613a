/*
 * Code-behind for the AddEncoderToFavroites control; it only loads the XAML layout, with no
 * further logic here.
 */
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Data;
using BELLETO.View.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using WPFCtl.Simple;

namespace BELLETO.View.Main
{
    public partial class AddEncoderToFavroites
    {
        public AddEncoderToFavroites()
        {
            InitializeComponent();
        }
    }
}
