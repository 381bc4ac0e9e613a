/*
 * Shows text in a TextBlock that becomes a TextBox on a deliberate click, then commits or reverts
 * the edit. A click on the block starts a timer that lasts one system double-click interval. If a
 * double click arrives first, the tick ignores the click; otherwise SetMouseUp decides whether to
 * edit now or only arm the control through IsPrepared. Enter, losing focus, or a mouse press
 * elsewhere in the main window commits non-blank text. Escape restores the stored Text.
 * LostEditable is the single exit path and may run several times per exit; its visibility check
 * turns repeat calls into no-ops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using WPFCtl.Common;
namespace WPFCtl.Simple
{
    /// <summary>
    /// 单击可以变成输入框，输入回车变回txtBlock，输入esc变回原txtBlock
    /// <para>当检测到单击，可变为测试编辑状态</para>
    /// </summary>
    [ContentProperty("Text")]
    public class EditTextBlock : Control
    {
        private TextBlock _partBlock;
        private TextBox _partBox;
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty IsEditableProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty IsPreparedProperty;
        public static readonly DependencyProperty TextWrappingProperty;
        /// <summary>
        /// Set by the double-click handler and cleared by the next timer tick, so a double click
        /// cancels the pending single click.
        /// </summary>
        private bool _isdoubleClick;
        /// <summary>
        /// One-shot timer: started on each mouse up and stopped on its first tick.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Time of the last IsSelected change. MinValue means no recent selection change needs to
        /// be ignored.
        /// </summary>
        private DateTime _oldTime = DateTime.MinValue;
        /// <summary>
        /// Win32 call that returns the system double-click interval in milliseconds; it sets the
        /// timer and the selection grace window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetDoubleClickTime();

        #region 属性
        static EditTextBlock()
        {
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditTextBlock),
                  new FrameworkPropertyMetadata());
            IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditTextBlock),
                  new FrameworkPropertyMetadata(false, OnIsEditableChanged));
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(EditTextBlock),
                  new FrameworkPropertyMetadata(false, OnIsSelectedChanged));
            IsPreparedProperty = DependencyProperty.Register("IsPrepared", typeof(bool), typeof(EditTextBlock),
                  new FrameworkPropertyMetadata(false));
            TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(EditTextBlock),
                      new FrameworkPropertyMetadata());
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditTextBlock),
                new FrameworkPropertyMetadata(typeof(EditTextBlock)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public static void OnIsEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var etb = d as EditTextBlock;
            if (etb == null || etb._partBox == null) return;
            // Setting IsEditable from outside opens or commits the editor. LostEditable sets it
            // false itself, which re-enters here once; by then the box is collapsed, so only
            // IsPrepared is cleared.
            if (etb.IsEditable)
                etb.SetEditable();
            else
                etb.LostEditable(true);
        }
        /// <summary>
        /// 是否已被选中
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var etb = d as EditTextBlock;
            if (etb == null) return;
            // Recorded so that the click which selected this control is not also taken as the
            // click that starts editing.
            etb._oldTime = DateTime.Now;
        }
        /// <summary>
        /// 是否已被第一次点击=可编辑
        /// </summary>
        public bool IsPrepared
        {
            get { return (bool)GetValue(IsPreparedProperty); }
            // Private setter: only the click logic arms or disarms this state.
            private set { SetValue(IsPreparedProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }
        #endregion

        #region override
        public override void OnApplyTemplate()
        {

            _partBlock = Template.FindName("PART_Block", this) as TextBlock;
            if (_partBlock != null)
            {
                _partBlock.PreviewMouseLeftButtonUp += PartBlockPreviewMouseUp;
            }
            _partBox = Template.FindName("PART_Box", this) as TextBox;
            if (_partBox != null)
            {
                _partBox.KeyDown += PartBoxKeyDown;
                _partBox.GotKeyboardFocus += PartBoxGotKeyboardFocus;
                _partBox.LostFocus += PartBoxLostFocus;
                _partBox.LostKeyboardFocus += PartBoxLostKeyboardFocus;
                if (IsEditable)
                    SetEditable();
            }

            if (Application.Current != null)
            {
                // Listens on the whole main window so a press anywhere outside this control ends
                // editing. It assumes a main window exists once the template is applied.
                Application.Current.MainWindow.PreviewMouseDown -= PartBoxPreviewMouseDown;
                Application.Current.MainWindow.PreviewMouseDown += PartBoxPreviewMouseDown;
            }
            MouseDoubleClick += EditTextBlockMouseDoubleClick;
            base.OnApplyTemplate();
        }
        #endregion

        public EditTextBlock()
        {
            // For example, a 500 ms system setting gives a 500 ms wait before a single click is
            // acted on.
            _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, GetDoubleClickTime()) };
            _timer.Tick += TimerTick;
            Loaded += (s, e) =>
            {
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.PreviewMouseDown -= PartBoxPreviewMouseDown;
                    Application.Current.MainWindow.PreviewMouseDown += PartBoxPreviewMouseDown;
                }
            };
            Unloaded += (s, e) =>
            {
                if (Application.Current != null && Application.Current.MainWindow != null)
                    Application.Current.MainWindow.PreviewMouseDown -= PartBoxPreviewMouseDown;
            };
        }
        #region 事件
        /// <summary>
        /// 双击
        /// </summary>
        private void EditTextBlockMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only raises the flag; the pending timer tick consumes it.
            _isdoubleClick = true;
        }


        /// <summary>
        /// 单击
        /// </summary>
        private void PartBlockPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Restarting the timer on each mouse up defers the click decision until a double click
            // can no longer arrive.
            _timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            _timer.Stop();

            // A double click arrived during the wait, so this click is dropped and the flag is
            // reset for the next one.
            if (_isdoubleClick)
            {
                _isdoubleClick = false;
                return;
            }
            SetMouseUp();
        }

        private void SetMouseUp()
        {
            // With a 500 ms double-click time, a click less than 700 ms after selection changed is
            // ignored and clears the mark. The click after that can edit.
            if (IsSelected && _oldTime != DateTime.MinValue)
            {
                if (DateTime.Now.Subtract(_oldTime).TotalMilliseconds < GetDoubleClickTime() + 200)
                {
                    _oldTime = DateTime.MinValue;
                    return;
                }
            }
            // A selected control edits on the first click that survives the checks above.
            if (IsSelected)//两个满足条件，1-  已经获得焦点  -2 第二次点击
            {
                SetEditable();
            }
            else//1-  已经获得焦点
            {
                // An unselected control needs two separate clicks: the first only sets IsPrepared,
                // and the second opens the editor.
                if (!IsPrepared)
                {
                    IsPrepared = true;
                }
                else
                {
                    SetEditable();
                }
            }
        }

        private void PartBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (IsPrepared)
            {
                // Places the caret at the end. It relies on SetEditable calling Focus before it
                // clears IsPrepared, so this still sees the prepared state.
                _partBox.SelectionStart = _partBox.Text.Length;
            }
        }

        private void PartBoxLostFocus(object sender, RoutedEventArgs e)
        {
            LostEditable(true);
        }

        private void PartBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus to a context menu (for example the box's own cut/paste menu) keeps the
            // edit open.
            if (e.NewFocus is ContextMenu)
            {
                return;
            }
            LostEditable(true);
        }

        private void PartBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Escape discards the typed text; Return commits it. Any later focus loss finds the
            // box collapsed and does nothing more.
            if (e.Key == Key.Escape)
            {
                LostEditable(false);
            }
            else if (e.Key == Key.Return)
            {
                LostEditable(true);
            }
        }

        private void PartBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this);
            // Hit testing at the press position inside this control finds the element clicked, if
            // any.
            var temp = InputHitTest(position) as FrameworkElement;
            var box = VisualHelper.GetParentElement<EditTextBlock>(temp);

            // A press that does not resolve to this same EditTextBlock commits and closes any open
            // edit here.
            if (box == null || !Equals(box, this))
            {
                LostEditable(true);
            }
        }

        #endregion

        #region 内部方法
        /// <summary>
        /// 可编辑
        /// </summary>
        public void SetEditable()
        {
            _partBox.Text = Text;
            _partBox.Visibility = Visibility.Visible;
            // Focus is given before IsPrepared is cleared because the focus handler reads it.
            _partBox.Focus();
            // Disarms the control so that the next single click cannot reopen or rearm it by
            // itself.
            IsPrepared = false;

        }
        /// <summary>
        /// 失去焦点
        /// </summary>
        /// <param name="chang">是否改变text</param>
        private void LostEditable(bool chang)
        {
            // Only the first of several overlapping exit calls does the commit; later calls only
            // reset IsPrepared.
            if (_partBox.Visibility == Visibility.Visible)
            {
                if (chang)
                {
                    if (IsInputLegal())
                    {
                        Text = _partBox.Text;
                    }
                    else
                    {
                        // Blank input is thrown away: the box is reset to the stored Text, which
                        // stays unchanged.
                        _partBox.Text = Text;
                    }
                }
                else
                {
                    _partBox.Text = Text;
                }
                _partBox.Visibility = Visibility.Collapsed;
                // Clearing IsEditable re-enters OnIsEditableChanged and LostEditable, which is
                // harmless now that the box is collapsed.
                IsEditable = false;
            }
            IsPrepared = false;
        }
        /// <summary>
        /// 输入合法
        /// </summary>
        /// <returns>不能为空或者空格</returns>
        private bool IsInputLegal()
        {
            var text = _partBox.Text;
            if (string.IsNullOrEmpty(text))
                return false;
            // Removes every whitespace character, so "  \t" becomes empty and is rejected while "
            // a " passes.
            var replace = Regex.Replace(text, @"\s", "");
            if (string.IsNullOrEmpty(replace))
                return false;
            return true;
        }
        #endregion


    }
}
