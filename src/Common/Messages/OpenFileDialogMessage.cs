/*
 * Describes a file or folder selection request as bindable properties. It inherits the callback
 * command and InvokeCallback, so the handling side can run the command with this message as its
 * parameter. The class declares no constructor, so the implicit parameterless one lets the
 * inherited CreateInstanceCore create clones of this type.
 */
using System.Windows;

namespace GartaVia.Common.Messages
{
    /// <summary>
    /// OpenFileDialogMessage に対する応答を実装するためのメッセージ。
    /// 呼び出し元は CallbackCommand に Action を指定する。
    /// Action には呼び出し先で実行する処理を記述する。
    /// </summary>
    class OpenFileDialogMessage : CallbackCommandMessage
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(OpenFileDialogMessage), new PropertyMetadata());

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(OpenFileDialogMessage), new PropertyMetadata());

        /// <summary>
        /// IsFolder is the only property here with an explicit default, false. Title, Description,
        /// Filter, InitialDirectory and ResultPath start as null because their metadata gives no
        /// default.
        /// </summary>
        public static readonly DependencyProperty IsFolderProperty =
            DependencyProperty.Register("IsFolder", typeof(bool), typeof(OpenFileDialogMessage), new PropertyMetadata() { DefaultValue = false });

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter", typeof(string), typeof(OpenFileDialogMessage), new PropertyMetadata());

        public static readonly DependencyProperty InitialDirectoryProperty =
            DependencyProperty.Register("InitialDirectory", typeof(string), typeof(OpenFileDialogMessage), new PropertyMetadata());

        /// <summary>
        /// Like the other properties, ResultPath has no change callback, so nothing in this class
        /// reacts when it is set.
        /// </summary>
        public static readonly DependencyProperty ResultPathProperty =
            DependencyProperty.Register("ResultPath", typeof(string), typeof(OpenFileDialogMessage), new PropertyMetadata());


        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool IsFolder
        {
            get { return (bool)GetValue(IsFolderProperty); }
            set { SetValue(IsFolderProperty, value); }
        }

        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public string InitialDirectory
        {
            get { return (string)GetValue(InitialDirectoryProperty); }
            set { SetValue(InitialDirectoryProperty, value); }
        }

        public string ResultPath
        {
            get { return (string)GetValue(ResultPathProperty); }
            set { SetValue(ResultPathProperty, value); }
        }
    }
}
