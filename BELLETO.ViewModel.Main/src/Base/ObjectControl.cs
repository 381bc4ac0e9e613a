using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;

namespace BELLETO.ViewModel.Base
{
    /// <summary>
    /// An item of a tree or list: its children, its parent, the current and the selected children, the
    /// three-state check of a tree and the check-all box of a list.
    /// </summary>
    public class ObjectControl : ControlData
    {
        protected ControlDataCollection _objectControlS;
        protected ControlDataCollection _selectedObjectControlS = new ControlDataCollection();
        protected ControlData _currentObject;
        protected bool _isExpanded;
        protected bool _isShine;
        protected bool? _isCheckedThree = false;
        protected bool? _isCheckAll = false;
        protected ICommand _mouseDoubleClickCommand;
        protected ICommand _editCommand;
        private Action<ObjectControl> _realColChanged;
        private bool _isSettingCheckAll;

        public ObjectControl()
        {
            ObjectControlS = new ControlDataCollection();
        }

        public event EventHandler<DataChangedArgs> CurrentObjectChanged;

        /// <summary>
        /// The children.
        /// </summary>
        public ControlDataCollection ObjectControlS
        {
            get { return _objectControlS; }
            set
            {
                if (_objectControlS != null) _objectControlS.CollectionChanged -= ObjectControlSCollectionChanged;
                _objectControlS = value;
                if (_objectControlS != null) _objectControlS.CollectionChanged += ObjectControlSCollectionChanged;
                NotifyChange("ObjectControlS");
            }
        }

        [XmlIgnore]
        public ObjectControl ParentObject { get; set; }

        /// <summary>
        /// The operator whose tree holds this item; it keeps the checked items.
        /// </summary>
        [XmlIgnore]
        public OperatorControl ParentOper { get; set; }

        /// <summary>
        /// The current child; a change raises CurrentObjectChanged with the old and the new one.
        /// </summary>
        [XmlIgnore]
        public ControlData CurrentObject
        {
            get { return _currentObject; }
            set
            {
                if (_currentObject == value) return;
                var oldValue = _currentObject;
                _currentObject = value;
                NotifyChange("CurrentObject");
                if (CurrentObjectChanged != null) CurrentObjectChanged(this, new DataChangedArgs(oldValue, value));
            }
        }

        /// <summary>
        /// The children whose IsSelected is true (for an operator, also the checked items of its tree).
        /// </summary>
        [XmlIgnore]
        public ControlDataCollection SelectedObjectControlS
        {
            get { return _selectedObjectControlS; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                NotifyChange("IsExpanded");
            }
        }

        public bool IsShine
        {
            get { return _isShine; }
            set
            {
                if (_isShine == value) return;
                _isShine = value;
                NotifyChange("IsShine");
                IsShineChanged();
            }
        }

        /// <summary>
        /// Whether the item's check box shows the third (partly checked) state.
        /// </summary>
        public bool IsControlCheckedThreeStatus { get; set; }

        /// <summary>
        /// The check of a tree: setting it sets every descendant; a parent is checked when all its
        /// children are, unchecked when none is, and null between.
        /// </summary>
        public bool? IsCheckedThree
        {
            get { return _isCheckedThree; }
            set { SetIsCheckedThree(value, true, true); }
        }

        /// <summary>
        /// The check-all box of the children: setting it checks or unchecks every child; it follows the
        /// children's IsChecked (true when all are checked, false when none is, null between).
        /// </summary>
        public bool? IsCheckAll
        {
            get { return _isCheckAll; }
            set
            {
                _isCheckAll = value;
                if (value.HasValue)
                {
                    _isSettingCheckAll = true;
                    foreach (var child in _objectControlS.ToList())
                    {
                        child.IsChecked = value.Value;
                    }
                    _isSettingCheckAll = false;
                }
                NotifyChange("IsCheckAll");
            }
        }

        [XmlIgnore]
        public ICommand MouseDoubleClickCommand
        {
            get { return _mouseDoubleClickCommand ?? (_mouseDoubleClickCommand = new DelegateCommand(param => ExMouseDoubleClickCommand())); }
        }

