/*
 * Implements a searchable list box in which a template text box drives a filter over a flattened
 * copy of a bound source list, with matches shown in a popup. SourceItems is copied into a new
 * list of the same type that becomes ItemsSource, and child collections named by ChildItemsPath
 * are walked recursively during the copy. CollectionChanged events on the source keep that copy in
 * step. Each text change reapplies a filter on the default collection view that matches the
 * SearchMemberPath value by substring, full pinyin or pinyin initials, and collects the hits in
 * SearchResultItems. Clicks outside, window deactivation, double clicks and Return close the
 * popup.
 */
namespace WPFCtl.Simple
{
    using Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    [StyleTypedProperty(
        Property = "ItemContainerStyle",
        StyleTargetType = typeof(ListBoxItem))]
    [TemplatePart(Name = "PART_PopupBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_PromptTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_SearchTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ShowListBox", Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = "PART_ShowPopup", Type = typeof(Popup))]
    public class SearchBox : ListBox
    {
        /// <summary>
        /// Read by the filter on every pass. Its default is an empty string, and with that value
        /// every item that has a non-empty display value passes.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(SearchBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Names the item property, looked up by reflection on each item's runtime type, whose text
        /// is searched. While it is empty, the filter rejects every item.
        /// </summary>
        public static readonly DependencyProperty SearchMemberPathProperty =
            DependencyProperty.Register("SearchMemberPath", typeof(string), typeof(SearchBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Names an IList property on items whose elements are flattened into the searchable list
        /// alongside their parents. An empty value turns the recursion off.
        /// </summary>
        public static readonly DependencyProperty ChildItemsPathProperty =
            DependencyProperty.Register(
               "ChildItemsPath", typeof(string),
               typeof(SearchBox),
               new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
               OnItemsPropertyChanged));

        /// <summary>
        /// The caller's list. It is never displayed directly; InitItemsSource builds a separate
        /// flattened copy from it.
        /// </summary>
        public static DependencyProperty SourceItemsProperty =
            DependencyProperty.Register(
               "SourceItems", typeof(IList),
               typeof(SearchBox),
               new PropertyMetadata(OnItemsPropertyChanged));


        /// <summary>
        /// Rebuilt as a new instance of the source's type by InitItemsSource, then cleared and
        /// refilled as a side effect of each filter pass.
        /// </summary>
        public static DependencyProperty SearchResultItemsProperty =
            DependencyProperty.Register(
               "SearchResultItems", typeof(IList),
               typeof(SearchBox),
               new FrameworkPropertyMetadata());
        /// <summary>
        /// Shared by the background warm-up calls in InitItemsSource and the match calls in
        /// TestStringMatch.
        /// </summary>
        private readonly PinYinHelpCom _pinYinHelp = new PinYinHelpCom();

        /// <summary>
        /// 是否集合改变了
        /// </summary>
        private bool _isCollectionChange = true;
        private Border _partPopupBorder;
        private TextBlock _partPromptTextBlock;
        private TextBox _partSearchTextBox;
        private ItemsPresenter _partShowListBox;
        private Popup _partShowPopup;

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get
            {
                return (string)GetValue(SearchTextProperty);
            }

            set
            {
                SetValue(SearchTextProperty, value);
            }
        }

        /// <summary>
        /// 查找属性
        /// </summary>
        public string SearchMemberPath
        {
            get
            {
                return (string)GetValue(SearchMemberPathProperty);
            }

            set
            {
                SetValue(SearchMemberPathProperty, value);
            }
        }
        public string ChildItemsPath
        {
            get { return (string)GetValue(ChildItemsPathProperty); }
            set { SetValue(ChildItemsPathProperty, value); }
        }
        /// <summary>
        /// 数据源
        /// </summary>
        public IList SourceItems
        {
            get { return (IList)GetValue(SourceItemsProperty); }
            set { SetValue(SourceItemsProperty, value); }
        }
        /// <summary>
        /// 查询结果列表
        /// </summary>
        public IList SearchResultItems
        {
            get
            {
                return (IList)GetValue(SearchResultItemsProperty);
            }

            set
            {
                SetValue(SearchResultItemsProperty, value);
            }
        }

