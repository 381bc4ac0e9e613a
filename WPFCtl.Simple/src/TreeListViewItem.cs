/*
 * Rows of a tree that compute their nesting depth from their parent container and widen the grid
 * columns so their cells fit. A row resizes when it loads inside a TreeListView whose
 * AutoResizeColumns is set. It resizes again, with its expanded descendants, whenever its header's
 * expander button is checked. Columns only ever grow; the header presenter from the template
 * supplies the columns, expander and first-column indent.
 */
namespace WPFCtl.Simple
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using WPFCtl.Common;

	 /// <summary>
	/// 支持多层嵌套。
	/// </summary>
	[StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TreeListViewItem))]
	[TemplatePart(Name = "PART_Header", Type = typeof(TreeGridViewRowPresenter))]
	public class TreeListViewItem : TreeViewItem
	{
		static TreeListViewItem()
		{
			// Points the default style lookup at this type, so the theme's template with
			// PART_Header is applied.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
		}

		/// <summary>
		/// -1 marks the depth as not yet computed; Level fills it on first read and then keeps it.
		/// </summary>
		private int _level = -1;
		public Int32 Level
		{
			get
			{
				if (_level == -1)
				{
					// Top rows are owned by something other than a TreeListViewItem and get depth
					// 0; a child of a top row gets 1.
					TreeListViewItem parent = ItemsControlFromItemContainer(this) as TreeListViewItem;
					_level = (parent != null) ? parent.Level + 1 : 0;
				}
				return _level;
			}
		}

		public TreeListViewItem()
		{
			this.Loaded += TreeListViewItemLoaded;
		}

		private void TreeListViewItemLoaded(object sender, RoutedEventArgs e)
		{
			TreeListView tree = VisualHelper.GetParentElement<TreeListView>(this);
			if (tree == null)
				return;

			if (tree.AutoResizeColumns)
			{
				AutoResizeColumns();
			}
		}

		private TreeGridViewRowPresenter _partHeader;
		public override void OnApplyTemplate()
		{
			_partHeader = Template.FindName("PART_Header", this) as TreeGridViewRowPresenter;
			if (_partHeader != null)
			{
				_partHeader.Loaded += PartHeaderLoaded;
			}
			base.OnApplyTemplate();
		}

		private void PartHeaderLoaded(object sender, RoutedEventArgs e)
		{
			// Each check of the expander button resizes this row and its expanded descendants.
			_partHeader.ExpanderButton.Checked -= ExpanderButtonChecked;
			_partHeader.ExpanderButton.Checked += ExpanderButtonChecked;
		}

		private void ExpanderButtonChecked(object sender, RoutedEventArgs e)
		{
			SetChidAutoResizeColumns(this);
		}

		/// <summary>
		/// Recurses depth first through expanded rows; children without generated containers give
		/// null and are skipped, and each row resizes after its descendants.
		/// </summary>
		private void SetChidAutoResizeColumns(TreeListViewItem item)
		{
			if (item.IsExpanded)
			{
				for (int i = 0; i < item.Items.Count; i++)
				{
					TreeListViewItem child_item = item.ItemContainerGenerator.ContainerFromItem(item.Items[i])
					as TreeListViewItem;
					if (child_item != null)
					{
						SetChidAutoResizeColumns(child_item);
					}
				}
			}
			item.AutoResizeColumns();
		}

		/// <summary>
		/// 自动调整列宽。每次展开项后执行。
		/// </summary>
		public void AutoResizeColumns()
		{
			GridViewColumnCollection columns = _partHeader.Columns;
			for (int i = 0; i < columns.Count; i++)
			{
				GridViewColumn column = columns[i];
				// Treats the presenter's i-th visual child as the cell for column i.
				FrameworkElement element = VisualTreeHelper.GetChild(_partHeader, i) as FrameworkElement;
				if (element == null)
					continue;

				if (i == 0)
				{
					// The first cell also holds the expander and indent; for example, expander 16,
					// indent 38 and content 60 need 114.
					double width = _partHeader.Expander.DesiredSize.Width +
						_partHeader.FirstColumnIndent + element.DesiredSize.Width;
					if (column.ActualWidth < width)
					{
						column.Width = width;
					}
				}
				else if (column.ActualWidth < element.DesiredSize.Width)
				{
					column.Width = element.DesiredSize.Width;
				}
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TreeListViewItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is TreeListViewItem;
		}
	}
}
