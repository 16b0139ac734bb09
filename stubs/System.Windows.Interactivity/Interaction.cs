// Stand-in for System.Windows.Interactivity, which no package registry serves: the trigger and
// action framework that GartaVia's actions derive from and its XAML uses. Written from this
// program's callers only: Interaction.Triggers, EventTrigger and TriggerAction<T>.
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached trigger collection of an element and attaches each trigger to it.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyPropertyKey TriggersPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static readonly DependencyProperty TriggersProperty = TriggersPropertyKey.DependencyProperty;

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersPropertyKey, triggers);
            }
            return triggers;
        }
    }

    /// <summary>
    /// The triggers of one element. Being a freezable value of the element, it hands the element's
    /// DataContext on to the bindings of its triggers and actions.
    /// </summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject owner;

        internal TriggerCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (TriggerBase trigger in e.OldItems) trigger.Detach();
            if (e.NewItems != null)
                foreach (TriggerBase trigger in e.NewItems) trigger.Attach(owner);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection(owner);
        }
    }
}
