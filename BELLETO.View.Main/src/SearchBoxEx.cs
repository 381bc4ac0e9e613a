/*
 * SearchBoxEx is a ListBox whose template holds a search text box and a popup that shows the
 * items. Clicking or typing in the box opens the popup and filters the default view of ItemsSource
 * through OnFilter. The filter matches SearchText against the property named by SearchMemberPath
 * or the pinyin fields, and keeps only visible device entities. Enter or a double-click opens
 * real-time video for the selected entity. When GlobalVMData.SearchType is Filter, Enter in the
 * box hides non-matching tree nodes through ControlVis and recounts devices instead; an empty
 * query shows everything again. The template parts must be found in OnApplyTemplate before any
 * handler runs, because the handlers use them directly.
 */
using System.ComponentModel;
using BELLETO.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BELLETO.View.Common;
using System.Collections.Generic;
using BELLETO.ViewModel.Main;
using System.Reflection;
using System.Linq;
using System;
using BELLETO.Model.ISDK;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    /// <summary>
    /// The template must supply parts with these exact names: OnApplyTemplate looks each one up
    /// with FindName and keeps it in a field.
    /// </summary>
    [StyleTypedPropertyAttribute(Property = "ItemContainerStyle", StyleTargetType = typeof(ListBoxItem))]
    [TemplatePart(Name = "PART_ShowPopup",Type=typeof(Popup))]
    [TemplatePart(Name = "PART_PromptTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_SearchTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_PopupBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_ShowListBox", Type = typeof(ItemsPresenter))]
    public class SearchBoxEx:ListBox
    {

        #region 定义

        /// <summary>
        /// These template parts stay null until OnApplyTemplate finds them, and in design mode they
        /// are never looked up.
        /// </summary>
        Border _partPopupBorder;
        TextBlock _partPromptTextBlock;
        TextBox _partSearchTextBox;
        ItemsPresenter _partShowListBox;
        Popup _partShowPopup;
        /// <summary>
        /// Holds the leaf entities whose names lack the current tree query. The Enter handler fills
        /// it and FliterSearch collapses each one.
        /// </summary>
        List<Entity> List = new List<Entity>();

        #endregion

        #region 字段属性

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(SearchBoxEx),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 要搜索的成员名称
        /// </summary>
        public static readonly DependencyProperty SearchMemberPathProperty =
            DependencyProperty.Register("SearchMemberPath", typeof(string), typeof(SearchBoxEx),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 搜索结果集
        /// </summary>
        public static DependencyProperty SearchResultItemsProperty =
           DependencyProperty.Register("SearchResultItems", typeof(System.Collections.IList), typeof(SearchBoxEx),
           new FrameworkPropertyMetadata());

        /// <summary>
        /// Static, so every SearchBoxEx shares it. The tree-mode Enter handler sets it from
        /// ItemsSource, and ShowAllEntity, EntityEndSearch and FliterSearch walk it.
        /// </summary>
        static List<Entity> entityList = new List<Entity>();


        /// <summary>
        /// OnFilter and LostFocus read this value, but the tree search reads the text box's Text
        /// directly.
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// Name of a public property that TestStringMatch reads from each item by reflection; while
        /// it is empty, OnFilter rejects every item.
        /// </summary>
        public string SearchMemberPath
        {
            get { return (string)GetValue(SearchMemberPathProperty); }
            set { SetValue(SearchMemberPathProperty, value); }
        }

        /// <summary>
        /// Optional list that SearchMethod clears before each search and OnFilter refills with
        /// every item it accepts.
        /// </summary>
        public System.Collections.IList SearchResultItems
        {
            get { return (System.Collections.IList)GetValue(SearchResultItemsProperty); }
            set { SetValue(SearchResultItemsProperty, value); }
        }
        #endregion

        #region 构造函数
        static SearchBoxEx()
        {
            // Makes WPF look up a default style keyed by SearchBoxEx rather than ListBox, which is
            // where the template with the PART_ elements comes from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBoxEx),
                new FrameworkPropertyMetadata(typeof(SearchBoxEx)));
        }
        #endregion

        #region 公开方法
        public override void OnApplyTemplate()
        {
            // In the designer no handlers are wired and the part fields stay null.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ControlTemplate executeResult = Template;
                _partSearchTextBox = executeResult.FindName("PART_SearchTextBox", this) as TextBox;
                if (_partSearchTextBox != null)
                {
                    _partSearchTextBox.PreviewMouseDown += PartSearchTextBoxPreviewMouseDown;
                    _partSearchTextBox.TextChanged += PartSearchTextBoxTextChanged;
                    _partSearchTextBox.GotFocus += PartSearchTextBoxGotFocus;
                    _partSearchTextBox.LostFocus += PartSearchTextBoxLostFocus;
                    _partSearchTextBox.KeyUp += PartSearchTextBoxKeyUp;
                }
                _partPromptTextBlock = executeResult.FindName("PART_PromptTextBlock", this) as TextBlock;
                _partShowPopup = executeResult.FindName("PART_ShowPopup", this) as Popup;
                _partPopupBorder = executeResult.FindName("PART_PopupBorder", this) as Border;
                _partShowListBox = executeResult.FindName("PART_ShowListBox", this) as ItemsPresenter;
                // Window.GetWindow returns null if the control is not yet in a window, and then
                // the close-on-deactivate and close-on-outside-click handlers are attached once the
                // control is loaded into one. They are detached again when it is unloaded.
                if (_windowHook == null)
                    _windowHook = new HostWindowHook(this, MainWindowDeactivated, MainWindowPreviewMouseDown);
                _windowHook.AttachWhileLoaded();
                PreviewMouseDoubleClick += SearchBoxPreviewMouseDoubleClick;
            }
            base.OnApplyTemplate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base ListBox handles its own keys first, such as arrow navigation between items.
            base.OnKeyDown(e);
            if (e.Key == Key.Return)
            {
                // Return with the popup closed leaves the whole method, so none of the later key
                // handling runs for it.
                if (!_partShowPopup.IsOpen) { return; }
                // In tree mode, Enter in the search box applies the query to the tree in KeyUp.
                if (!(GlobalVMData.SearchType == SearchOrderTypes.Filter && _partSearchTextBox.IsFocused))
                    OpenVideo();
            }

            // Any key other than an arrow, pressed while focus is inside the list, sends focus
            // back to the text box so typing keeps editing the query; Return with the popup open
            // closes it instead.
            if (e.Key != Key.Down
                && e.Key != Key.Up
                && !_partSearchTextBox.IsFocused)
            {
                if (e.Key == Key.Return && _partShowPopup.IsOpen)
                {
                    _partShowPopup.IsOpen = false;
                }
                else
                    _partSearchTextBox.Focus();
            }

            // In tree mode, Escape returns focus to the box and hides the popup.
            if (GlobalVMData.SearchType == SearchOrderTypes.Filter)
            {
                if (e.Key == Key.Escape)
                {
                    _partSearchTextBox.Focus();
                    _partShowPopup.IsOpen = false;
                }
            }
           
        }
         private void OpenVideo()
        {
            // A negative SelectedIndex means nothing is selected, and then nothing opens.
            if (SelectedIndex < 0)
            { }
            else
            {
                // Items holds the filtered view, so SelectedIndex counts only matching entries.
                // ContainerFromItem returns null for an item that has no generated container, and
                // then nothing opens.
                var container = ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex]) as ListBoxItem;
                if (container == null) { return; }
                var treeEntity = container.Content as Entity;
                if (treeEntity != null)
                {
                    // Entities with either of these ModuleUseType values never open real-time
                    // video here.
                    if (treeEntity.ModuleUseType != "MonitorLP" && treeEntity.ModuleUseType != "TVWallExplorerLP")
                    {
                        treeEntity.RTEncoderCtrl.OpenRealTimeVideo();
                    }
                }
            }
        }

        /// <summary>
        /// 搜索结果集过滤
        /// </summary>
        private void FliterSearch()
        {

            ((EntityOperator)DataContext).IsFliterSearch = true;
            //保证代人列表中的数据都是需要隐藏的模块
            ShowAllEntity();
            // ShowAllEntity has just made everything visible, so only the leaves that failed to
            // match are hidden at this point.
            for (int i = 0; i < List.Count; i++)
            {
                List[i].ControlVis = Visibility.Collapsed;
            }

            // Only non-device entities, the grouping nodes, are visited here; devices keep the
            // visibility set above.
            foreach (Entity entity in entityList)
            {
                if (entity.EntityItem.EntityType == EntityTypes.Encoder) { continue; }

                // A grouping node is hidden when no visible child is a device or a grouping node
                // that in turn has such a child, checked through all nested levels.
                if (!SetTermCollapsed(entity))
                {
                    entity.ControlVis = Visibility.Collapsed;
                }
                // Counts are refreshed only for nodes that are still visible.
                if(entity.ControlVis == Visibility.Visible)
                    GetSearchCount(entity);
                // The counters are fields shared with GetSearchCount, so they are reset before the
                // next top-level entity.
                i = 0;
                k = 0;
            }
        }

        /// <summary>
        /// 设置层级隐藏
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool SetTermCollapsed(Entity entity)
        {
            // Returns true as soon as one visible child is a device or a group that in turn has
            // such a child. An entity with no children returns false, so an empty group is always
            // hidden.
            foreach (Entity child in entity.ObjectControlS)
            {
                if (child.ControlVis == Visibility.Visible
                    && (child.EntityItem.EntityType == EntityTypes.Encoder || SetTermCollapsed(child)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Running totals for GetSearchCount: i counts visible devices and k counts visible online
        /// devices. Recursive calls add to the same fields.
        /// </summary>
        int i = 0;
        int k = 0;
        /// <summary>
        /// 获取在线总数和总数
        /// </summary>
        /// <param name="entity"></param>
        private void GetSearchCount(Entity entity)
        {
            // Sub-nodes are walked depth-first before the child itself is counted, so devices at
            // any depth add to the totals.
            foreach (Entity child in entity.ObjectControlS)
            {
                if (child.ObjectControlS.Count > 0)
                {
                    GetSearchCount(child);
                }
                if (child.ControlVis == Visibility.Visible && child.EntityItem.EntityType == EntityTypes.Encoder)
                {
                    i++;
                }
                if (child.ControlVis == Visibility.Visible && child.EntityItem.EntityType == EntityTypes.Encoder && child.IsOnLine)
                {
                    k++;
                }
            }
            // Example: visible devices A (online), B (online) and C (offline) under one top node
            // give ChildOnLineCount 2 and ChildAllCount "3". ChildAllCount is stored as a string.
            entity.ChildOnLineCount = k;
            entity.ChildAllCount = i.ToString();
        }

        //鼠标双击打开实时视频
        private void SearchBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks on an element inside an ancestor Grid named "BoxGrid" open video;
            // double-clicks elsewhere in the control do nothing.
            var originalElement = e.OriginalSource as DependencyObject;
            var resultElement = VisualHelper.GetParentElement<Grid>(originalElement, "BoxGrid");
            if (resultElement != null)
            {
                OpenVideo();
                _partShowPopup.IsOpen = false;
            }
        }
        #endregion

        #region MainWindow事件
        // A window-level PreviewMouseDown sees every click in the window before child elements
        // handle it, so clicks anywhere can close the popup.
        HostWindowHook _windowHook;

        // 主窗口Deactivated
        private void MainWindowDeactivated(object sender, EventArgs e)
        {
            // Hides the popup whenever the main window is deactivated.
            _partShowPopup.IsOpen = false;
        }

        // 主窗口PreviewMouseDown
        private void MainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each lookup finds the nearest ancestor of that type above the clicked element.
            var originalElement = e.OriginalSource as UIElement;
            var parentSearchBoxEx = VisualHelper.GetParentElement<SearchBoxEx>(originalElement);
            var parentItemsPresenter = VisualHelper.GetParentElement<ItemsPresenter>(originalElement);
            var parentBorder = VisualHelper.GetParentElement<Border>(originalElement);


            // The popup closes unless the click landed in this control, in the list's
            // ItemsPresenter or in the popup border.
            if (!object.Equals(parentSearchBoxEx, this)
                && !object.Equals(parentItemsPresenter, _partShowListBox)
                && !object.Equals(parentBorder, _partPopupBorder))
            {
                _partShowPopup.IsOpen = false;

            }
        }
        #endregion

        #region 搜索框事件

        // 搜索框PreviewMouseDown
        private void PartSearchTextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            var textBox = sender as TextBox;
            // Only the first click opens the popup and runs a search; clicks while it is already
            // open change nothing.
            if (textBox != null && !_partShowPopup.IsOpen)
            {
                _partShowPopup.IsOpen = true;
                SearchMethod();
            }
        }

        // 搜索框TextChanged
        private void PartSearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {

                // Every edit re-filters the list. The first entry of Items is then selected, which
                // gives Enter and the arrow keys a starting point.
                SearchMethod();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Items != null && Items.Count > 0)
                        SelectedItem = Items[0];
                }));
            }
        }

        // 搜索框GotFocus
        private void PartSearchTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
          
            // The prompt text is hidden while the box has focus.
            _partPromptTextBlock.Visibility = Visibility.Hidden;
        }

        // 搜索框LostFocus
        private void PartSearchTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the box, the prompt shows again only if no query is left.
            if (string.IsNullOrEmpty(SearchText))
                _partPromptTextBlock.Visibility = Visibility.Visible;
            else
                _partPromptTextBlock.Visibility = Visibility.Hidden;
        }

        // 搜索框KeyUp
        private void PartSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // If no move is possible, container stays null and index stays -1, and the selection
            // does not change.
            ListBoxItem container = null;
            int index = -1;
            // 如果按下为Down键，并且没有到最后一项
            if (e.Key == Key.Down)
            {
                    // With no selection (-1), Down selects item 0. With 5 items and SelectedIndex
                    // 4, Down does nothing.
                    if (SelectedIndex < Items.Count - 1)
                    {

                        container = ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex + 1]) as ListBoxItem;
                        index = SelectedIndex + 1;
                    }

            }
            else if (e.Key == Key.Up)
            {
                    if (SelectedIndex > 0)
                    {

                        container = ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex - 1]) as ListBoxItem;
                        index = SelectedIndex - 1;
                    }
             
            }

            if (container != null)
            {
                // Focus moves into the list item, so later keys reach OnKeyDown, which sends
                // typing back to the text box.
                container.Focus();
                SelectedIndex = index;
            }
           

            // In tree mode, Enter applies the query to the tree instead of opening video.
            if (GlobalVMData.SearchType == SearchOrderTypes.Filter)
            {
                if (e.Key == Key.Return)
                {
                    _partPromptTextBlock.Text = string.Empty;
                    _partShowPopup.IsOpen = false;

                    // The query is trimmed, so a query of only spaces counts as empty and restores
                    // the full tree.
                    var target = _partSearchTextBox.Text.Trim();

                    // ItemsSource must be a List<Entity> here; the as-cast yields null for any
                    // other type.
                    entityList = this.ItemsSource as List<Entity>;
                    if (string.IsNullOrEmpty(target))
                    {
                        // The work is queued on the dispatcher, so it runs after the current key
                        // event finishes.
                        this.Dispatcher.BeginInvoke(new Action(this.EntityEndSearch));
                    }
                    else
                    {
                        // Keeps leaves (no child entities) whose name lacks the query; Contains is
                        // case-sensitive. Example: query "Gate" with leaves "Gate 1" and "Lobby"
                        // leaves only "Lobby" in the list.
                        List = entityList.Where(t => !t.EntityItem.Name.Contains(target) && t.EntityItem.ChildEntitys.Count == 0).ToList();
                        this.Dispatcher.BeginInvoke(new Action(this.FliterSearch));
                    }
                }
            }
        }

        /// <summary>
        /// 将所有节点设置成可以显示
        /// </summary>
        private void ShowAllEntity()
        {
            // Every entity in entityList is made visible.
            foreach (Entity entity in entityList)
            {
                entity.ControlVis = Visibility.Visible;
            }
        }

        /// <summary>
        /// 结束搜索 将层级结果重置为原列表
        /// </summary>
        private void EntityEndSearch()
        {
            ((EntityOperator)DataContext).IsFliterSearch = false;
            // Restores every node to visible, after the IsFliterSearch flag on the DataContext has
            // been cleared.
            foreach (Entity entity in entityList)
            {
                entity.ControlVis = Visibility.Visible;

            }
        }


        // 搜索方法
        private void SearchMethod()
        {
            // 如果引用对象，在搜索时先清空集合中的所有项
            if (SearchResultItems != null) SearchResultItems.Clear();

            // 异步搜索数据
            this.Dispatcher.BeginInvoke(new Action(this.DoSearch));

            // 展示弹出框
            if (!_partShowPopup.IsOpen) _partShowPopup.IsOpen = true;
        }

        /// <summary>
        /// 搜索方法
        /// </summary>
        private void DoSearch()
        {
            // The cast throws if the default view is not a ListCollectionView. For a List<T>
            // source, WPF creates a ListCollectionView.
            var listCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
            if (listCollectionView != null)
            {
                // Assigning Filter the first time already re-runs it over all items; after that,
                // Refresh re-runs it with the current SearchText.
                if (listCollectionView.Filter == null)
                    listCollectionView.Filter = OnFilter;
                else
                    listCollectionView.Refresh();
            }
        }

        /// <summary>
        /// 搜索过滤方法
        /// </summary>
        /// <param name="obj">任何对象</param>
        /// <returns></returns>
        private bool OnFilter(object obj)
        {
            // Accepted items are added to SearchResultItems while the view refreshes, which is why
            // SearchMethod clears that list first.
            if (!string.IsNullOrEmpty(SearchMemberPath))
            {
                if (TestStringMatch(obj, SearchText))
                {
                    if (SearchResultItems != null) SearchResultItems.Add(obj);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 测试字符串是否匹配
        /// </summary>
        /// <param name="obj">任何对象</param>
        /// <param name="target">搜索关键字</param>
        /// <returns></returns>
        private bool TestStringMatch(object obj, string target)
        {
            #region 检操作成员是否匹配
            // Entities that are hidden or are not devices are rejected before any text check.
            var entity = obj as Entity;
            if (entity != null)

            {
                if (entity.ControlVis != Visibility.Visible) return false;
                if (entity.EntityType != EntityTypes.Encoder)
                    return false;
            }
            // An empty query accepts every item that passed the checks above, including items that
            // are not entities.
            if (string.IsNullOrEmpty(target)) return true;
            {
                // The property named by SearchMemberPath is read by reflection on each call. If
                // that type has no such property, only the pinyin check below can match.
                var type = obj.GetType();
                PropertyInfo properyInfo = type.GetProperty(SearchMemberPath);
                if (properyInfo != null)
                {
                    // If the property value is empty, the method returns false right away, and the
                    // pinyin fields are never tried.
                    string tempProperty = Convert.ToString(properyInfo.GetValue(obj, null));
                    if (string.IsNullOrEmpty(tempProperty))
                        return false;

                    if (tempProperty.Contains(target))
                        return true;
                }
                //handling pin yin search
                if (entity != null)
                {
                    // Pinyin matching needs both PinYin and PinYinFirst to be set.
                    if (string.IsNullOrEmpty(entity.EntityItem.PinYin) || string.IsNullOrEmpty(entity.EntityItem.PinYinFirst))
                    {
                        return false;
                    }
                    // The query is upper-cased before matching. Example: the query "ab" becomes
                    // "AB" and matches a PinYinFirst of "ABC".
                    if (entity.EntityItem.PinYin.Contains(target.ToUpper()))
                        return true;
                    if (entity.EntityItem.PinYinFirst.Contains(target.ToUpper()))
                        return true;
                }
                return false;
            }
            #endregion
        }
        #endregion
    }
}
