/*
 * A TreeView that shows its items under table columns. It holds a GridViewColumnCollection in
 * Columns, finds the header row presenter named PART_Header in its template, and creates
 * TreeListViewItem containers for its items.
 */
using System.Windows.Controls;
using System.Windows;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 创建GridView表格时使用该效果，其会给staticResource创建一个新的GridView，这样可以自适应与原GridView相同的表格效果
    /// </summary> 
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TreeListViewItem))]
    [TemplatePart(Name = "PART_Header", Type = typeof(GridViewHeaderRowPresenter))]
    public class TreeListView : TreeView
    {
        #region  Properties
        private GridViewHeaderRowPresenter _gridViewHeader;
        public GridViewHeaderRowPresenter GridViewHeader
        {
            get { return _gridViewHeader; }
            set { _gridViewHeader = value; }
        }
        #endregion

        static TreeListView()
        {
            ColumnsProperty = DependencyProperty.Register("Columns",
                typeof(GridViewColumnCollection), typeof(TreeListView),
                new UIPropertyMetadata(null));

            AutoResizeColumnsProperty = DependencyProperty.Register("AutoResizeColumns",
                typeof(bool), typeof(TreeListView), new UIPropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        public TreeListView()
        {
            // The collection is created per instance rather than as the metadata default, which
            // would be one collection shared by every TreeListView.
            Columns = new GridViewColumnCollection();
        }

        public GridViewColumnCollection Columns
        {
            get
            {
                return (GridViewColumnCollection)GetValue(ColumnsProperty);
            }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        public static readonly DependencyProperty ColumnsProperty;

        public bool AutoResizeColumns
        {
            get
            {
                return (bool)GetValue(AutoResizeColumnsProperty);
            }
            set
            {
                SetValue(AutoResizeColumnsProperty, value);
            }
        }

        public static readonly DependencyProperty AutoResizeColumnsProperty;

        public override void OnApplyTemplate()
        {
            ControlTemplate template = this.Template;
            // GridViewHeader stays null when the template has no PART_Header of that type.
            _gridViewHeader = template.FindName("PART_Header", this) as GridViewHeaderRowPresenter;
            base.OnApplyTemplate();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        /// <summary>
        /// Items that are already a TreeListViewItem are shown as they are; every other item gets a
        /// new container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
