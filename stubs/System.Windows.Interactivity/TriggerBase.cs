// Stand-in for System.Windows.Interactivity (see Interaction.cs): a trigger runs its actions.
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new FreezableCollection<TriggerAction>());
        }

        public FreezableCollection<TriggerAction> Actions
        {
            get { return (FreezableCollection<TriggerAction>)GetValue(ActionsPropertyKey.DependencyProperty); }
        }

        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// This stub only stores the new element. The library's TriggerBase instead throws
        /// InvalidOperationException when a trigger already attached to one element is attached to
        /// another.
        /// </summary>
        internal void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        /// <summary>
        /// Every action runs here. The library's TriggerAction also has IsEnabled, and actions
        /// where it is false are skipped there, a check this stub does not make.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.Run(AssociatedObject, parameter);
            }
        }
    }

    /// <summary>
    /// Hooks the named CLR event of SourceObject, or of the element it is attached to, and runs
    /// its actions with the event's arguments.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            "SourceObject", typeof(object), typeof(EventTrigger), new PropertyMetadata(null, OnSourceChanged));

        private object hookedSource;
        private Reflection.EventInfo hookedEvent;
        private Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        protected virtual string GetEventName()
        {
            return EventName;
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject != null)
            {
                trigger.Unhook();
                trigger.Hook();
            }
        }

        protected override void OnAttached()
        {
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
        }

        private void Hook()
        {
            object source = ReadLocalValue(SourceObjectProperty) == DependencyProperty.UnsetValue ? AssociatedObject : SourceObject;
            string eventName = GetEventName();
            if (source == null || string.IsNullOrEmpty(eventName))
                return;

            var eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
                throw new ArgumentException(string.Format("{0} has no event named {1}.", source.GetType().Name, eventName));

            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), Reflection.BindingFlags.NonPublic | Reflection.BindingFlags.Instance));
            eventInfo.AddEventHandler(source, handler);
            hookedSource = source;
            hookedEvent = eventInfo;
        }

        private void Unhook()
        {
            if (hookedEvent != null)
                hookedEvent.RemoveEventHandler(hookedSource, handler);
            hookedSource = null;
            hookedEvent = null;
            handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }
}
