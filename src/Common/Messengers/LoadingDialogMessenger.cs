/*
 * Signals the view to show or hide a loading dialog through one event. IsShow picks which action
 * is wanted and Message carries the text. Nothing happens when no handler is attached.
 */
using System;
using System.Resources;

namespace GartaVia.Common.Messengers
{
    public class LoadingDialogMessenger
    {
        public event EventHandler<LoadingDialogMessageEventArgs> OnLoadingDialog;

        public void ShowLoadingDialog(bool isShow, string message)
        {
            if (OnLoadingDialog != null)
            {
                OnLoadingDialog(this, new LoadingDialogMessageEventArgs { Message = message, IsShow = isShow });
            }
        }
    }
    public class LoadingDialogMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public bool IsShow { get; set; }
    }
}
