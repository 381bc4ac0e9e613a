/*
 * Content control that tracks whether the popup in its template is open. OnApplyTemplate finds
 * PART_Popup, attaches a PopupHelper built from that popup and this control, and subscribes to the
 * popup's Opened and Closed events. Those events set IsPopupOpen to true and false. NormalImage,
 * PopuBorderThickness and StaysOpen are plain stored properties with no change handling here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    [TemplatePart(Name = "PART_ClickButton", Type = typeof(SerialToggleButton))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class SerialPopupButton : ContentControl
    {
        private SerialToggleButton _partClickButton;
        private Popup _partPopup;
        /// <summary>
        /// Kept in a field so the helper object stays referenced by the control after
        /// OnApplyTemplate returns.
        /// </summary>
        private PopupHelper _popupHelper;
        public static DependencyProperty NormalImageProperty;

        public static DependencyProperty PopuBorderThicknessProperty;

        public static DependencyProperty StaysOpenProperty;
        public static DependencyProperty IsPopupOpenProperty;

        #region Static Constructor

        /// <summary>
        /// Registers all four properties without metadata, so their defaults are null, a zero
        /// Thickness, false and false, and none has a change callback.
        /// </summary>
        static SerialPopupButton()
        {
            NormalImageProperty =
                DependencyProperty.Register("NormalImage",
                                            typeof(ImageSource),
                                            typeof(SerialPopupButton));

            PopuBorderThicknessProperty =
                DependencyProperty.Register("PopuBorderThickness",
                                            typeof(Thickness),
                                            typeof(SerialPopupButton));

            StaysOpenProperty = DependencyProperty.Register("StaysOpen",
                                                            typeof(bool),
                                                            typeof(SerialPopupButton));

            // Because there is no callback, assigning IsPopupOpen from outside does not open or
            // close the popup; the popup events below set it to match the popup.
            IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen",
                                                              typeof(bool),
                                                              typeof(SerialPopupButton));

            // Makes the control look up a default style keyed by its own type instead of the
            // ContentControl style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SerialPopupButton),
                                                                      new FrameworkPropertyMetadata(
                                                                          typeof(SerialPopupButton)));
        }

        #endregion Static Constructor

        #region Public Properties

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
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

        #endregion Public Properties

        #region Protected Methods

        public override void OnApplyTemplate()
        {
            // A missing or mistyped PART_Popup leaves the field null; then no helper is made and
            // this control never updates IsPopupOpen.
            _partPopup = Template.FindName("PART_Popup", this) as Popup;


            if (_partPopup != null)
            {
                _popupHelper = new PopupHelper(_partPopup, this);
                // Subscribed on each template application, so IsPopupOpen follows the popup's
                // actual state rather than the value last assigned.
                _partPopup.Opened += PartPopupOpened;
                _partPopup.Closed += PartPopupClosed;
            }

            // Runs after the parts are wired, so the base step sees a control whose popup handlers
            // are already attached.
            base.OnApplyTemplate();
        }

        #endregion Protected Methods

        #region Event Handlers

        /// <summary>
        /// Raised by the Popup after it opens, whatever set its IsOpen.
        /// </summary>
        private void PartPopupOpened(object sender, EventArgs e)
        {
            //按钮状态
            IsPopupOpen = true;
        }

        /// <summary>
        /// Raised after the popup closes, including a close the popup performs on its own.
        /// </summary>
        private void PartPopupClosed(object sender, EventArgs e)
        {
            //按钮状态
            IsPopupOpen = false;
        }

        #endregion Event Handlers
    }
}
