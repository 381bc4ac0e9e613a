/*
 * Edits a dotted IP address as one TextBox whose template holds four IPTextBox segments, and keeps
 * the outer Text and the segments in step both ways. SetIP splits text into the segments, and
 * GetIP joins them with dots. OnTextChanged pushes outer Text into the segments, and each
 * segment's TextChanged writes the joined text back. SetIP returns at once when the text already
 * equals the joined form, which ends that round trip. Pastes are cancelled and sent through SetIP.
 * Focusing the outer box moves focus to the segment under the mouse, or else to the first segment.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    /// <summary>
    /// ip输入框
    /// </summary>
    [TemplatePart(Name = PartTextBox2, Type = typeof(IPTextBox))]
    [TemplatePart(Name = PartTextBox3, Type = typeof(IPTextBox))]
    [TemplatePart(Name = PartTextBox1, Type = typeof(IPTextBox))]
    [TemplatePart(Name = PartTextBox4, Type = typeof(IPTextBox))]
    public class IPInputTextBox : TextBox
    {
        /// <summary>
        /// Template names of the four segments, from left to right.
        /// </summary>
        private const string PartTextBox1 = "PART_IPTextBox1";
        private const string PartTextBox2 = "PART_IPTextBox2";
        private const string PartTextBox3 = "PART_IPTextBox3";
        private const string PartTextBox4 = "PART_IPTextBox4";

        #region 四个文字输入框

        private IPTextBox _inputTextBox1;
        private IPTextBox _inputTextBox2;
        private IPTextBox _inputTextBox3;
        private IPTextBox _inputTextBox4;

        #endregion 四个文字输入框

        #region 构造函数

        static IPInputTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IPInputTextBox), new FrameworkPropertyMetadata(typeof(IPInputTextBox)));
        }

        #endregion 构造函数

        public override void OnApplyTemplate()
        {
            // In design mode the segment fields stay null. The SetIP(Text) call below then returns
            // at once, because GetIP falls back to Text.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                #region 获取4个文本输入框，并创建事件

                ControlTemplate controlTemplate = Template;

                _inputTextBox1 = controlTemplate.FindName(PartTextBox1, this) as IPTextBox;

                _inputTextBox2 = controlTemplate.FindName(PartTextBox2, this) as IPTextBox;

                _inputTextBox3 = controlTemplate.FindName(PartTextBox3, this) as IPTextBox;

                _inputTextBox4 = controlTemplate.FindName(PartTextBox4, this) as IPTextBox;

                // DataObject.Pasting bubbles, so a paste into any segment also reaches this
                // handler on the outer box.
                DataObject.AddPastingHandler(this, IPTextBoxPaste);

                // Neighbours and change handlers are set up only when all four parts exist. The
                // ends get null, so arrow keys and Backspace stop at the first and last segment.
                if (_inputTextBox1 != null && _inputTextBox2 != null && _inputTextBox3 != null && _inputTextBox4 != null)
                {
                    _inputTextBox1.SetNeighbour(null, _inputTextBox2);
                    _inputTextBox2.SetNeighbour(_inputTextBox1, _inputTextBox3);
                    _inputTextBox3.SetNeighbour(_inputTextBox2, _inputTextBox4);
                    _inputTextBox4.SetNeighbour(_inputTextBox3, null);

                    _inputTextBox1.TextChanged += InputTextBoxTextChanged;
                    _inputTextBox2.TextChanged += InputTextBoxTextChanged;
                    _inputTextBox3.TextChanged += InputTextBoxTextChanged;
                    _inputTextBox4.TextChanged += InputTextBoxTextChanged;
                }

                #endregion 获取4个文本输入框，并创建事件
            }

            // 将TextBox 的 Text 赋值给4个文本框
            SetIP(Text);

            // 绑定IP输入框的GotFocus事件
            GotFocus += IPInputTextBoxGotFocus;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// IP输入框的GotFocus事件
        /// </summary>
        private void IPInputTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Acts only when the outer box itself took focus, not when focus bubbles up from a
            // segment. The mouse position is hit-tested: off any segment (for example, a Tab into
            // the box or a click on a dot), the first segment is focused and fully selected.
            IPInputTextBox obj = e.OriginalSource as IPInputTextBox;
            if (obj != null)
            {
                Point pos = Mouse.GetPosition(obj);
                IInputElement evePoint = obj.InputHitTest(pos);
                IPTextBox hitTestElement = VisualHelper.GetParentElement<IPTextBox>(evePoint as DependencyObject);

                if (hitTestElement == null)
                {
                    if (_inputTextBox1 != null)
                    {
                        _inputTextBox1.Focus();
                        _inputTextBox1.SelectAll();
                        e.Handled = true;
                    }
                }
                else if (!hitTestElement.IsFocused)
                {
                    // The hit segment must be one of this box's own four, not any IPTextBox.
                    if (object.Equals(hitTestElement, _inputTextBox1)
                        || object.Equals(hitTestElement, _inputTextBox2)
                        || object.Equals(hitTestElement, _inputTextBox3)
                        || object.Equals(hitTestElement, _inputTextBox4))
                    {
                        hitTestElement.Focus();
                        hitTestElement.SelectAll();
                        e.Handled = true;
                    }
                }
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // When the change came from a segment, Text already equals GetIP(), so SetIP returns
            // and the loop stops.
            SetIP(Text);
            base.OnTextChanged(e);
        }

        /// <summary>
        /// The whole pasted string replaces all four segments, wherever the caret is. The default
        /// paste is cancelled in every case, including non-string data.
        /// </summary>
        private void IPTextBoxPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // 获取粘贴数据
                string pastQQ = e.DataObject.GetData(typeof(string)).ToString();

                SetIP(pastQQ);
            }

            // 处理完成，取消Paste
            e.CancelCommand();
        }

        /// <summary>
        /// 将4个文本框的值赋给TextBox的Text
        /// </summary>
        private void InputTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // Joins the segments as they are; for example "10", "0", "" and "1" give "10.0..1",
            // with an empty segment leaving two dots side by side.
            Text = GetIP();
        }

        public string GetIP()
        {
            if (_inputTextBox1 != null && _inputTextBox2 != null && _inputTextBox3 != null && _inputTextBox4 != null)
            {
                return _inputTextBox1.Text + "." + _inputTextBox2.Text + "." + _inputTextBox3.Text + "." + _inputTextBox4.Text;
            }

            // Fallback when any segment part is missing.
            return Text;
        }

        /// <summary>
        /// 检查并将IP字符串分段赋给4个文本框
        /// </summary>
        public void SetIP(string strIP)
        {
            // Returns when the text already matches the segments; this stops the echo between
            // OnTextChanged and InputTextBoxTextChanged.
            if (strIP == GetIP())
            {
                return;
            }

            // Exactly four dot-separated parts are needed; any other count clears all segments.
            // Each part that parses as an integer keeps its typed form from 0 to 255, is clamped
            // to "255" above that, and becomes empty if negative; a part that does not parse
            // becomes empty. Example: "300.1.x.-2" gives "255", "1", "" and "".
            string[] ipGroup = strIP.Split('.');
            if (ipGroup.Length == 4)
            {
                for (int i = 0; i < ipGroup.Length; i++)
                {
                    string tempIp = ipGroup[i];
                    int temp;
                    if (int.TryParse(tempIp, out temp))
                    {
                        if (temp > 255)
                        {
                            ipGroup[i] = "255";
                        }
                        else if (temp < 0)
                        {
                            ipGroup[i] = null;
                        }
                    }
                    else
                    {
                        ipGroup[i] = null;
                    }
                }

                _inputTextBox1.Text = ipGroup[0];
                _inputTextBox2.Text = ipGroup[1];
                _inputTextBox3.Text = ipGroup[2];
                _inputTextBox4.Text = ipGroup[3];
            }
            else
            {
                _inputTextBox1.Text = null;
                _inputTextBox2.Text = null;
                _inputTextBox3.Text = null;
                _inputTextBox4.Text = null;
            }
        }
    }
}
