/*
 * Collapses ("docks") the Grid column or row that this GridSplitter sits in, and restores it on
 * undock. OnInitialized takes the dock axis from the splitter's alignment. OnApplyTemplate hooks
 * the template parts and mouse handlers, then finds the parent Grid and the track index. The
 * Grid's first Loaded applies the starting IsDock value. Each later IsDock change runs ChangeDock,
 * which either saves the track size and shrinks the track (to the bar's width for ShowBar, or to
 * 20 pixels with a show button for ShowBT) or puts back the saved size and minimum. While docked,
 * a press and release that leaves the track a different size undocks it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 支持停靠的GridSplitter
    /// </summary>
    [TemplatePart(Name = PartSplitterBack, Type = typeof(Border))]
    [TemplatePart(Name = PartShowBT, Type = typeof(Button))]
    [TemplatePart(Name = PartDockTog, Type = typeof(ToggleButton))]
    public class DockSplitter : GridSplitter
    {
        #region Fields

        /// <summary>
        /// Names the template must give its elements; OnApplyTemplate finds them with FindName, and
        /// a missing one leaves its field null.
        /// </summary>
        private const string PartSplitterBack = "PART_SplitterBack";

        private const string PartShowBT = "PART_ShowBT";

        private const string PartDockTog = "PART_DockTog";

        /// <summary>
        /// Column and row index of the track in the parent Grid. Each stays -1 when the Grid has no
        /// column (or row) definitions, and the mouse handlers and ParentGridLoaded test for that
        /// before indexing.
        /// </summary>
        private int _rowNum = -1;

        private int _columnNum = -1;

        /// <summary>
        /// Track size to restore on undock. It is saved when docking, seeded on the Grid's first
        /// Loaded, and replaced in SpreadSplitterMouseUp when a docked track was resized.
        /// </summary>
        private GridLength _oldRow;

        private GridLength _oldColumn;

        /// <summary>
        /// Cursor read at the first Loaded; PartSplitterBackMouseMove puts it back after
        /// PartDockTogMouseMove has cleared it.
        /// </summary>
        private Cursor _oldCursor;

        private Grid _parentGrid;

        /// <summary>
        /// Minimum width or height saved by ShowBar docking, and NaN until then. Columns and rows
        /// share this one slot, since a splitter uses only one axis.
        /// </summary>
        private double _oldMinValue = double.NaN;

        /// <summary>
        /// Makes ParentGridLoaded do its work only once, even if the Grid raises Loaded again or
        /// the handler has been added more than once.
        /// </summary>
        private bool _isload;

        // 模板定义部分
        private ToggleButton _partDockTog;

        private Button _partShowBT;

        private Border _partSplitterBack;

        /// <summary>
        /// Track sizes read on preview mouse down while docked, so that mouse up can tell whether
        /// the press resized the track.
        /// </summary>
        private GridLength _tempColumn;

        private GridLength _tempRow;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Registers the dependency properties and assigns them to the public static fields below.
        /// IsDock binds two-way by default and calls IsDockChanged on every change. The
        /// DefaultStyleKey override makes WPF look up the theme style keyed by DockSplitter.
        /// </summary>
        static DockSplitter()
        {
            // ShowMes is used as the tooltip while the track is docked in ShowBar mode.
            ShowMesProperty = DependencyProperty.Register("ShowMes", typeof(string), typeof(DockSplitter), new PropertyMetadata("未设置"));
            DockShowProperty = DependencyProperty.Register("DockShow", typeof(DockShowTypes), typeof(DockSplitter));
            DockDirectionProperty = DependencyProperty.Register("DockDirection", typeof(Dock), typeof(DockSplitter));
            IsDockProperty = DependencyProperty.Register("IsDock", typeof(bool), typeof(DockSplitter), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsDockChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockSplitter), new FrameworkPropertyMetadata(typeof(DockSplitter)));
        }

        public DockSplitter()
        {
            Loaded += SpreadSplitterLoaded;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// DockDirection has no public setter; only OnInitialized sets it, through
        /// SetDockDirection.
        /// </summary>
        public static DependencyProperty DockDirectionProperty;

        public static DependencyProperty DockShowProperty;

        /// <summary>
        /// 是否合拢
        /// </summary>
        public static DependencyProperty IsDockProperty;

        /// <summary>
        /// 显示的字符
        /// </summary>
        public static DependencyProperty ShowMesProperty;

        /// <summary>
        /// 合拢方向
        /// </summary>
        public Dock DockDirection
        {
            get { return (Dock)GetValue(DockDirectionProperty); }
        }

        /// <summary>
        /// 显示方式
        /// </summary>
        public DockShowTypes DockShow
        {
            get { return (DockShowTypes)GetValue(DockShowProperty); }
            set { SetValue(DockShowProperty, value); }
        }

        public bool IsDock
        {
            get { return (bool)GetValue(IsDockProperty); }
            set { SetValue(IsDockProperty, value); }
        }

        /// <summary>
        /// 显示的字符
        /// </summary>
        public string ShowMes
        {
            get { return (string)GetValue(ShowMesProperty); }
            set { SetValue(ShowMesProperty, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// IsDock 附加属性的回调方法
        /// </summary>
        private static void IsDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every IsDock change, including one made by XAML or a binding before the
            // template and parent Grid are known.
            var split = d as DockSplitter;
            if (split != null)
            {
                split.ChangeDock();
            }
        }

        /// <summary>
        /// Applies the current IsDock value to the parent Grid: Left and Right change the column,
        /// Top and Bottom change the row. Any exception is caught and ignored. If IsDock changes
        /// before OnApplyTemplate has set _parentGrid, the first Grid access throws and nothing is
        /// changed; ParentGridLoaded applies the value later.
        /// </summary>
        private void ChangeDock()
        {
            try
            {
                if (IsDock)
                {
                    switch (DockDirection)
                    {
                        case Dock.Left:
                        case Dock.Right:
                            // Saves the full width first so that undocking can put it back.
                            _oldColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                            if (DockShow == DockShowTypes.ShowBar)
                            {
                                // The minimum is saved and cleared, because the column could not
                                // shrink below MinWidth. The new width is the bar plus its
                                // horizontal margins: for example, ActualWidth 5 with margins of 1
                                // and 1 gives a 7 pixel column.
                                _oldMinValue = _parentGrid.ColumnDefinitions[_columnNum].MinWidth;
                                _parentGrid.ColumnDefinitions[_columnNum].MinWidth = 0;
                                double tempWidth = ActualWidth + Margin.Left + Margin.Right;
                                this._parentGrid.ColumnDefinitions[_columnNum].Width = new GridLength(tempWidth);
                                ToolTip = ShowMes;
                            }
                            else if (DockShow == DockShowTypes.ShowBT)
                            {
                                // ShowBT swaps the toggle for the show button and fixes the column
                                // at 20 pixels; MinWidth is left as it is in this mode.
                                _partShowBT.Visibility = Visibility.Visible;
                                _partDockTog.Visibility = Visibility.Collapsed;
                                this._parentGrid.ColumnDefinitions[_columnNum].Width = new GridLength(20);
                            }
                            break;

                        case Dock.Top:
                        case Dock.Bottom:
                            // Same steps as the column case, using height, MinHeight and the
                            // vertical margins.
                            _oldRow = _parentGrid.RowDefinitions[_rowNum].Height;

                            if (DockShow == DockShowTypes.ShowBar)
                            {
                                _oldMinValue = _parentGrid.RowDefinitions[_rowNum].MinHeight;
                                _parentGrid.RowDefinitions[_rowNum].MinHeight = 0;
                                double tempHeight = ActualHeight + Margin.Top + Margin.Bottom;
                                this._parentGrid.RowDefinitions[_rowNum].Height = new GridLength(tempHeight);
                                ToolTip = ShowMes;
                            }
                            else if (DockShow == DockShowTypes.ShowBT)
                            {
                                _partShowBT.Visibility = Visibility.Visible;
                                _partDockTog.Visibility = Visibility.Collapsed;
                                this._parentGrid.RowDefinitions[_rowNum].Height = new GridLength(20);
                            }
                            break;
                    }
                }
                else
                {
                    switch (DockDirection)
                    {
                        case Dock.Left:
                        case Dock.Right:
                            // The minimum is restored only if one was saved and it is not zero.
                            // NaN means ShowBar docking never ran, and a saved 0 is the same value
                            // that docking set.
                            if (!double.IsNaN(_oldMinValue) && Math.Abs(_oldMinValue - 0d) > double.Epsilon)
                            {
                                this._parentGrid.ColumnDefinitions[_columnNum].MinWidth = _oldMinValue;
                            }
                            // In ShowBT mode, this size restore is the only layout change on
                            // undock.
                            this._parentGrid.ColumnDefinitions[_columnNum].Width = _oldColumn;
                            break;

                        case Dock.Top:
                        case Dock.Bottom:
                            if (!double.IsNaN(_oldMinValue) && Math.Abs(_oldMinValue - 0d) > double.Epsilon)
                            {
                                this._parentGrid.RowDefinitions[_rowNum].MinHeight = _oldMinValue;
                            }
                            this._parentGrid.RowDefinitions[_rowNum].Height = _oldRow;
                            break;
                    }

                    // The undock UI step is chosen by DockShow at undock time, so it reverses the
                    // dock step only if DockShow has not changed in between.
                    if (DockShow == DockShowTypes.ShowBar)
                    {
                        ToolTip = null;
                    }
                    else if (DockShow == DockShowTypes.ShowBT)
                    {
                        _partShowBT.Visibility = Visibility.Collapsed;
                        _partDockTog.Visibility = Visibility.Visible;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 父节点
        /// </summary>
        private void ParentGridLoaded(object sender, RoutedEventArgs e)
        {
            // Seeds the restore sizes from the Grid's own definitions before calling ChangeDock.
            // This covers two cases: a starting IsDock of false, which raises no change callback,
            // and a starting true whose callback ran before the Grid was known.
            if (!_isload)
            {
                if (_columnNum >= 0)
                {
                    _oldColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                }

                if (_rowNum >= 0)
                {
                    _oldRow = _parentGrid.RowDefinitions[_rowNum].Height;
                }

                ChangeDock();
                _isload = true;
            }
        }

        /// <summary>
        /// Clears the splitter's cursor while the pointer is over the dock toggle, so the resize
        /// cursor does not show there.
        /// </summary>
        private void PartDockTogMouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = null;
        }

        /// <summary>
        /// Undocks through the IsDock property, so the change goes through IsDockChanged and
        /// ChangeDock.
        /// </summary>
        private void PartShowBTClick(object sender, RoutedEventArgs e)
        {
            IsDock = false;
        }

        /// <summary>
        /// 底部矩形层
        /// </summary>
        private void PartSplitterBackMouseMove(object sender, MouseEventArgs e)
        {
            // The resize cursor comes back only when the track is undocked, so a docked splitter
            // keeps the cleared cursor.
            if (!IsDock)
            {
                this.Cursor = _oldCursor;
            }
        }

        /// <summary>
        /// Only OnInitialized calls this.
        /// </summary>
        private void SetDockDirection(Dock value)
        {
            SetValue(DockDirectionProperty, value);
        }

        /// <summary>
        /// Keeps the first non-null cursor across later Loaded events.
        /// </summary>
        private void SpreadSplitterLoaded(object sender, RoutedEventArgs e)
        {
            if (_oldCursor == null)
            {
                _oldCursor = Cursor;
            }
        }

        /// <summary>
        /// 鼠标按下，在合拢状态记录下，合拢状态改变前的栏位大小
        /// </summary>
        private void SpreadSplitterMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While docked, records the current track sizes; SpreadSplitterMouseUp compares them
            // with the sizes at release.
            if (IsDock)
            {
                if (_columnNum >= 0)
                {
                    _tempColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                }

                if (_rowNum >= 0)
                {
                    _tempRow = _parentGrid.RowDefinitions[_rowNum].Height;
                }
            }
        }

        /// <summary>
        /// 鼠标放开，在合拢状态记录下，合拢状态改变后的栏位大小，并与改变前的栏位大小做比较，如果发生改变则取消合拢状态
        /// </summary>
        private void SpreadSplitterMouseUp(object sender, MouseButtonEventArgs e)
        {
            // If either track size differs from the one recorded on press, the new size becomes
            // the restore size before IsDock is cleared, so ChangeDock restores to where the track
            // was released. Example: a column docked at 7 pixels and released at 150 pixels sets
            // _oldColumn to 150 pixels; undocking then sets the column to 150 pixels.
            if (IsDock)
            {
                GridLength tempResultColumn = GridLength.Auto;
                GridLength tempResultRow = GridLength.Auto;

                if (_columnNum >= 0)
                {
                    tempResultColumn = _parentGrid.ColumnDefinitions[_columnNum].Width;
                }

                if (_rowNum >= 0)
                {
                    tempResultRow = _parentGrid.RowDefinitions[_rowNum].Height;
                }

                if (tempResultColumn != _tempColumn || tempResultRow != _tempRow)
                {
                    _oldColumn = tempResultColumn;
                    _oldRow = tempResultRow;

                    IsDock = false;
                }
                // Releases any mouse capture the splitter holds after the press; this runs only in
                // the docked state.
                ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// 重载事件,做一些对Grid行列处理
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Runs after the XAML attributes are set, so the alignment is known. Right alignment
            // gives Dock.Left, Left gives Right, Bottom gives Top and Top gives Bottom. Any other
            // combination leaves the default, Dock.Left, the enum's first value. ChangeDock treats
            // Left and Right alike, and Top and Bottom alike, so only the axis matters.
            HorizontalAlignment loadHorizontaAlign = HorizontalAlignment;
            VerticalAlignment loadVerticalAlign = VerticalAlignment;

            if (loadHorizontaAlign == HorizontalAlignment.Right && loadVerticalAlign == VerticalAlignment.Stretch)
            {
                SetDockDirection(Dock.Left);
            }
            else if (loadHorizontaAlign == HorizontalAlignment.Left && loadVerticalAlign == VerticalAlignment.Stretch)
            {
                SetDockDirection(Dock.Right);
            }
            else if (loadHorizontaAlign == HorizontalAlignment.Stretch && loadVerticalAlign == VerticalAlignment.Bottom)
            {
                SetDockDirection(Dock.Top);
            }
            else if (loadHorizontaAlign == HorizontalAlignment.Stretch && loadVerticalAlign == VerticalAlignment.Top)
            {
                SetDockDirection(Dock.Bottom);
            }

            base.OnInitialized(e);
        }

        /// <summary>
        /// While docked, the base handler, which starts the GridSplitter drag, is skipped.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsDock)
            {
                base.OnMouseLeftButtonDown(e);
            }
        }

        /// <summary>
        /// 父节点
        /// </summary>
        private void WPFGridDockUpdated()
        {
            // Only a Grid that is the direct parent is used; otherwise _parentGrid is null and
            // both indexes stay -1. Grid.GetColumn and Grid.GetRow return 0 when not set. An index
            // is read only when the Grid defines columns (or rows).
            _parentGrid = Parent as Grid;
            if (_parentGrid != null)
            {
                if (_parentGrid.ColumnDefinitions.Count > 0)
                {
                    _columnNum = Grid.GetColumn(this);
                }

                if (_parentGrid.RowDefinitions.Count > 0)
                {
                    _rowNum = Grid.GetRow(this);
                }

                _parentGrid.Loaded += ParentGridLoaded;
            }
        }

        #endregion Methods

        #region Template

        /// <summary>
        /// Each part is looked up with FindName and hooked only when found. ChangeDock's ShowBT
        /// paths use both buttons.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ControlTemplate controlTemplate = Template;
            _partDockTog = controlTemplate.FindName(PartDockTog, this) as ToggleButton;
            if (_partDockTog != null)
            {
                _partDockTog.MouseMove += PartDockTogMouseMove;
            }

            _partSplitterBack = controlTemplate.FindName(PartSplitterBack, this) as Border;
            if (_partSplitterBack != null)
            {
                _partSplitterBack.MouseMove += PartSplitterBackMouseMove;
            }

            _partShowBT = controlTemplate.FindName(PartShowBT, this) as Button;
            if (_partShowBT != null)
            {
                _partShowBT.Click += PartShowBTClick;
            }

            // The parent Grid and the track index become known only here, after the template is
            // applied. An IsDock change made before this point is reapplied when the Grid is first
            // loaded.
            PreviewMouseDown += SpreadSplitterMouseDown;
            PreviewMouseUp += SpreadSplitterMouseUp;
            WPFGridDockUpdated();
        }

        #endregion Template
    }
}
