/*
 * Combo-style entity tree whose dropdown lives in PART_Popup. Once the control loads, it
 * subscribes to its host window so the popup closes when the window is deactivated, or when a
 * click lands away from the control, MyToogleBT and the popup's content.
 */
using System.Windows;
using WPFCtl.Common;
using BELLETO.View.Common;
using WPFCtl.Simple;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
	public partial class EntityComTreeCtl
	{
        public EntityComTreeCtl()
        {
            InitializeComponent();
            _windowHook = new HostWindowHook(this, MainWindowDeactivated, MainWindowPreviewMouseDown);
            // The host window is looked up in Loaded because Window.GetWindow returns null before
            // the control is placed in a window.
            Loaded += EntityComboTreeLoaded;
            Unloaded += EntityComboTreeUnloaded;
        }

        private readonly HostWindowHook _windowHook;

        void EntityComboTreeUnloaded(object sender, RoutedEventArgs e)
        {
            _windowHook.Detach();
        }

        void EntityComboTreeLoaded(object sender, RoutedEventArgs e)
        {
            HostPopupInitialized();
        }

        private void HostPopupInitialized()
        {
            // The tunnelling preview event lets the window see every mouse press before the
            // clicked element handles it.
            _windowHook.Attach();
        }

        private void MainWindowDeactivated(object sender, System.EventArgs e)
        {
            if (PART_Popup.IsOpen) PART_Popup.IsOpen = false;
        }

        private void MainWindowPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var testElement = e.OriginalSource as UIElement;
            if (testElement == null) return;
            var equalElement = VisualHelper.EqualParentElement(testElement, this);
            var equalElement2 = VisualHelper.EqualParentElement(testElement, MyToogleBT);
            var equalElement3 = VisualHelper.EqualParentElement(testElement, PART_Popup.Child);
            // The popup closes only when all three VisualHelper.EqualParentElement checks return
            // false and it is open.
            if (!equalElement && !equalElement2 && !equalElement3 && PART_Popup.IsOpen) PART_Popup.IsOpen = false;
        }
	}
}