        private static void OnItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        private void InitItemsSource()
        {
            try
            {

                // Stays null when SourceItems is null, so ItemsSource is cleared in that case.
                IList sourceList = null;

                if (SourceItems != null)
                {
                    var t = SourceItems.GetType();
                    // Activator.CreateInstance requires the source's runtime type to have a public
                    // parameterless constructor. Otherwise the exception is swallowed below and
                    // ItemsSource keeps its previous value.
                    sourceList = (IList)Activator.CreateInstance(t);
                    SearchResultItems = (IList)Activator.CreateInstance(t);
                }
                if (sourceList != null)
                {
                    EventInfo eventInfo = SourceItems.GetType().GetEvent("CollectionChanged");
                    if (eventInfo != null)
                    {
                        // Removing before adding keeps exactly one subscription, even though this
                        // method runs again on every mouse press in the text box and on every
                        // Reset.
                        eventInfo.RemoveEventHandler(SourceItems, new NotifyCollectionChangedEventHandler(OnCollectionChanged));
                        eventInfo.AddEventHandler(SourceItems, new NotifyCollectionChangedEventHandler(OnCollectionChanged));
                    }
                    InitItemsSource(SourceItems, ref sourceList);
                }
                ItemsSource = sourceList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the flattened copy in step with the source and with any child collections
        /// subscribed during flattening. Move actions fall through without changes.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var sourceList = ItemsSource as IList;
                // Added items, and their children, are appended only if not already present,
                // because the copy is a set-like flattening of every level.
                InitItemsSource(e.NewItems, ref sourceList);
                ItemsSource = sourceList;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                var sourceList = ItemsSource as IList;
                if (sourceList != null && e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        // Removes only the listed items themselves. For Replace, the new items are
                        // then merged in by the call that follows, and a null NewItems makes that
                        // call return at once.
                        sourceList.Remove(item);
                    }
                }
                InitItemsSource(e.NewItems, ref sourceList);
                ItemsSource = sourceList;
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset cannot be described item by item, so the whole copy is rebuilt from
                // SourceItems.
                InitItemsSource();
            }
            _isCollectionChange = true;
        }
        private void InitItemsSource(IList obj, ref IList sourceList)
        {
            if (obj == null)
            {
                return;
            }
            foreach (var item in obj)
            {
                // Contains is checked first so that an item reachable from more than one place
                // appears once. Recursion into its children still happens, and those children are
                // likewise skipped if already present.
                if (!sourceList.Contains(item))
                {
                    sourceList.Add(item);
                }
                PropertyInfo displayPropty = item.GetType().GetProperty(SearchMemberPath);
                if (displayPropty != null)
                {
                    // The display text is captured here so the background delegate does not read
                    // the item itself.
                    var str = Convert.ToString(displayPropty.GetValue(item, null));
                    Action action = () =>
                    {
                        _pinYinHelp.GetPinYin(str);
                        _pinYinHelp.GetFirstPinYin(str);

                    };
                    // Runs the two pinyin conversions on a thread-pool thread so that later filter
                    // calls for the same text can find the helper already primed. The delegate's
                    // results are discarded.
                    action.BeginInvoke(null, null);
                }

                if (!string.IsNullOrEmpty(ChildItemsPath))
                {
                    PropertyInfo childItemsProp = item.GetType().GetProperty(ChildItemsPath);
                    if (childItemsProp != null)
                    {
                        var childItems = childItemsProp.GetValue(item, null) as IList;
                        if (childItems != null)
                        {
                            EventInfo eventInfo = childItems.GetType().GetEvent("CollectionChanged");
                            if (eventInfo != null)
                            {
                                eventInfo.RemoveEventHandler(childItems, new NotifyCollectionChangedEventHandler(OnCollectionChanged));
                                eventInfo.AddEventHandler(childItems, new NotifyCollectionChangedEventHandler(OnCollectionChanged));
                            }
                            // Recurses depth-first, so a parent's descendants are appended after
                            // the parent and before its next sibling. For example, [A{A1,A2}, B]
                            // flattens to A, A1, A2, B.
                            if (childItems.Count > 0)
                            {
                                InitItemsSource(childItems, ref sourceList);
                            }

                        }
                    }
                }
            }
        }
        public override void OnApplyTemplate()
        {
            // Skipped in the designer, so design surfaces get no event wiring and no window hook.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                var template = Template;
                _partSearchTextBox = template.FindName("PART_SearchTextBox", this) as TextBox;
                if (_partSearchTextBox != null)
                {
                    _partSearchTextBox.PreviewMouseDown += PartSearchTextBoxPreviewMouseDown;
                    _partSearchTextBox.TextChanged += PartSearchTextBoxTextChanged;
                    _partSearchTextBox.GotFocus += PartSearchTextBoxGotFocus;
                    _partSearchTextBox.LostFocus += PartSearchTextBoxLostFocus;
                    _partSearchTextBox.KeyUp += PartSearchTextBoxKeyUp;
                }

                _partPromptTextBlock = template.FindName("PART_PromptTextBlock", this) as TextBlock;
                _partShowPopup = template.FindName("PART_ShowPopup", this) as Popup;

                _partPopupBorder = template.FindName("PART_PopupBorder", this) as Border;
                _partShowListBox = template.FindName("PART_ShowListBox", this) as ItemsPresenter;


                // The hook is created once per control. AttachWhileLoaded is called on each
                // template application, and the hook's callbacks close the popup when the host
                // window deactivates or receives a mouse press.
                if (_windowHook == null)
                    _windowHook = new HostWindowHook(this, MainWindowDeactivated, MainWindowPreviewMouseDown);
                _windowHook.AttachWhileLoaded();
                // The unsubscribe-then-subscribe pair keeps a single handler when the template is
                // applied more than once.
                PreviewMouseDoubleClick -= SearchBoxPreviewMouseDoubleClick;
                PreviewMouseDoubleClick += SearchBoxPreviewMouseDoubleClick;
            }

