/*
 * Keeps a SelectedItems list in step with the check boxes of a tree of CheckTreeViewItem
 * containers. Through OnNewContainer, every container the tree or a nested item creates is wired
 * to the Checked and UnChecked handlers, which add or remove the item's data, or the container
 * itself when it has no DataContext. In the other direction, InitSelectedItems walks the
 * containers and checks those whose item is already in SelectedItems. Containers exist only once
 * generated, so collapsed nodes are expanded for the walk and collapsed again when their generator
 * reports ContainersGenerated. A shared counter stops the descent once every selected item has
 * been found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 增加额外绑定属性SelectedItems，用于获取当前选择项列表
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(CheckTreeViewItem))]
    public class CheckTreeView : TreeView
    {
        /// <summary>
        /// The property binds two-way by default, so a bound source receives any instance set here.
        /// Every new value re-runs InitSelectedItems to check the matching containers.
        /// </summary>
        public static DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(CheckTreeView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsPropertyChanged));
        public IList SelectedItems
        {
            get { return (IList) GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        static CheckTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckTreeView), new FrameworkPropertyMetadata(typeof(CheckTreeView)));
        }

        public CheckTreeView()
        {
            // The delegates are created once so OnNewContainer can remove and re-add the same
            // ones.
            CheckedHandler = CheckTreeViewItemChecked;
            UnCheckedHandler = CheckTreeViewItemUnChecked;

            // 监听ItemSource发生改变的事件
            DependencyPropertyDescriptor DescriptorItemModel = DependencyPropertyDescriptor.FromProperty(
                     ItemsSourceProperty, typeof(CheckTreeView));
            if (DescriptorItemModel != null)
            {
                // SelectedItems starts as an empty list so the check handlers have somewhere to
                // add to. The property-changed callback returns at once for an empty list.
                SelectedItems = new List<object>();
                DescriptorItemModel.AddValueChanged(this, this.ItemsSourceChanged);                    
            }

            // Top-level containers are generated after ItemsSource is set, so the selection is
            // applied again once they exist.
            ItemContainerGenerator.StatusChanged += new EventHandler(ViewItemContainerGeneratorStatusChanged);
        }

        /// <summary>
        /// ItemsSource通知方式2，该方式无法监听一级目录
        /// </summary>
        private void ItemsSourceChanged(object sender, EventArgs e)
        {
            // A new IList source discards the current selection. SelectedItems becomes a new,
            // empty instance of the source's own collection type (a list for an array), which
            // must otherwise have a public parameterless constructor. A source that is not an
            // IList keeps the old selection.
            if (this.ItemsSource is IList)  // 这个时候itemSource已经发生改变
            {
                Type itemsSourceType = this.ItemsSource.GetType();
                SelectedItems = itemsSourceType.IsArray ? new List<object>() : (IList)Activator.CreateInstance(itemsSourceType);
            }
        }

        private void ViewItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator generator = sender as ItemContainerGenerator;
            // Before this status, ContainerFromItem returns null and InitSelectedItems could check
            // nothing.
            if (generator != null && generator.Status == GeneratorStatus.ContainersGenerated)
            {
                // 增加该步实现绑定数据的控制
                InitSelectedItems();
            }
        }
      
        /// <summary>
        /// ItemsSource通知方式1，该方式无法监听一级目录
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckTreeView checkTreeView = d as CheckTreeView;
            if (checkTreeView != null)
            {
                checkTreeView.InitSelectedItems();
            }
        }

        /// <summary>
        /// Each new container is hooked to this tree's check handlers and, through its own
        /// generator, to ItemContainerGeneratorStatusChanged. This lets the selection reach nested
        /// levels as they are generated.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            CheckTreeViewItem item = new CheckTreeViewItem();
            item.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            OnNewContainer(item);
            return item;

        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Containers already generated for an item are wired here too. Only an item that is
            // itself a CheckTreeViewItem serves as its own container.
            CheckTreeViewItem checkTreeViewItem = this.ItemContainerGenerator.ContainerFromItem(item) as CheckTreeViewItem;
            if (checkTreeViewItem != null)
            {
                checkTreeViewItem.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
                OnNewContainer(checkTreeViewItem);
            }
            return item is CheckTreeViewItem;
        }

        internal void OnNewContainer(CheckTreeViewItem newContainer)
        {
            // Removing before adding means a container that passes through both overrides, or
            // through them repeatedly, still calls each handler once per event.
            newContainer.Checked -= CheckedHandler;
            newContainer.UnChecked -= UnCheckedHandler;

            newContainer.Checked += CheckedHandler;
            newContainer.UnChecked += UnCheckedHandler;
        }

        internal void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator generator = sender as ItemContainerGenerator;
            if (generator != null && generator.Status == GeneratorStatus.ContainersGenerated)
            {
                // The CheckTreeViewItem ancestor of the first generated child is the node whose
                // children were just generated. The walk continues under that node, and then its
                // own state is pushed down to the new children, which SetIsChecked could not reach
                // before they existed.
                CheckTreeViewItem checkTreeViewItem = generator.ContainerFromIndex(0) as CheckTreeViewItem;
                if (checkTreeViewItem != null)
                {
                    CheckTreeViewItem parentCheckTreeViewItem = checkTreeViewItem.GetParentElement<CheckTreeViewItem>();
                    InitSelectedItems(parentCheckTreeViewItem);
                    parentCheckTreeViewItem.SetIsChecked(parentCheckTreeViewItem.IsChecked, true, false);

                    // A Tag of false marks a node that InitSelectedItems expanded only to generate
                    // its children, so the node is collapsed again and the mark is cleared. A node
                    // the user expanded has no such Tag and stays open.
                    if (parentCheckTreeViewItem.Tag != null && (bool)parentCheckTreeViewItem.Tag == false)
                    {
                        parentCheckTreeViewItem.IsExpanded = false;
                        parentCheckTreeViewItem.Tag = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Resets the counter and walks from the root. A null or empty list skips the walk, so
        /// nothing is unchecked here either.
        /// </summary>
        private void InitSelectedItems()
        {
            if (SelectedItems == null || SelectedItems.Count == 0) return;
            _selectedCount = 0;
            InitSelectedItems(this);
        }

        /// <summary>
        /// Walks one level: matching items are checked and counted, and descent continues only
        /// while some selected items are still unfound. Example: with two selected items both at
        /// the top level, the counter reaches 2 and no node is expanded. The counter is not reset
        /// by the generator-driven calls, so one walk can span several dispatcher turns.
        /// </summary>
        private void InitSelectedItems(ItemsControl control)
        {
            if (SelectedItems == null) return;
            foreach (var item in control.Items)
            {
                CheckTreeViewItem checkTreeViewItem = control.ItemContainerGenerator.ContainerFromItem(item) as CheckTreeViewItem;

                if (SelectedItems.Contains(item))
                {
                    if (checkTreeViewItem != null)
                        checkTreeViewItem.IsChecked = true;

                    _selectedCount++;
                }

                if (_selectedCount < SelectedItems.Count && checkTreeViewItem != null)
                {
                    if (checkTreeViewItem.IsExpanded)
                    {
                        InitSelectedItems(checkTreeViewItem);
                        // After the children are checked, the node's resulting state is pushed
                        // back down; an indeterminate state leaves the children as they are.
                        checkTreeViewItem.SetIsChecked(checkTreeViewItem.IsChecked, true, false);
                    }
                    else
                    {
                        // A collapsed node has no child containers yet. Expanding it makes its
                        // generator produce them, and ItemContainerGeneratorStatusChanged
                        // continues the walk there.
                        checkTreeViewItem.Tag = false;
                        checkTreeViewItem.IsExpanded = true;
                    }
                }
            }
        }

        private void CheckTreeViewItemChecked(object sender, RoutedEventArgs e)
        {
            CheckTreeViewItem item = sender as CheckTreeViewItem;

            // Runs at ContextIdle, after pending higher-priority dispatcher work, rather than
            // inside the IsChecked change. The data item is stored when the container has one,
            // otherwise the container itself, and never twice.
            Action onAction = () =>
            {
                if (item != null && SelectedItems != null)
                {
                    if (item.DataContext != null)
                    {
                        if (SelectedItems != null && !SelectedItems.Contains(item.DataContext))
                        {
                            SelectedItems.Add(item.DataContext);
                        }
                    }
                    else
                    {
                        if (!SelectedItems.Contains(item))
                        {
                            SelectedItems.Add(item);
                        }
                    }
                }
            }; 
            this.Dispatcher.BeginInvoke(onAction, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void CheckTreeViewItemUnChecked(object sender, RoutedEventArgs e)
        {
            CheckTreeViewItem item = sender as CheckTreeViewItem;
            
            // Mirrors the check handler. Only an explicit false raises UnChecked, so a node that
            // becomes indeterminate keeps whatever entry it had in the list.
            Action offAction = () =>
            {
                if (item != null && SelectedItems != null)
                {
                    if (item.DataContext != null)
                    {
                        if (SelectedItems.Contains(item.DataContext))
                        {
                            SelectedItems.Remove(item.DataContext);
                        }
                    }
                    else
                    {
                        if (SelectedItems.Contains(item))
                        {
                            SelectedItems.Remove(item);
                        }
                    }
                }
            }
                ;
            this.Dispatcher.BeginInvoke(offAction, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        #region Field
        private readonly RoutedEventHandler CheckedHandler;

        private readonly RoutedEventHandler UnCheckedHandler;
        
        // 记录已加载节点数量
        private int _selectedCount;

        #endregion
    }
}
