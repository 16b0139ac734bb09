/*
 * Closes the window that contains the trigger's element when the trigger fires.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace GartaVia.Common.Actions
{
    class WindowCloseAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            Window ownWindow = Window.GetWindow(AssociatedObject);
            ownWindow.Close();
        }
    }
}
