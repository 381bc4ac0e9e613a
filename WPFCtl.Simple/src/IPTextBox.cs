/*
 * One segment of an IP address: it takes at most three digits, caps the value at 255, and moves
 * focus to the neighbour boxes set by SetNeighbour. _oldText holds the last accepted text and is
 * written back when input is rejected. Backspace or Left at the start moves to the left box, and
 * Right at the end moves to the right box. A '.' typed at the end, or a third digit typed at the
 * end, moves on to the right box. Space is swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFCtl.Simple
{
    public class IPTextBox : TextBox
    {
        private IPTextBox _leftBox;

        private IPTextBox _rightBox;

        /// <summary>
        /// Last accepted text; rejected input is replaced by this value.
        /// </summary>
        private string _oldText;

        #region 构造函数

        static IPTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IPTextBox), new FrameworkPropertyMetadata(typeof(IPTextBox)));
        }

        public IPTextBox()
        {
            TextChanged += IPTextBoxTextChanged;
        }

        #endregion 构造函数

        #region 处理文本框的Text事件

        private void IPTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // After a Delete or Backspace edit, the shortened text becomes the baseline, so a
            // later rejection does not bring back the removed characters.
            if (Keyboard.IsKeyDown(Key.Delete) || Keyboard.IsKeyDown(Key.Back))
            {
                _oldText = Text;
            }
        }

        #endregion 处理文本框的Text事件

        #region 处理文本框的PreviewKeyDown事件

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Needs an empty selection, so Backspace over selected text still deletes it.
            if (e.Key == Key.Back && CaretIndex == 0 && _leftBox != null && SelectionLength == 0)
            {
                _leftBox.Focus();
                _leftBox.CaretIndex = _leftBox.Text.Length;
                e.Handled = true;
            }

            if (e.Key == Key.Left && CaretIndex == 0 && _leftBox != null)
            {
                _leftBox.Focus();
                _leftBox.CaretIndex = _leftBox.Text.Length;
                e.Handled = true;
            }

            if (e.Key == Key.Right && CaretIndex == Text.Length && _rightBox != null)
            {
                _rightBox.Focus();
                _rightBox.CaretIndex = 0;
                e.Handled = true;
            }

            // Space is blocked at the key-down stage.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        #endregion 处理文本框的PreviewKeyDown事件

        #region 处理文本框的PreviewTextInput事件

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // Multi-character input, such as a composed string, is rejected as a whole.
            if (e.Text.Length != 1)
            {
                e.Handled = true;
                return;
            }

            char txt = e.Text[0];
            _oldText = Text;
            // 输入"."表示输入完成，如果有下一个输入框，则光标跳转到下一个输入框
            if (txt == '.' || txt == '。')
            {
                if (string.IsNullOrEmpty(Text))
                {
                    // 当文本框为空时点"."时无效
                    e.Handled = true;
                    return;
                }

                if (CaretIndex == Text.Length && _rightBox != null)
                {
                    // 光标跳转到下一个输入框
                    _rightBox.Focus();
                    _rightBox.SelectAll();
                    e.Handled = true;
                    return;
                }
            }

            // 不允许输入除数字或"."以外的字符
            if (txt < '0' || txt > '9')
            {
                e.Handled = true;
                Text = _oldText;
                SelectionStart = Text.Length;
                return;
            }

            // The three-character limit applies only when nothing is selected, so typing over a
            // selection replaces it.
            if (Text.Length >= 3 && SelectionLength == 0)
            {
                // 限制只能输入3个字符
                Text = _oldText;
                SelectionStart = Text.Length;
                e.Handled = true;
            }

            _oldText = Text;
        }

        #endregion 处理文本框的PreviewTextInput事件

        #region 处理文本框的TextInput事件

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Runs after the digit is inserted; for example, "25" followed by "9" gives "259",
            // which becomes "255".
            int temp = short.Parse(Text);
            if (temp > 255)
            {
                // 输入值不允许超过255
                Text = "255";
                SelectionStart = Text.Length;
            }

            // A third digit typed at the end moves on to the right box with its text selected.
            if (Text.Length == 3 && CaretIndex == Text.Length)
            {
                if (_rightBox != null)
                {
                    // 光标跳转到下一个输入框
                    _rightBox.Focus();
                    _rightBox.SelectAll();
                }
            }

            _oldText = Text;
        }

        #endregion 处理文本框的TextInput事件

        #region 其他函数

        public void SetNeighbour(IPTextBox left, IPTextBox right)
        {
            _leftBox = left;
            _rightBox = right;
        }

        #endregion 其他函数
    }
}
