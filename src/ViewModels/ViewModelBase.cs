/*
 * Base for view models: raises property-change notifications, keeps per-property error messages
 * for WPF validation through IDataErrorInfo, and hands out lazily created messengers for
 * information, loading and window-close dialogs. The constructor subscribes each instance to its
 * own PropertyChanged event, so every RaisePropertyChanged call also reaches the subclass's
 * OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GartaVia.Common.Messengers;

namespace GartaVia.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private InformationMessenger _InfoMessenger;
        private LoadingDialogMessenger _LoadingDialogMessenger;
        private WindowCloseMessenger _WindowCloseMessenger;

        public ViewModelBase()
        {
            // Subscribing here means subclasses see their own notifications in OnPropertyChanged,
            // in addition to any sources they subscribe to themselves.
            this.PropertyChanged += OnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument the calling member's name is used, e.g. a call inside a FileData setter
        /// raises "FileData".
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Empty by default; an override that raises a name it also reacts to will loop.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        { }

        #region `IDataErrorInfo` members

		/// <summary>
		/// Any stored message makes the object report a general error; the message texts themselves
		/// are only given per property.
		/// </summary>
		string IDataErrorInfo.Error => (_ErrorMessages.Count <= 0) ? null : "Has Error";

		/// <summary>
		/// Returns null, meaning valid, for properties with no stored message.
		/// </summary>
		string IDataErrorInfo.this[string columnName] => _ErrorMessages.ContainsKey(columnName) ? _ErrorMessages[columnName] : null;

		private Dictionary<string, string> _ErrorMessages = new Dictionary<string, string>();

        /// <summary>
        /// エラーメッセージを設定します
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <param name="errorMessage">エラーメッセージ</param>
        protected void SetError(string propertyName, string errorMessage)
        {
            // Overwrites any earlier message for the property; no notification is raised here.
            _ErrorMessages[propertyName] = errorMessage;
        }

        /// <summary>
        /// エラーメッセージを破棄します
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        protected void ClearError(string propertyName)
        {
            // Clearing a property that has no message does nothing.
            if (_ErrorMessages.ContainsKey(propertyName))
                _ErrorMessages.Remove(propertyName);
        }
        #endregion
        public InformationMessenger InfoMessenger
        {
            get
            {
                // Created on first access, one per view model; the other messengers below follow
                // the same pattern.
                if (this._InfoMessenger == null)
                    this._InfoMessenger = new InformationMessenger();
                return this._InfoMessenger;
            }
        }

        protected void ShowInformationDialog(string title, string message, MessageBoxImage icon)
        {
            this.InfoMessenger.Raise(title, message, icon);
        }
        
        public LoadingDialogMessenger LoadingDialogMessenger
        {
            get
            {
                if (this._LoadingDialogMessenger == null)
                    this._LoadingDialogMessenger = new LoadingDialogMessenger();
                return this._LoadingDialogMessenger;
            }
        }

        protected void ShowLoadingDialog(bool isShow, string message)
        {
            this.LoadingDialogMessenger.ShowLoadingDialog(isShow, message);
        }

        public WindowCloseMessenger WindowCloseMessenger
        {
            get
            {
                if (this._WindowCloseMessenger == null)
                    this._WindowCloseMessenger = new WindowCloseMessenger();
                return this._WindowCloseMessenger;
            }
        }

        protected void CloseWindow()
        {
            this.WindowCloseMessenger.CloseWindow();
        }

        protected T GetWindow<T>() where T : Window
        {
            // Returns the first open window of type T, or null if there is none;
            // Application.Current.Windows has to be read on the UI thread.
            return Application.Current.Windows.OfType<T>()
                .FirstOrDefault(w => w != null)?? null;
        }
    }

}
