/*
 * Checks input against a regular expression (RegexText) and a maximum length (LimitLenght). It
 * refuses what fails and shows a message in the PART_TipPopupBlock TextBlock by moving to the
 * ShowTipState visual state. The typed characters, the full text after any change, and pasted text
 * are each tested. A failed full-text test puts back _oldText, the last text that passed. The tip
 * is hidden through NoTipState on focus loss, in OnTextChanged and in the two handlers given to
 * HostWindowHook.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 限制类的TextBox
    /// </summary>
    [TemplatePart(Name = PartTipPopupBlock, Type = typeof(TextBlock))]
    public class LimitTextBox : TextBox
    {
        private const string PartTipPopupBlock = "PART_TipPopupBlock";

        public static readonly DependencyProperty RegexTextProperty;
        public static readonly DependencyProperty RegexErrorMesProperty;
        /// <summary>
        /// 限制长度
        /// </summary>
        public static readonly DependencyProperty LimitLenghtProperty;
        /// <summary>
        /// 错误提示布局位置
        /// </summary>
        public static readonly DependencyProperty TipPlacementProperty;

        static LimitTextBox()
        {
            RegexTextProperty = DependencyProperty.Register("RegexText", typeof(string), typeof(LimitTextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            RegexErrorMesProperty = DependencyProperty.Register("RegexErrorMes", typeof(string), typeof(LimitTextBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // Defaults: the length limit is 20 and the tip is placed below the box.
            LimitLenghtProperty = DependencyProperty.Register("LimitLenght", typeof(int), typeof(LimitTextBox), new FrameworkPropertyMetadata(20, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            TipPlacementProperty = DependencyProperty.Register("TipPlacement", typeof(PlacementMode), typeof(LimitTextBox), new FrameworkPropertyMetadata(PlacementMode.Bottom, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(LimitTextBox), new FrameworkPropertyMetadata(typeof(LimitTextBox)));
        }

        private TextBlock _partTipPopupBlock;

        private string _oldText;

        /// <summary>
        /// Cleared while OnTextChanged writes back _oldText. The nested TextChanged from that write
        /// then passes its tests without moving to NoTipState, so the tip stays shown. It starts
        /// false, so a passing test hides the tip only after the first rollback.
        /// </summary>
        private bool _isUpdata;

        private readonly HostWindowHook _windowHook;

        public LimitTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
            // HostWindowHook gets the deactivation and mouse-down handlers; OnApplyTemplate calls
            // AttachWhileLoaded on it.
            _windowHook = new HostWindowHook(this, MainWindowDeactivated, MainWindowPreviewMouseDown);
        }

        /// <summary>
        /// 输入限制正则
        /// </summary>
        public string RegexText
        {
            get { return (string)GetValue(RegexTextProperty); }
            set { SetValue(RegexTextProperty, value); }
        }

        public string RegexErrorMes
        {
            get { return (string)GetValue(RegexErrorMesProperty); }
            set { SetValue(RegexErrorMesProperty, value); }
        }

        /// <summary>
        /// 输入长度限制
        /// </summary>
        public int LimitLenght
        {
            get { return (int)GetValue(LimitLenghtProperty); }
            set { SetValue(LimitLenghtProperty, value); }
        }

        /// <summary>
        /// 错误提示布局位置
        /// </summary>
        public PlacementMode TipPlacement
        {
            get { return (PlacementMode)GetValue(TipPlacementProperty); }
            set { SetValue(TipPlacementProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // In design mode the tip block stays null and the hook is not attached; the tests
            // still run, but they set no message text.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                var controlTemplate = Template;
                _partTipPopupBlock = controlTemplate.FindName(PartTipPopupBlock, this) as TextBlock;
                _windowHook.AttachWhileLoaded();
            }
            base.OnApplyTemplate();
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Only the typed characters are tested here, and OnTextChanged then tests the full
            // text. Example with RegexTextTypes.Port and the text "6553": typing "6" passes here,
            // but "65536" fails every alternative and is rolled back to "6553".
            if (!TestRegexText(e.Text))
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // On failure the last passing text is put back and the caret is moved to its end.
            if (!TestRegexText(Text) || !TestLimitLenght(Text))
            {
                _isUpdata = false;
                Text = _oldText;
                SelectionStart = Text.Length;
                _isUpdata = true;
            }
            else
            {
                _oldText = Text;
            }
            base.OnTextChanged(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Hides any tip when focus leaves the box.
            VisualStateManager.GoToState(this, "NoTipState", false);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // Tests only the pasted string, not the text it will produce; OnTextChanged then
                // checks the result. Non-string data is refused.
                var dataText = (string) e.DataObject.GetData(typeof (string));
                if (TestRegexText(dataText) && TestLimitLenght(dataText))
                {
                }
                else
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// 测试输入是否符合规则
        /// </summary>
        /// <param name="testStr">用来测试的字符串</param>
        /// <returns>通过测试返回true，失败返回false</returns>
        private bool TestRegexText(string testStr)
        {
            // An empty pattern or empty text always passes, so clearing the box never fails this
            // test. Regex.Match succeeds on a match anywhere in the text unless the pattern is
            // anchored; for example, the pattern \d accepts "a1".
            if (string.IsNullOrEmpty(RegexText) || string.IsNullOrEmpty(testStr))
            {
                return true;
            }

            Match match = Regex.Match(testStr, RegexText);
            if (!match.Success)
            {
                if (_partTipPopupBlock != null)
                {
                    // RegexErrorMes is shown if set, otherwise the built-in message.
                    _partTipPopupBlock.Text = string.IsNullOrEmpty(RegexErrorMes) ? "输入字符不匹配规则" : RegexErrorMes;
                }
                VisualStateManager.GoToState(this, "ShowTipState",false);
                return false;
            }
            if (_isUpdata)
            {
                VisualStateManager.GoToState(this, "NoTipState", false);
            }
            return true;
        }

        /// <summary>
        /// 测试是否超出限制长度
        /// </summary>
        /// <param name="testStr">用来测试的字符串</param>
        /// <returns>通过测试返回true，失败返回false</returns>
        private bool TestLimitLenght(string testStr)
        {
            // Compares the character count with the limit; for example, with a limit of 20, a
            // 21-character text fails and the tip shows 20.
            if (testStr.Length > LimitLenght)
            {
                if (_partTipPopupBlock != null)
                {
                    _partTipPopupBlock.Text = string.Format("超出限定长度:【{0}】", LimitLenght);
                }
                VisualStateManager.GoToState(this, "ShowTipState", false);
                return false;
            }
            if (_isUpdata)
            {
                VisualStateManager.GoToState(this, "NoTipState", false);
            }
            return true;
        }

        /// <summary>
        /// 窗口失去焦点后隐藏错误Tip
        /// </summary>
        private void MainWindowDeactivated(object sender, System.EventArgs e)
        {
            // Hides the tip when the handler is called on window deactivation.
            VisualStateManager.GoToState(this, "NoTipState",false);
        }

        private void MainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The tip stays only if the element found from the press source through VisualHelper
            // is this box; a press anywhere else hides it.
            var uiElement = e.OriginalSource as UIElement;
            var limitTextBox = VisualHelper.GetParentElement<LimitTextBox>(uiElement);
            if (!Equals(limitTextBox,this))
            {
                VisualStateManager.GoToState(this, "NoTipState",false);
            }
        }
    }
}
