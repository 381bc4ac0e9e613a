/*
 * Keeps the display state of bound UI items and raises a property-change notice from each backed
 * setter, so views refresh through binding. The name and tool tip getters resolve through
 * ResourceCom when a key or temp key is set, and fall back to the literal text otherwise. That is
 * why the key setters also notify the derived property. IsChecked and IsSelected raise their
 * events only on a real change, through virtual hooks that ObjectControl overrides to update its
 * parent. The subclasses add the state one control kind needs: a group, a range, a child, a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Base
{
    /// <summary>
    /// A displayable item: name, image and tool tip (directly or by resource key), command and states.
    /// </summary>
    public class ControlData : ViewModelBase
    {
        /// <summary>
        /// Literal name, shown only when neither key yields a resource string.
        /// </summary>
        protected string _controlName;
        protected string _controlNameKey;
        /// <summary>
        /// Fallback key, used only while _controlNameKey is null or empty.
        /// </summary>
        protected string _controlNameTempKey;
        protected string _controlImageKey;
        protected string _controlCheckedImageKey;
        protected string _controlToolTip;
        protected string _controlToolTipKey;
        protected string _controlToolTipTempKey;
        protected ICommand _controlCommand;
        /// <summary>
        /// Starts true, so a new item is enabled unless told otherwise.
        /// </summary>
        protected bool _isEnabled = true;
        protected bool _isChecked;
        protected bool _isSelected;
        protected Visibility _controlVis = Visibility.Visible;
        protected Thickness _margin;
        /// <summary>
        /// Starts as an empty collection rather than null. The setter still accepts null.
        /// </summary>
        protected ControlDataCollection _contextMenuData = new ControlDataCollection();

        /// <summary>
        /// Raised only when IsChecked actually changes, after its PropertyChanged notice.
        /// </summary>
        public event EventHandler IsCheckedChanged;

        public event EventHandler IsSelectedChanged;

        /// <summary>
        /// Identity of the item (e.g. an entity's handle).
        /// </summary>
        public string HandleString { get; set; }

        /// <summary>
        /// The name: from the resources when a key is set, else as given.
        /// </summary>
        public string ControlName
        {
            // Key first, then temp key, then literal text. Example: if the key is empty and the
            // temp key is "K", the result is ResourceCom.GetString("K"); if that lookup yields
            // null, _controlName is returned.
            get { return GetResourceString(_controlNameKey, _controlNameTempKey) ?? _controlName; }
            set
            {
                // While a key is set this does not change what the getter returns, but the change
                // notice still fires.
                _controlName = value;
                NotifyChange("ControlName");
            }
        }

        public string ControlNameKey
        {
            get { return _controlNameKey; }
            set
            {
                _controlNameKey = value;
                NotifyChange("ControlNameKey");
                // Notified as well because the ControlName getter depends on this key.
                NotifyChange("ControlName");
            }
        }

        public string ControlNameTempKey
        {
            get { return _controlNameTempKey; }
            set
            {
                _controlNameTempKey = value;
                NotifyChange("ControlNameTempKey");
                // Same reason: the temp key feeds the ControlName getter.
                NotifyChange("ControlName");
            }
        }

        public string ControlImageKey
        {
            get { return _controlImageKey; }
            set
            {
                _controlImageKey = value;
                NotifyChange("ControlImageKey");
            }
        }

        public string ControlCheckedImageKey
        {
            get { return _controlCheckedImageKey; }
            set
            {
                _controlCheckedImageKey = value;
                NotifyChange("ControlCheckedImageKey");
            }
        }

        /// <summary>
        /// The tool tip: from the resources when a key is set, else as given.
        /// </summary>
        public string ControlToolTip
        {
            // Same resolution order as ControlName, using the tool-tip fields.
            get { return GetResourceString(_controlToolTipKey, _controlToolTipTempKey) ?? _controlToolTip; }
            set
            {
                _controlToolTip = value;
                NotifyChange("ControlToolTip");
            }
        }

        public string ControlToolTipKey
        {
            get { return _controlToolTipKey; }
            set
            {
                _controlToolTipKey = value;
                NotifyChange("ControlToolTipKey");
                // The ControlToolTip getter depends on this key, so it is notified too.
                NotifyChange("ControlToolTip");
            }
        }

        public string ControlToolTipTempKey
        {
            get { return _controlToolTipTempKey; }
            set
            {
                _controlToolTipTempKey = value;
                NotifyChange("ControlToolTipTempKey");
                NotifyChange("ControlToolTip");
            }
        }

        /// <summary>
        /// XmlSerializer neither writes nor reads this property.
        /// </summary>
        [XmlIgnore]
        public ICommand ControlCommand
        {
            get { return _controlCommand; }
            set
            {
                _controlCommand = value;
                NotifyChange("ControlCommand");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyChange("IsEnabled");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The guard keeps an unchanged value from raising PropertyChanged or
                // IsCheckedChanged. The hook runs after the notice; ObjectControl uses it to
                // recompute its parent's IsCheckAll.
                if (_isChecked == value) return;
                _isChecked = value;
                NotifyChange("IsChecked");
                OnIsCheckedChanged();
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Same guard. ObjectControl's override then adds this item to, or removes it from,
                // its parent's selected list.
                if (_isSelected == value) return;
                _isSelected = value;
                NotifyChange("IsSelected");
                OnIsSelectedChanged();
            }
        }

        public Visibility ControlVis
        {
            get { return _controlVis; }
            set
            {
                _controlVis = value;
                NotifyChange("ControlVis");
            }
        }

        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                _margin = value;
                NotifyChange("Margin");
            }
        }

        /// <summary>
        /// The items of the item's context menu.
        /// </summary>
        [XmlIgnore]
        public ControlDataCollection ContextMenuData
        {
            get { return _contextMenuData; }
            set
            {
                // Replaces the whole collection; views bound to the old instance rebind through
                // the notice.
                _contextMenuData = value;
                NotifyChange("ContextMenuData");
            }
        }

        /// <summary>
        /// Subclasses override this and call the base so the event is still raised.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
            if (IsCheckedChanged != null) IsCheckedChanged(this, EventArgs.Empty);
        }

        protected virtual void OnIsSelectedChanged()
        {
            if (IsSelectedChanged != null) IsSelectedChanged(this, EventArgs.Empty);
        }

        private static string GetResourceString(string key, string tempKey)
        {
            // The key wins unless it is null or empty. If both are empty, null tells the caller to
            // use the literal text.
            var resourceKey = string.IsNullOrEmpty(key) ? tempKey : key;
            return string.IsNullOrEmpty(resourceKey) ? null : ResourceCom.GetString(resourceKey);
        }
    }

    /// <summary>
    /// A list of items, as bound by the views and read from the menu configuration.
    /// </summary>
    public class ControlDataCollection : ObservableCollection<ControlData>
    {
        public ControlDataCollection() { }

        /// <summary>
        /// The base constructor copies the given items in order.
        /// </summary>
        public ControlDataCollection(IEnumerable<ControlData> collection) : base(collection) { }
    }

    /// <summary>
    /// Derives from ObjectControl, so a menu item can hold child items and track its current and
    /// selected child.
    /// </summary>
    public class NormalMenuItemControlData : ObjectControl { }

    /// <summary>
    /// Adds no members; only the type differs.
    /// </summary>
    public class IsCheckedMenuItemControlData : NormalMenuItemControlData { }

    public class ButtonControlData : ControlData { }

    public class SeparatorControlData : ControlData { }

    public class CheckBoxControlData : ControlData
    {
        public string IdentificationTag { get; set; }

        /// <summary>
        /// The state the box had when the dialog opened.
        /// </summary>
        public bool DefaultChecked { get; set; }

        /// <summary>
        /// Sets the state without raising IsCheckedChanged.
        /// </summary>
        public void SetISChecked(bool isChecked)
        {
            // Writes the field directly. This skips the equality guard and OnIsCheckedChanged, so
            // IsCheckedChanged is not raised and no parent is updated, but the view still
            // refreshes.
            _isChecked = isChecked;
            NotifyChange("IsChecked");
        }
    }

    public class RadioButtonControlData : CheckBoxControlData
    {
        public string GroupName { get; set; }
    }

    /// <summary>
    /// MinItem, MaxItem and DefaultItem raise no notices, and SelectedItem is not held between
    /// MinItem and MaxItem.
    /// </summary>
    public class UpdownControlData<T> : ControlData
    {
        private T _selectedItem;

        public T MinItem { get; set; }

        public T MaxItem { get; set; }

        public T DefaultItem { get; set; }

        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Notifies even when the value is unchanged.
                _selectedItem = value;
                NotifyChange("SelectedItem");
            }
        }
    }

    public class StackPanelControlData : ControlData
    {
        private ControlData _childData;

        public string TitleString { get; set; }

        public string IdentificationTag { get; set; }

        public ControlData ChildData
        {
            get { return _childData; }
            set
            {
                // Replacing the child raises ChildData so a bound view swaps its content.
                _childData = value;
                NotifyChange("ChildData");
            }
        }
    }

    public class ComboboxControlData : ControlData
    {
        private object _selectedItem;
        private int _selectedIndex;

        /// <summary>
        /// Plain auto-property without a notice, so a list assigned after binding is not seen by
        /// the view.
        /// </summary>
        public IList ComboList { get; set; }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // SelectedItem and SelectedIndex are stored independently; setting one does not
                // update the other.
                _selectedItem = value;
                NotifyChange("SelectedItem");
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                NotifyChange("SelectedIndex");
            }
        }
    }
}
