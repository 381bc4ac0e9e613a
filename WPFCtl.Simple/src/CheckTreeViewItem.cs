/*
 * Gives each tree item a three-state IsChecked that spreads down to its children and up to its
 * parents. Setting IsChecked runs IsCheckedPropertyChanged, which expands the item when it is
 * checked or indeterminate and raises the direct Checked or UnChecked event. It then calls
 * SetIsChecked, which pushes a definite value into every generated child container and has the
 * parent recompute its state in VerifyCheckState. The container overrides find the enclosing
 * CheckTreeView so every nested container gets its check handlers and generator hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Common;

namespace WPFCtl.Simple
{
    /// <summary>
    /// Represents a selectable item in a CheckTreeView. Inherits TreeViewItem.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(CheckTreeViewItem))]
    public class CheckTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// The default is false. Null is the indeterminate state a parent takes when its visible
        /// children disagree.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckTreeViewItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsCheckedPropertyChanged));

        private bool _isFirst;

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Every change, whether from the user, a binding or propagation, raises an event and
        /// propagates. A parent's change therefore re-enters this callback for every child whose
        /// value differs.
        /// </summary>
        private static void IsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckTreeViewItem treeItem = (CheckTreeViewItem)d;

            // 完成设置状态后，激发新选定的事件
            if (!treeItem.IsChecked.HasValue)
            {
                treeItem.IsExpanded = true;
            }
            else
            {
                if ((bool)treeItem.IsChecked)
                {
                    treeItem.IsExpanded = true;

                    treeItem.OnChecked(new RoutedEventArgs(CheckTreeViewItem.CheckedEvent, treeItem));
                }
                else
                {
                    treeItem.OnUnChecked(new RoutedEventArgs(CheckTreeViewItem.UnCheckedEvent, treeItem));
                }
            }

            //传递选项状态给子节点 
            treeItem.SetIsChecked(treeItem.IsChecked, true, true);
        }

        /// <summary>
        /// The Equals check skips a redundant set. The set itself fires the changed callback, which
        /// propagates before the flags here are handled. Only generated child containers are
        /// reached, so children created later get their state from CheckTreeView's generator
        /// callback, and an indeterminate value is never pushed down.
        /// </summary>
        internal void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (!IsChecked.Equals(value))
            {
                IsChecked = value;
            }

            if (updateChildren)
            {
                if (IsChecked.HasValue)
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        CheckTreeViewItem childContainer = ItemContainerGenerator.ContainerFromIndex(i) as CheckTreeViewItem;
                        if (childContainer != null)
                        {
                            childContainer.SetIsChecked(value, true, false);
                        }
                    }
                }
            }

            if (updateParent)
            {
                CheckTreeViewItem parentContainer = this.GetParentElement<CheckTreeViewItem>();
                if (parentContainer != null)
                {
                    parentContainer.VerifyCheckState();
                }
            }
        }

        /// <summary>
        /// The parent's state is the common value of its visible generated children, or null as
        /// soon as two of them differ. Example: children true, true, false give null, while true,
        /// true give true; no visible children also give null. The result is applied without
        /// touching the children and is passed further up.
        /// </summary>
        private void VerifyCheckState()
        {
            _isFirst = true;
            bool? state = null;
            for (int i = 0; i < Items.Count; i++)
            {
                CheckTreeViewItem childContainer = ItemContainerGenerator.ContainerFromIndex(i) as CheckTreeViewItem;

                if (childContainer != null && childContainer.Visibility == Visibility.Visible)
                {
                    bool? current = childContainer.IsChecked;
                    // 处理子节点，并且必要时进行比较
                    if (_isFirst)
                    {
                        state = current;
                        _isFirst = false;
                    }
                    else
                    {
                        if (state != current)
                        {
                            state = null;
                            break;
                        }
                    }
                }
            }
            SetIsChecked(state, false, true);
        }

        #region 自定义事件
        /// <summary>
        /// Direct routing runs only the handlers on this item, so CheckTreeView must attach to each
        /// container rather than listen on the tree.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(CheckTreeViewItem));

        public static readonly RoutedEvent UnCheckedEvent = EventManager.RegisterRoutedEvent("UnChecked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(CheckTreeViewItem));

        static CheckTreeViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckTreeViewItem), new FrameworkPropertyMetadata(typeof(CheckTreeViewItem)));
        }

        /// <summary>
        /// Ocurres when the user Checkes an item.
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        public event RoutedEventHandler Checked
        {
            add
            {
                this.AddHandler(CheckTreeViewItem.CheckedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CheckTreeViewItem.CheckedEvent, value);
            }
        }

        /// <summary>
        /// Called when the CheckTreeViewItem is Checked. Raises the Checked event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnChecked(RoutedEventArgs e)
        {
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Ocurres when the user unChecks an item.
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        public event RoutedEventHandler UnChecked
        {
            add
            {
                this.AddHandler(CheckTreeViewItem.UnCheckedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CheckTreeViewItem.UnCheckedEvent, value);
            }
        }

        /// <summary>
        /// Called when the CheckTreeViewItem is unChecked. Raises the unChecked event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnUnChecked(RoutedEventArgs e)
        {
            this.RaiseEvent(e);
        }
        #endregion

        #region override
        /// <summary>
        /// Nested containers are wired to the enclosing CheckTreeView just like top-level ones. If
        /// no such tree is found, the container gets no handlers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            CheckTreeView parentTreeView = this.GetParentElement<CheckTreeView>();
            CheckTreeViewItem item = new CheckTreeViewItem();
            if (parentTreeView != null)
            {
                parentTreeView.OnNewContainer(item);
                item.ItemContainerGenerator.StatusChanged += parentTreeView.ItemContainerGeneratorStatusChanged;
            }
            return item;
        }

        /// <summary>
        /// Items that are themselves CheckTreeViewItem instances get the same wiring. Other items
        /// return false and receive a container from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            CheckTreeView parentTreeView = this.GetParentElement<CheckTreeView>();
            CheckTreeViewItem treeItem = item as CheckTreeViewItem;
            if (treeItem != null && parentTreeView != null)
            {
                parentTreeView.OnNewContainer(treeItem);
                treeItem.ItemContainerGenerator.StatusChanged += parentTreeView.ItemContainerGeneratorStatusChanged;
            }
            return item is CheckTreeViewItem;
        }
        #endregion
    }
}
