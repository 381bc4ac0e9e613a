/*
 * Provides a templated content control that shows an image with nine-grid margins and hosts a
 * popup taken from its template. The static constructor registers the dependency properties and
 * points the default style key at this type, so the visual tree comes from a theme style. When the
 * template is applied, the control looks up the popup part, attaches a helper to it and listens to
 * its Opened and Closed events. Those handlers write IsPopupOpen, so bindings and triggers can
 * follow the popup's actual state instead of setting it.
 */
namespace WPFCtl.Simple
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// 九宫格弹出按钮
    /// </summary>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_ClickButton", Type = typeof(NineGridPopupButton))]
    public class NineGridPopupButton : ContentControl
    {

        private NineGridPopupButton _partClickButton;
        private Popup _partPopup;
        /// <summary>
        /// Created only when the applied template supplies a Popup named PART_Popup; it stays null
        /// otherwise.
        /// </summary>
        private Common.PopupHelper _popupHelper;
        /// <summary>
        /// 图片
        /// </summary>
        public static DependencyProperty NormalImageProperty;

        /// <summary>
        /// 九宫格
        /// </summary>
        public static readonly DependencyProperty NineGridProperty;

        /// <summary>
        /// 图片尺寸模式
        /// </summary>
        public static readonly DependencyProperty ButtonSizeToContentProperty;

        /// <summary>
        /// 弹出框边框厚度
        /// </summary>
        public static DependencyProperty PopuBorderThicknessProperty;

        /// <summary>
        /// 弹出框是否固定
        /// </summary>
        public static DependencyProperty StaysOpenProperty;

        /// <summary>
        /// 弹出框打开状态
        /// </summary>
        public static DependencyProperty IsPopupOpenProperty;

        static NineGridPopupButton()
        {
            // Registered without metadata, so an unset NormalImage reads as null.
            NormalImageProperty = DependencyProperty.Register(
                   "NormalImage",
                   typeof(ImageSource),
                   typeof(NineGridPopupButton));
            // Defaults to a zero Thickness on all four sides; the null second argument means no
            // change callback runs when NineGrid is set.
            NineGridProperty = DependencyProperty.Register(
                                                       "NineGrid",
                                                       typeof(Thickness), typeof(NineGridPopupButton),
                                                       new PropertyMetadata(new Thickness(0), null));

            // Unless a style or caller sets it, the size mode starts at WidthAndHeight.
            ButtonSizeToContentProperty = DependencyProperty.Register(
                                                      "ButtonSizeToContent", typeof(ButtonSizeToContent), typeof(NineGridPopupButton),
                                                      new PropertyMetadata(ButtonSizeToContent.WidthAndHeight));
            // These three are registered without metadata, so they default to the value-type
            // defaults: a zero Thickness for PopuBorderThickness and false for StaysOpen and
            // IsPopupOpen.
            PopuBorderThicknessProperty = DependencyProperty.Register(
                                                        "PopuBorderThickness",
                                                        typeof(Thickness),
                                                        typeof(NineGridPopupButton));
            StaysOpenProperty = DependencyProperty.Register(
                                                        "StaysOpen",
                                                        typeof(bool),
                                                        typeof(NineGridPopupButton));
            IsPopupOpenProperty = DependencyProperty.Register(
                                                       "IsPopupOpen",
                                                       typeof(bool),
                                                       typeof(NineGridPopupButton));
            // Redirects the default style key to this type, so WPF applies the implicit style
            // keyed on NineGridPopupButton from theme resources. Without that style the control
            // has no template and no popup part to find.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NineGridPopupButton), new FrameworkPropertyMetadata(typeof(NineGridPopupButton)));
        }
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        /// <summary>
        /// 九宫格，边距
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public Thickness NineGrid
        {
            get { return (Thickness)GetValue(NineGridProperty); }
            set { SetValue(NineGridProperty, value); }
        }

        /// <summary>
        /// 大小模式
        /// </summary>
        public ButtonSizeToContent ButtonSizeToContent
        {
            get { return (ButtonSizeToContent)GetValue(ButtonSizeToContentProperty); }
            set { SetValue(ButtonSizeToContentProperty, value); }
        }
        public Thickness PopuBorderThickness
        {
            get { return (Thickness)GetValue(PopuBorderThicknessProperty); }
            set { SetValue(PopuBorderThicknessProperty, value); }
        }
        public bool StaysOpen
        {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }
        public override void OnApplyTemplate()
        {
            // FindName resolves the part inside the template with this control as its templated
            // parent. The "as" cast yields null if the part is missing or is not a Popup, and then
            // no helper or event handlers are set up.
            _partPopup = Template.FindName("PART_Popup", this) as Popup;
            if (_partPopup != null)
            {
                _popupHelper = new Common.PopupHelper(_partPopup, this);
                // Opened and Closed are the only places that update IsPopupOpen, so the property
                // mirrors the popup however it was opened or closed.
                _partPopup.Opened += PartPopupOpened;
                _partPopup.Closed += PartPopupClosed;
            }

            base.OnApplyTemplate();
        }

        private void PartPopupOpened(object sender, System.EventArgs e)
        {
            // Raised after the popup has opened, so IsPopupOpen becomes true only once the popup
            // is actually showing.
            IsPopupOpen = true;
        }

        private void PartPopupClosed(object sender, System.EventArgs e)
        {
            // Raised after the popup has closed, including light-dismiss closes, which keeps
            // IsPopupOpen from staying true.
            IsPopupOpen = false;
        }

    }
}
