/*
 * Keeps the selected encoder visible in a grouped list. When the list's DataContext becomes an
 * EntityOperator and virtualization is on, the operator's child-selection event triggers a
 * deferred scroll, which asks the custom virtualizing panel to bring the item's index into view.
 * Otherwise it falls back to scrolling any ListBoxItem that raises Selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BELLETO.View.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public partial class GroupEncoderList
    {
        EntityOperator entityOperator;

        public GroupEncoderList()
        {
            InitializeComponent();
        }

        private void list_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This reads the IsVirtualizing value set on this control rather than on list, and
            // that value decides which scrolling strategy is wired up.
            var isVirtualizing = (bool)GetValue(VirtualizingStackPanel.IsVirtualizingProperty);
            if (entityOperator != null) entityOperator.ChildSelectedChangedEvent -= OperChildSelectedChangedEvent;
            RemoveHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(ListBoxSelected));
            entityOperator = list.DataContext as EntityOperator;
            if (entityOperator != null && isVirtualizing)
            {
                entityOperator.ChildSelectedChangedEvent += OperChildSelectedChangedEvent;
            }
            else
            {
                AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(ListBoxSelected));
            }
        }

        void OperChildSelectedChangedEvent(Entity obj)
        {
            // The scroll is queued on the dispatcher rather than run at once, so it happens after
            // the current selection work has finished.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => BringItemIntoView(obj)));
        }

        private void ListBoxSelected(object sender, RoutedEventArgs e)
        {
            var originalsource = e.OriginalSource as ListBoxItem;
            if (originalsource != null)
            {
                originalsource.BringIntoView();
            }
        }

        public void BringItemIntoView(ObjectControl entity)
        {
            if (entity == null || entityOperator == null) return;

            var queue = new Stack<ObjectControl>();
            queue.Push(entity);

            var itemsControl = list;
            while (queue.Count > 0)
            {
                var childEntity = queue.Pop();
                var childContainer = itemsControl.ItemContainerGenerator.ContainerFromItem(childEntity);
                var virtualizingPanel = itemsControl.FindVisualChild<CustomVirtualizingStackPanel>();
                if (virtualizingPanel != null)
                {
                    // Because the entity pushed on the stack is never null, the index always comes
                    // from the operator's SelectedObjectControlS. The panel index is therefore
                    // right only while the list shows items in that order. For example, an entity
                    // at position 3 scrolls the panel to row 3, and an entity that is not found
                    // gives -1 and no scroll.
                    var idx = childEntity != null ? entityOperator.SelectedObjectControlS.IndexOf(childEntity) : itemsControl.ItemContainerGenerator.IndexFromContainer(childContainer);
                    if (idx >= 0)
                    {
                        virtualizingPanel.BringIntoView(idx);
                        if (childContainer == null) childContainer = itemsControl.ItemContainerGenerator.ContainerFromItem(childEntity);
                    }
                }
            }
        }
    }
}
