/*
 * Raises OnWindowClose with empty arguments so a subscribed view closes its window; without
 * subscribers it does nothing.
 */
using System;
using System.Windows;

namespace GartaVia.Common.Messengers
{
    public class WindowCloseMessenger
    {
        public event EventHandler<EventArgs> OnWindowClose;

        public void CloseWindow()
        {
            if (OnWindowClose != null)
            {
                OnWindowClose(this, new EventArgs());
            }
        }
    }
}
