using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;

namespace BELLETO.ViewModel.Base
{
    /// <summary>
    /// What a configuration view model is doing.
    /// </summary>
    public enum ConfigStatusTypes
    {
        None,
        Normal,
        Show,
        Add,
        Edit,
        InAdd,
        InEdit,
        InBrowser,
        NoOperation,
        History
    }

    /// <summary>
    /// A view model edited in a dialog: its commands (OK, Cancel, Add, Edit, Delete, Refresh), the
    /// events the dialog follows (ConfigBegin, ConfigEnd, ConfigClose) and the edit round trip: an edited
    /// copy raises ObjectNotified, and the original's EditObjectNotified takes its data back.
    /// </summary>
    public class ConfigControl : ObjectControl
    {
        protected ConfigStatusTypes _configType;
        protected ICommand _okCommand;
        protected ICommand _cancleCommand;
        protected ICommand _delCommand;
        protected ICommand _addCommand;
        protected ICommand _refreshCommand;

        public event EventHandler ObjectNotified;

        public event EventHandler ConfigBegin;

        public event EventHandler ConfigEnd;

        public event EventHandler ConfigClose;

        public ConfigStatusTypes ConfigType
        {
            get { return _configType; }
            set
            {
                _configType = value;
                NotifyChange("ConfigType");
            }
        }

        /// <summary>
        /// True once OK has been accepted, false after Cancel.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigSucceed { get; private set; }

        /// <summary>
        /// Whether Delete takes the checked children (else the given, selected or current one).
        /// </summary>
        public bool IsCheckDelete { get; set; }

        [XmlIgnore]
        public ICommand OKCommand
        {
            get { return _okCommand ?? (_okCommand = new DelegateCommand(param => ExOKCommand())); }
        }

        [XmlIgnore]
        public ICommand CancleCommand
        {
            get { return _cancleCommand ?? (_cancleCommand = new DelegateCommand(param => ExCancleCommand())); }
        }

        [XmlIgnore]
        public ICommand DelCommand
        {
            get { return _delCommand ?? (_delCommand = new DelegateCommand(param => ExDelCommand())); }
        }

        [XmlIgnore]
        public ICommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new DelegateCommand(param => ExAddCommand())); }
        }

        [XmlIgnore]
        public ICommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new DelegateCommand(param => ExRefreshCommand())); }
        }

        /// <summary>
        /// Accepts the dialog and closes it.
        /// </summary>
        protected virtual void ExOKCommand()
        {
            IsConfigSucceed = true;
            OnConfigClose();
        }

        /// <summary>
        /// Drops the dialog and closes it.
        /// </summary>
        protected virtual void ExCancleCommand()
        {
            IsConfigSucceed = false;
            OnConfigClose();
        }

        /// <summary>
        /// Removes the children to delete (GetSelectList).
        /// </summary>
        protected virtual void ExDelCommand()
        {
            foreach (var controlData in GetSelectList())
            {
                DelectObject(controlData);
            }
        }

        protected virtual void ExAddCommand() { }

        protected virtual void ExRefreshCommand()
        {
            NotifyChange();
        }

        /// <summary>
        /// The children to delete: the checked ones when IsCheckDelete is set (and the given one is
        /// among them), else the given one, else the selected ones, else the current one.
        /// </summary>
        public List<ControlData> GetSelectList(ControlData controlData = null)
        {
            if (IsCheckDelete)
            {
                var checkedList = _objectControlS.Where(child => child.IsChecked).ToList();
                if (controlData == null || checkedList.Contains(controlData)) return checkedList;
            }
            if (controlData != null) return new List<ControlData> { controlData };
            var selectList = _selectedObjectControlS.ToList();
            if (selectList.Count == 0 && _currentObject != null) selectList.Add(_currentObject);
            return selectList;
        }

        /// <summary>
        /// Removes a child; the current child is cleared when it is the one removed.
        /// </summary>
        public void DelectObject(ControlData controlData)
        {
            _objectControlS.Remove(controlData);
            _selectedObjectControlS.Remove(controlData);
            if (_currentObject == controlData) CurrentObject = null;
            NotifyChange();
        }

        /// <summary>
        /// Deletes a child on the child's request.
        /// </summary>
        public virtual void DelChildControl(ControlData controlData)
        {
            foreach (var child in GetSelectList(controlData))
            {
                DelectObject(child);
            }
        }

        /// <summary>
        /// Tells the original that this edited copy is accepted (ObjectNotified).
        /// </summary>
        protected void OnObjectNotified()
        {
            if (ObjectNotified != null) ObjectNotified(this, EventArgs.Empty);
        }

        /// <summary>
        /// The original's side of an edit: an override takes the data of the sender (the edited copy);
        /// this refreshes the bindings.
        /// </summary>
        public virtual void EditObjectNotified(object sender, EventArgs e)
        {
            NotifyChange();
        }

        protected void OnConfigBegin()
        {
            if (ConfigBegin != null) ConfigBegin(this, EventArgs.Empty);
        }

        protected void OnConfigEnd()
        {
            if (ConfigEnd != null) ConfigEnd(this, EventArgs.Empty);
        }

        protected void OnConfigClose()
        {
            OnConfigClose(this);
        }

        /// <summary>
        /// Raises ConfigClose with the given sender (e.g. a boxed bool for the login window).
        /// </summary>
        protected void OnConfigClose(object sender)
        {
            if (ConfigClose != null) ConfigClose(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the window host after the window closed.
        /// </summary>
        public virtual void WinClosed() { }

        /// <summary>
        /// Called by the window host before the window closes; true keeps it open.
        /// </summary>
        public virtual bool WinClosing()
        {
            return false;
        }
    }
}
