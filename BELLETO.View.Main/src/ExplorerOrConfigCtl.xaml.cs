/*
 * Toolbar user control with explorer and config buttons. It exposes an image and an
 * explorer/config flag as dependency properties, and it exposes the two buttons so outside code
 * can wire them up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BELLETO.View.Main
{
    /// <summary>
    /// ExplorerOrConfigCtl.xaml 的交互逻辑
    /// </summary>
    public partial class ExplorerOrConfigCtl
    {
        #region DependencyProperty
        /// <summary>
        /// No change callback, so setting it affects only what binds to it.
        /// </summary>
        public static readonly DependencyProperty ModuleImageProperty =
          DependencyProperty.Register(
           "ModuleImage", typeof(ImageSource), typeof(ExplorerOrConfigCtl),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true and binds two-way by default, so a binding writes back without
        /// Mode=TwoWay; nothing in this code-behind reacts to it.
        /// </summary>
        public static readonly DependencyProperty IsExplorerProperty =
          DependencyProperty.Register(
           "IsExplorer", typeof(bool), typeof(ExplorerOrConfigCtl),
            new FrameworkPropertyMetadata(true){BindsTwoWayByDefault =true});
        #endregion

        public ExplorerOrConfigCtl()
        {
            InitializeComponent();
        }

        #region Property
         public System.Windows.Media.ImageSource ModuleImage
        {
            get
            {
                return (ImageSource)GetValue(ModuleImageProperty);
            }
            set
            {
                SetValue(ModuleImageProperty, value);
            }
        }
         public bool IsExplorer
         {
             get
             {
                 return (bool)GetValue(IsExplorerProperty);
             }
             set
             {
                 SetValue(IsExplorerProperty, value);
             }
         }
         /// <summary>
         /// Returns the generated field; the markup creates a SerialRadioButton, which is returned
         /// here as a ToggleButton.
         /// </summary>
         public ToggleButton ExplorerBT
         {
             get { return this.explorerBT; }
         }

         public ToggleButton ConfigBT
         {
             get { return this.configBT; }
         }
        #endregion
    }
}
