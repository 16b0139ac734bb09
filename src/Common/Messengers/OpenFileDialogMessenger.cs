/*
 * Raises OnOpenDialog with empty arguments so a subscribed view can open a file dialog; without
 * subscribers it does nothing.
 */
using System;

namespace GartaVia.Common.Messengers
{
    class OpenFileDialogMessenger
    {
        public event EventHandler<EventArgs> OnOpenDialog;

        public void OpenDialog()
        {
            if (OnOpenDialog != null)
            {
                OnOpenDialog(this, new EventArgs());
            }
        }
    }
}