        [XmlIgnore]
        public ICommand EditCommand
        {
            get { return _editCommand ?? (_editCommand = new DelegateCommand(param => ExEditCommand())); }
        }

        /// <summary>
        /// Finds the descendant with the given HandleString.
        /// </summary>
        public ObjectControl GetObjectControl(string handleString)
        {
            foreach (var child in _objectControlS.OfType<ObjectControl>())
            {
                if (child.HandleString == handleString) return child;
                var found = child.GetObjectControl(handleString);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Sets the current child without raising CurrentObjectChanged (before the current one is deleted).
        /// </summary>
        public void SetCurrentSimpleDel(ControlData controlData)
        {
            _currentObject = controlData;
            NotifyChange("CurrentObject");
        }

        /// <summary>
        /// Checks the item as its initial state and lists it with its operator's checked items.
        /// </summary>
        public void InitIsCheckThree()
        {
            IsCheckedThree = true;
            if (ParentOper != null) ParentOper.ChildCheckedThreeChanged(this);
        }

        /// <summary>
        /// Sets IsCheckAll from the children's IsChecked.
        /// </summary>
        public void ManageIsCheckAll()
        {
            var checkedCount = _objectControlS.Count(child => child.IsChecked);
            if (checkedCount == 0) _isCheckAll = false;
            else if (checkedCount == _objectControlS.Count) _isCheckAll = true;
            else _isCheckAll = null;
            NotifyChange("IsCheckAll");
        }

        /// <summary>
        /// Calls the action with this item whenever its children change.
        /// </summary>
        public void RealColChanged(Action<ObjectControl> action)
        {
            _realColChanged += action;
        }

        public void UnRealColChanged(Action<ObjectControl> action)
        {
            _realColChanged -= action;
        }

        /// <summary>
        /// Ends the filling of the children: the first one becomes current when none is.
        /// </summary>
        protected virtual void InitData()
        {
            if (_currentObject == null && _objectControlS.Count > 0) _currentObject = _objectControlS[0];
            NotifyChange();
        }

        /// <summary>
        /// Drops the children, the selection and the current child.
        /// </summary>
        public virtual void CleanData()
        {
            _objectControlS.Clear();
            _selectedObjectControlS.Clear();
            _currentObject = null;
            NotifyChange();
        }

        protected virtual void ExMouseDoubleClickCommand() { }

        protected virtual void ExEditCommand() { }

        protected virtual void IsShineChanged() { }

        protected override void OnIsSelectedChanged()
        {
            if (ParentObject != null) ParentObject.ChildIsSelectedChanged(this);
            base.OnIsSelectedChanged();
        }

        protected override void OnIsCheckedChanged()
        {
            if (ParentObject != null && !ParentObject._isSettingCheckAll) ParentObject.ManageIsCheckAll();
            base.OnIsCheckedChanged();
        }

        private void ChildIsSelectedChanged(ObjectControl child)
        {
            if (child.IsSelected)
            {
                if (!_selectedObjectControlS.Contains(child)) _selectedObjectControlS.Add(child);
                CurrentObject = child;
            }
            else
            {
                _selectedObjectControlS.Remove(child);
            }
        }

        private void SetIsCheckedThree(bool? value, bool updateChildren, bool updateParent)
        {
            if (_isCheckedThree == value) return;
            _isCheckedThree = value;
            if (updateChildren && value.HasValue)
            {
                foreach (var child in _objectControlS.OfType<ObjectControl>())
                {
                    child.SetIsCheckedThree(value, true, false);
                }
            }
            if (updateParent && ParentObject != null) ParentObject.TestCheckedThree();
            if (ParentOper != null) ParentOper.ChildCheckedThreeChanged(this);
            NotifyChange("IsCheckedThree");
        }

        private void TestCheckedThree()
        {
            var children = _objectControlS.OfType<ObjectControl>().ToList();
            if (children.Count == 0) return;
            bool? state = children[0]._isCheckedThree;
            if (children.Any(child => child._isCheckedThree != state)) state = null;
            SetIsCheckedThree(state, false, true);
        }

        private void ObjectControlSCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_realColChanged != null) _realColChanged(this);
        }
    }
}
