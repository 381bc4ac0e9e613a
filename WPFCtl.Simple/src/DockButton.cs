/*
 * Collapses the column or row of the parent Grid to this control's own size while IsDock is true,
 * and restores the saved size when IsDock turns false. OnApplyTemplate finds the parent Grid and
 * this control's Grid.Column or Grid.Row, then waits for the Grid's Loaded event. On the first
 * Loaded it records the original width or height and applies the current IsDock state once. After
 * that, each change to IsDock runs ChangeDock. DockDirection chooses the column (Left/Right) or
 * the row (Top/Bottom).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 面板折叠与展开按钮控件
    /// </summary>
    [TemplatePart(Name = "PART_DockTog", Type = typeof(ToggleButton))]
    public class DockButton : Control
    {
        #region 私有变量
        /// <summary>
        /// 行下标
        /// </summary>
        private int _rowNum = -1;
        /// <summary>
        /// 列下表
        /// </summary>
        private int _columnNum = -1;
        /// <summary>
        /// 上一次行值
        /// </summary>
        private GridLength _oldRow;
        /// <summary>
        /// 上一次列值
        /// </summary>
        private GridLength _oldColumn;
        /// <summary>
        /// Set only by WPFGridDockUpdated; stays null when the direct logical parent is not a Grid,
        /// and ChangeDock then does nothing because its exception is swallowed.
        /// </summary>
        private Grid _parentGrid;

        /// <summary>
        /// 控件是否加载
        /// </summary>
        private bool _isload;
        #endregion

        #region 静态构造
        /// <summary>
        /// 停靠方向,设置方法由Grid.Column或者Grid.Row决定
        /// </summary>
        public static DependencyProperty DockDirectionProperty;
        /// <summary>
        /// 是否停靠
        /// </summary>
        public static DependencyProperty IsDockProperty;

        static DockButton()
        {
            DockDirectionProperty = DependencyProperty.Register("DockDirection", typeof(Dock), typeof(DockButton));
            // Defaults to false; BindsTwoWayByDefault makes a binding without an explicit Mode
            // write IsDock back to its source.
            IsDockProperty = DependencyProperty.Register("IsDock", typeof(bool), typeof(DockButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsDockChanged));

            // Makes the control look up its implicit style, and with it the template, under the
            // DockButton type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockButton), new FrameworkPropertyMetadata(typeof(DockButton)));
        }
        #endregion

        #region 依赖属性
        /// <summary>
        /// 停靠方向,设置方法由Grid.Column或者Grid.Row决定
        /// </summary>
        public Dock DockDirection
        {
            get { return (Dock)GetValue(DockDirectionProperty); }
            set { SetValue(DockDirectionProperty, value); }
        }
        /// <summary>
        /// 是否停靠
        /// </summary>
        public bool IsDock
        {
            get { return (bool)GetValue(IsDockProperty); }
            set { SetValue(IsDockProperty, value); }
        }
        #endregion

        #region 依赖属性值变化
        /// <summary>
        /// 是否停靠属性改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dockButton = d as DockButton;
            if (dockButton != null)
                dockButton.ChangeDock();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 应用模版
        /// </summary>
        public override void OnApplyTemplate()
        {
            WPFGridDockUpdated();
        }
        /// <summary>
        /// 对WPFGrid中的列表面板对象折叠与显示进行Dock行列初始化
        /// </summary>
        private void WPFGridDockUpdated()
        {
            // Parent is the logical parent, so only a control placed directly in a Grid gets a
            // grid; deeper nesting leaves _parentGrid null.
            _parentGrid = this.Parent as Grid;
            if (_parentGrid != null)
            {
                // Without definitions the index stays -1, and ChangeDock's indexer then throws
                // inside its try, so that direction is ignored.
                if (_parentGrid.ColumnDefinitions.Count > 0)
                    _columnNum = Grid.GetColumn(this);
                if (_parentGrid.RowDefinitions.Count > 0)
                    _rowNum = Grid.GetRow(this);
                // OnApplyTemplate can run more than once and add this handler again; _isload makes
                // only the first Loaded do anything.
                _parentGrid.Loaded += ParentGridLoaded;
            }
        }

        private void ParentGridLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isload)
            {
                if (_columnNum >= 0)
                    _oldColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                if (_rowNum >= 0)
                    _oldRow = _parentGrid.RowDefinitions[_rowNum].Height;
                // IsDock set in markup changes before the Grid is known, and that earlier
                // ChangeDock call fails silently, so the initial state is applied here.
                ChangeDock();
                _isload = true;
            }
        }
        /// <summary>
        /// 折叠与展开Dock列表
        /// </summary>
        private void ChangeDock()
        {
            // Any failure here, such as a null grid or an index of -1, is caught and leaves the
            // grid unchanged.
            try
            {
                if (IsDock)
                {
                    switch (DockDirection)
                    {
                        case Dock.Left:
                        case Dock.Right:
                            // Saves the current width just before collapsing, so a width changed
                            // after load is the one restored. For example, 2* is stored, the
                            // column becomes 24 px, and undocking gives back 2*.
                            _oldColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                            // GridLength(double) is an absolute pixel size, so the column shrinks
                            // to exactly the button's rendered width.
                            _parentGrid.ColumnDefinitions[_columnNum].Width = new GridLength(ActualWidth);
                            break;
                        case Dock.Top:
                        case Dock.Bottom:
                            _oldRow = _parentGrid.RowDefinitions[_rowNum].Height;
                            _parentGrid.RowDefinitions[_rowNum].Height = new GridLength(ActualHeight);
                            break;
                    }

                }
                else
                {
                    switch (DockDirection)
                    {
                        case Dock.Left:
                        case Dock.Right:
                            // Restores the width saved by the last dock, or the width captured at
                            // load if the button was never docked.
                            _parentGrid.ColumnDefinitions[_columnNum].Width = _oldColumn;
                            break;
                        case Dock.Top:
                        case Dock.Bottom:
                            _parentGrid.RowDefinitions[_rowNum].Height = _oldRow;
                            break;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
