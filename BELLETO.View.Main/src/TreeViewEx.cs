/*
 * Tree view whose ItemsSource binds to ObjectControlS and whose two-way SelectedItem binds to
 * CurrentObject on the data context; the tree's own selection is copied into that property. When
 * the model reports a selected child that the user's mouse or arrow keys did not pick, the tree
 * walks that item's ancestor chain from the root. It expands and realizes each container in the
 * virtualizing panel, then scrolls the found item into view after the next layout pass. The input
 * preview handlers and the model callback share the isMouseDown flag to tell user-driven selection
 * apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.View.Common;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;

namespace BELLETO.View.Main
{
    public class TreeViewEx : TreeView
    {
        /// <summary>
        /// Registered under the name SelectedItem, so it hides the read-only TreeView.SelectedItem
        /// and binds two-way without setting Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewEx),
                new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });
        /// <summary>
        /// True while a mouse button or an Up, Down, PageUp or PageDown key is held down, and also
        /// cleared when the model reports mouseDownItem, the data item under the pointer at the
        /// last press. While it is true, model selection changes do not scroll.
        /// </summary>
        bool isMouseDown = false;
        object mouseDownItem = null;

        public TreeViewEx()
        {
            this.SelectedItemChanged += this.AssociatedObjectSelectedItemChanged;
            Binding tripBind = new Binding("ObjectControlS");
            this.SetBinding(TreeView.ItemsSourceProperty, tripBind);
            Binding selBind = new Binding("CurrentObject");
            this.SetBinding(TreeViewEx.SelectedItemProperty, selBind);
            this.DataContextChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.TreeViewExDataContextChanged);

            this.PreviewMouseDown += this.TreeViewExPreviewMouseDown ;
            this.PreviewMouseUp += this.TreeViewExPreviewMouseUp;

            this.PreviewKeyDown += this.TreeViewExPreviewKeyDown;
            this.PreviewKeyUp += this.TreeViewExPreviewKeyUp;
        }

        void TreeViewExPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.PageUp || e.Key == Key.PageDown)
                isMouseDown = false;
        }

        void TreeViewExPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.PageUp || e.Key == Key.PageDown)
                isMouseDown = true;
        }

        void TreeViewExPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
 	        this.isMouseDown = false;
        }

        void TreeViewExPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.isMouseDown = true;
            this.mouseDownItem = (e.OriginalSource as FrameworkElement).DataContext;
        }

        private void TreeViewExDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only an EntityOperator context together with virtualization lets the model event
            // drive scrolling; in every other case each selected TreeViewItem scrolls itself into
            // view.
            bool isVirtualizing = (bool)this.GetValue(VirtualizingStackPanel.IsVirtualizingProperty);
            var viewModelExpOperator = this.DataContext as EntityOperator;
            var oldOperator = e.OldValue as EntityOperator;
            if (oldOperator != null)
                oldOperator.ChildSelectedChangedEvent -= OperChildSelectedChangedEvent;
            this.RemoveHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(TreeViewSelected));

            if (viewModelExpOperator != null && isVirtualizing)
                viewModelExpOperator.ChildSelectedChangedEvent += OperChildSelectedChangedEvent;
            else
                this.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(TreeViewSelected));
        }

        void OperChildSelectedChangedEvent(Entity obj)
        {
            if (isMouseDown)
            {
                // A user-driven change stops here without scrolling, and the flag is cleared only
                // when the reported item is the one that was pressed.
                if (mouseDownItem == obj) isMouseDown = false;
                return;
            }
            // Queued rather than run inline, so the search runs after the dispatcher's current
            // work.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsLoaded || !IsEnabled) return;
                int tryCount = 0;
                TreeViewItem tvi = null;
                // At most four tries (tryCount 0 to 3), because each failed pass forces a layout
                // that may realize more containers.
                while (tvi == null)
                {
                    if (tryCount > 3) break;
                    tvi = GetBringItem(obj);
                    tryCount++;
                }
                if (tvi != null) BringIntoView(tvi);
            }));
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private void AssociatedObjectSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                SelectedItem = e.NewValue;
            }
            catch (Exception)
            { SelectedItem = null; }   
        }

        private static void TreeViewSelected(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
            }
        }

        /// <summary>
        /// Returns the realized TreeViewItem for entity, or null when a container along the path is
        /// not generated yet or the final container holds another item.
        /// </summary>
        private TreeViewItem GetBringItem(ObjectControl entity)
        {
            if (entity == null) return null;
            var selectEntity = entity;
            //先将树形数据压成栈，然后依次出栈得到具体的层级
            var stack = new Stack<ObjectControl>();
            stack.Push(entity);
            while (entity.ParentObject != null)
            {
                stack.Push(entity.ParentObject);
                entity = entity.ParentObject;
            }

            // Example: for C under B under A, the stack pops A, then B, then C, and each item is
            // looked up inside the container found in the step before.
            ItemsControl rootControl = this;

            while (stack.Count > 0 && rootControl != null)
            {
                var curItem = stack.Pop();
                var curControl = rootControl as TreeViewItem;
                if (curControl != null && !curControl.IsExpanded)
                    curControl.IsExpanded = true;
                // The item's position among its parent's ObjectControlS; root-level items use their position in the tree's Items.
                int index = curItem.ParentObject != null ? curItem.ParentObject.ObjectControlS.IndexOf(curItem) : this.Items.IndexOf(curItem);
                var curContainer = rootControl.ItemContainerGenerator.ContainerFromItem(curItem);
                var presenter = UIHelper.FindVisualChild<CustomVirtualizingStackPanel>(rootControl);
                // A missing container or panel means virtualization has not generated it yet, so a
                // synchronous layout pass runs before the second lookup.
                if (curContainer == null || presenter == null)
                {
                    rootControl.InvalidateMeasure();
                    rootControl.UpdateLayout();
                }
                if (presenter == null) presenter = UIHelper.FindVisualChild<CustomVirtualizingStackPanel>(rootControl);
                if (presenter != null)
                {
                    if (index >= 0) presenter.BringIntoView(index);
                }
                if (curContainer == null) curContainer = rootControl.ItemContainerGenerator.ContainerFromItem(curItem);
                rootControl = curContainer as ItemsControl;
            }
            var treeViewItem = rootControl as TreeViewItem;

            if (treeViewItem != null && treeViewItem.DataContext == selectEntity)
            {
                return treeViewItem;
            }
            return null;
        }

        FrameworkElement bringIntoView;
        /// <summary>
        /// Defers the scroll until after the next layout pass. Invalidating the target's measure
        /// makes sure a pass happens, and only the latest requested element is scrolled.
        /// </summary>
        public void BringIntoView(FrameworkElement visual)
        {
            if (bringIntoView != null && bringIntoView != visual)
            {
                LayoutUpdated -= OnElementLayoutUpdated;
            }

            LayoutUpdated += OnElementLayoutUpdated;
            bringIntoView = visual;

            visual.InvalidateMeasure();
        }

        private void OnElementLayoutUpdated(object sender, EventArgs e)
        {
            // Unsubscribes first so each request scrolls once; Rect.Empty brings the whole element
            // into view.
            LayoutUpdated -= OnElementLayoutUpdated;

            if (bringIntoView != null)
            {
                bringIntoView.BringIntoView(Rect.Empty);
            }

            bringIntoView = null;
        }
    }
}
