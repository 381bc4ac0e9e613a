/*
 * A layer of a PlanarMap: a list of PlanarItem, placed on its canvas at their map points, with
 * extended selection. SelectEnd tells the selection once a selection gesture ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPFCtl.Complex
{
    /// <summary>The selection at the end of a selection gesture.</summary>
    public delegate void SelectEndHandler(IList selectedItems, bool isMultiMouseDown, object unSelectedItemHeader);

    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(PlanarItem))]
    public class PlanarLayer : ListBox
    {
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable",
            typeof(bool), typeof(PlanarLayer), new FrameworkPropertyMetadata(false));

        static PlanarLayer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PlanarLayer), new FrameworkPropertyMetadata(typeof(PlanarLayer)));
        }

        public PlanarLayer()
        {
            SelectionMode = SelectionMode.Extended;
        }

        /// <summary>Whether the items can be moved with the mouse.</summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public PlanarMap Map
        {
            get { return ItemsControlFromItemContainer(this) as PlanarMap ?? Parent as PlanarMap; }
        }

        public event SelectEndHandler SelectEnd;

        public void OnSelectedEnd(bool isMultiMouseDown, object unSelectedItemHeader)
        {
            if (SelectEnd != null) SelectEnd(SelectedItems, isMultiMouseDown, unSelectedItemHeader);
        }

        public void DeselectAll()
        {
            List<object> selectList = SelectedItems.Cast<object>().ToList();
            foreach (object o in selectList)
            {
                var item = ItemContainerGenerator.ContainerFromItem(o) as PlanarItem;
                if (item == null) SelectedItems.Remove(o);
                else item.IsSelected = false;
            }
        }

        /// <summary>Puts every item at its map point for the map's present scale.</summary>
        public void PlaceItems()
        {
            foreach (var o in Items)
            {
                var item = ItemContainerGenerator.ContainerFromItem(o) as PlanarItem;
                if (item != null) item.Place();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PlanarItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PlanarItem;
        }
    }
}
