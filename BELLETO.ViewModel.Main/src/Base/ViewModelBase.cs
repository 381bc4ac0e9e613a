using System;
using System.Xml.Serialization;
using BrilaVia.ViewModel.Base;

namespace BELLETO.ViewModel.Base
{
    /// <summary>
    /// Base of every view model of the client. Property change notification comes from the updater's
    /// view-model base; this adds the client's names for it and the related view model.
    /// </summary>
    public abstract class ViewModelBase : BrilaVia.ViewModel.Base.ViewModelBase
    {
        /// <summary>
        /// Raises PropertyChanged for all properties.
        /// </summary>
        public void NotifyChange()
        {
            NotifyChanged();
        }

        /// <summary>
        /// Raises PropertyChanged for one property.
        /// </summary>
        public void NotifyChange(string propertyName)
        {
            NotifyChanghed(propertyName);
        }

        /// <summary>
        /// The view model this one belongs to or stands for.
        /// </summary>
        [XmlIgnore]
        public ViewModelBase RelationObject { get; set; }
    }

    /// <summary>
    /// Command running an action; the updater's BaseCommand does the work.
    /// </summary>
    public class DelegateCommand : BaseCommand
    {
        public DelegateCommand(Action<object> execute) : base(execute) { }
    }

    /// <summary>
    /// Arguments of a change of value: the value before and after.
    /// </summary>
    public class DataChangedArgs : EventArgs
    {
        public DataChangedArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }
}
