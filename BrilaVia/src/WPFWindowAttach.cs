/*
 * Declares four attached properties that XAML can set on any dependency object, here with
 * window-related names: a use type, a button thickness, a title visibility flag and a bar tooltip.
 * Each one is a registered DependencyProperty paired with static Set and Get methods named to the
 * WPF attached-property pattern, which lets markup write WPFWindowAttach.Name on an element. No
 * property-changed callback is registered, so setting a value only stores it on the element for
 * later reads or bindings.
 */
using System.Windows;
namespace BrilaVia
{
    public enum WindowUseTypes
    {
        Normal,
        Win32,
    }
    public static class WPFWindowAttach
    {
        /// <summary>
        /// Unset elements read Normal from the metadata default, so the cast in GetUseType always
        /// has an enum value to unbox.
        /// </summary>
        public static readonly DependencyProperty UseTypeProperty = DependencyProperty.RegisterAttached("UseType", typeof(WindowUseTypes), typeof(WPFWindowAttach), new PropertyMetadata(WindowUseTypes.Normal));
        public static void SetUseType(DependencyObject dp, WindowUseTypes value)
        {
            dp.SetValue(WPFWindowAttach.UseTypeProperty, value);
        }
        public static WindowUseTypes GetUseType(DependencyObject dp)
        {
            return (WindowUseTypes)dp.GetValue(WPFWindowAttach.UseTypeProperty);
        }

        public static readonly DependencyProperty ButtonThicknessProperty = DependencyProperty.RegisterAttached("ButtonThickness", typeof(Thickness), typeof(WPFWindowAttach), new PropertyMetadata(new Thickness(0)));
        public static void SetButtonThickness(DependencyObject dp, Thickness value)
        {
            dp.SetValue(WPFWindowAttach.ButtonThicknessProperty, value);
        }
        public static Thickness GetButtonThickness(DependencyObject dp)
        {
            return (Thickness)dp.GetValue(WPFWindowAttach.ButtonThicknessProperty);
        }

        public static readonly DependencyProperty IsTitleShowProperty = DependencyProperty.RegisterAttached("IsTitleShow", typeof(bool), typeof(WPFWindowAttach), new PropertyMetadata(true));

        public static void SetIsTitleShow(DependencyObject dp, bool value)
        {
            dp.SetValue(WPFWindowAttach.IsTitleShowProperty, value);
        }
        public static bool GetIsTitleShow(DependencyObject dp)
        {
            return (bool)dp.GetValue(WPFWindowAttach.IsTitleShowProperty);
        }

        /// <summary>
        /// Registered without metadata, so its default is null and GetBarToolTip returns that null
        /// when nothing was set.
        /// </summary>
        public static readonly DependencyProperty BarToolTipProperty = DependencyProperty.RegisterAttached("BarToolTip", typeof(object), typeof(WPFWindowAttach));
        public static void SetBarToolTip(DependencyObject dp, object value)
        {
            dp.SetValue(WPFWindowAttach.BarToolTipProperty, value);
        }
        public static object GetBarToolTip(DependencyObject dp)
        {
            return dp.GetValue(WPFWindowAttach.BarToolTipProperty);
        }
    }
}
