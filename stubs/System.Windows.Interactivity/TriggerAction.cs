// Stand-in for System.Windows.Interactivity (see Interaction.cs): what a trigger runs.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A freezable, so that bindings on an action see the DataContext of its element.
    /// </summary>
    public abstract class TriggerAction : Animatable
    {
        private DependencyObject associatedObject;

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        internal void Run(DependencyObject element, object parameter)
        {
            associatedObject = element;
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return base.AssociatedObject as T; }
        }
    }
}
