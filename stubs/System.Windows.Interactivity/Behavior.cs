/*
 * Stand-in for the Blend SDK's System.Windows.Interactivity (not served by any registry here).
 * A behaviour is attached to one object: Attach sets AssociatedObject and calls OnAttached, Detach
 * calls OnDetaching and clears it. Interaction.Behaviors is the collection XAML attaches them through.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            if (AssociatedObject == associatedObject) return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("A behavior is attached to one object only.");
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null) return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>The behaviours of one object: each added one is attached to it, each removed one detached.</summary>
    public sealed class BehaviorCollection : ObservableCollection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems) behavior.Detach();
            if (e.NewItems != null)
                foreach (Behavior behavior in e.NewItems) behavior.Attach(_owner);
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this) behavior.Detach();
            base.ClearItems();
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