            base.OnApplyTemplate();
        }

        private HostWindowHook _windowHook;

        private void SearchBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            // The popup is closed only when VisualHelper.GetParentElement returns a Grid for the
            // double-click source using the name BoxGrid.
            var grid = VisualHelper.GetParentElement<Grid>(source, "BoxGrid");
            if (grid != null)
            {
                _partShowPopup.IsOpen = false;
            }
        }
        private void MainWindowDeactivated(object sender, EventArgs e)
        {
            _partShowPopup.IsOpen = false;
        }

        private void MainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var uiElement = e.OriginalSource as UIElement;
            // Each lookup starts from the element that was pressed. The popup stays open if any of
            // the three results is this search box, its items presenter or its popup border.
            var searchBox = VisualHelper.GetParentElement<SearchBox>(uiElement);
            var itemsPresenter = VisualHelper.GetParentElement<ItemsPresenter>(uiElement);
            var border = VisualHelper.GetParentElement<Border>(uiElement);

            if (!Equals(searchBox, this) && !Equals(itemsPresenter, _partShowListBox) && !Equals(border, _partPopupBorder))
            {
                _partShowPopup.IsOpen = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Up and Down are left to the list, and a focused text box is left alone. Any other
            // key pressed while focus is elsewhere in the control either closes an open popup on
            // Return or sends focus back to the text box.
            if (!(e.Key == Key.Down || e.Key == Key.Up || _partSearchTextBox.IsFocused))
            {
                if (e.Key == Key.Return && _partShowPopup.IsOpen)
                {
                    _partShowPopup.IsOpen = false;
                    return;
                }
                _partSearchTextBox.Focus();
            }
        }

        private void PartSearchTextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Rebuilds the flattened copy from SourceItems on every press, so the list reflects
            // the source even if it changed without a notification.
            InitItemsSource();
            var tex = sender as TextBox;
            if (tex != null && !_partShowPopup.IsOpen)
            {
                _partShowPopup.IsOpen = true;
                // Filtering on open means the popup first shows matches for the current
                // SearchText, which is every item with a display value when the text is empty.
                SearchMethod();
            }
        }

        private void PartSearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var tsx = sender as TextBox;
            if (tsx != null)
            {
                SearchMethod();

                // After each change the first visible match is preselected, so Return or the arrow
                // keys start from the top of the results.
                if (Items != null && Items.Count > 0)
                {
                    SelectedItem = Items[0];
                }


            }
        }

        private void PartSearchTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            _partPromptTextBlock.Visibility = Visibility.Collapsed;
        }

        private void PartSearchTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // The prompt returns only when SearchText is null or empty.
            if (string.IsNullOrEmpty(SearchText))
            {
                _partPromptTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                _partPromptTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        private void PartSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            ListBoxItem listItem = null;
            int index = -1;
            if (e.Key == Key.Down)
            {
                // Moves at most one step and stops at the ends. With 5 items and SelectedIndex 4,
                // Down does nothing, and with SelectedIndex -1, Down selects index 0.
                if (SelectedIndex < Items.Count - 1)
                {
                    // ContainerFromItem returns null for an item whose container has not been
                    // generated. In that case listItem stays null and the selection does not move.
                    listItem = ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex + 1]) as ListBoxItem;
                    index = SelectedIndex + 1;
                }
            }
            else if (e.Key == Key.Up)
            {
                if (SelectedIndex > 0)
                {
                    listItem = ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex - 1]) as ListBoxItem;
                    index = SelectedIndex - 1;
                }
            }
            if (listItem != null)
            {
                listItem.Focus();
                SelectedIndex = index;
            }
        }

        private void SearchMethod()
        {

            if (SearchResultItems != null)
            {
                // Emptied first because assigning Filter below refreshes the view, which calls
                // OnFilter for each item and re-adds every match.
                SearchResultItems.Clear();
            }
            // The cast assumes the default view for ItemsSource is a ListCollectionView.
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
            if (view != null)
            {
                view.Filter = o =>
                {
                    return OnFilter(o);
                };
            }

            // Typing opens the popup even if it had been closed, for example by Return.
            if (!_partShowPopup.IsOpen)
            {
                _partShowPopup.IsOpen = true;
            }
        }

        private bool OnFilter(object obj)
        {
            // Items are hidden entirely while SearchMemberPath is empty, so the property must be
            // set for any results to appear.
            if (!string.IsNullOrEmpty(SearchMemberPath))
            {

                // An item exposing a ControlVis property is hidden unless its value is
                // Visibility.Visible, whatever its text.
                PropertyInfo visProperty = obj.GetType().GetProperty("ControlVis");
                if (visProperty != null)
                {
                    var visValue = (Visibility)visProperty.GetValue(obj, null);
                    if (visValue != Visibility.Visible)
                    {
                        return false;
                    }
                }
                PropertyInfo displayPropty = obj.GetType().GetProperty(SearchMemberPath);
                if (displayPropty != null)
                {
                    var value = Convert.ToString(displayPropty.GetValue(obj, null));
                    if (TestStringMatch(value, SearchText))
                    {
                        if (SearchResultItems != null)
                        {
                            // Adding during filtering keeps SearchResultItems holding the same
                            // items, in view order, that the list shows.
                            SearchResultItems.Add(obj);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        private bool TestStringMatch(string origin, string target)
        {
            // An item with no display text never matches, even when the search text is empty.
            if (string.IsNullOrEmpty(origin))
            {
                return false;
            }
            // An empty search matches every item with display text.
            if (string.IsNullOrEmpty(target))
            {
                return true;
            }
            // Plain string.Contains is case-sensitive and ordinal, so this catches exact
            // substrings of the original text.
            if (origin.Contains(target))
            {
                return true;
            }

            try
            {

                var pinyinList = new List<string> { _pinYinHelp.GetPinYin(origin) };

                // The target is upper-cased before comparison, so a hit requires the helper's
                // pinyin output to contain the upper-case form of the typed text.
                if (pinyinList.Any(pinyin => pinyin.Contains(target.ToUpper())))
                {
                    return true;
                }

                var first = new List<string> { _pinYinHelp.GetFirstPinYin(origin) };
                // Falls back to pinyin initials with the same upper-case comparison when the full
                // pinyin does not contain the target.
                if (first.Any(pinyinFirst => pinyinFirst.Contains(target.ToUpper())))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // A helper exception is treated as no match rather than stopping the view refresh.
            return false;
        }
    }
}
