namespace GartaVia.Properties {
    using System;
    
    
    /// <summary>
    ///   厳密に型指定されたリソース クラスなどを検索するために使用されます。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスを ResGen
    // または Visual Studio のようなツールから使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Languages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Languages() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GartaVia.Properties.Languages", typeof(Languages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースの現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AngleCut {
            get {
                return ResourceManager.GetString("AngleCut", resourceCulture);
            }
        }
        
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CategoryNameAll {
            get {
                return ResourceManager.GetString("CategoryNameAll", resourceCulture);
            }
        }
        
        public static string CategoryNameCrash {
            get {
                return ResourceManager.GetString("CategoryNameCrash", resourceCulture);
            }
        }
        
        public static string CategoryNameGeneral {
            get {
                return ResourceManager.GetString("CategoryNameGeneral", resourceCulture);
            }
        }
        
        public static string CategoryNameManual {
            get {
                return ResourceManager.GetString("CategoryNameManual", resourceCulture);
            }
        }
        
        public static string CategoryNameParking {
            get {
                return ResourceManager.GetString("CategoryNameParking", resourceCulture);
            }
        }
        
        public static string CategoryNamePicture {
            get {
                return ResourceManager.GetString("CategoryNamePicture", resourceCulture);
            }
        }
        
        public static string CloseConfirmDialogMessage {
            get {
                return ResourceManager.GetString("CloseConfirmDialogMessage", resourceCulture);
            }
        }
        
        public static string CloseConfirmDialogTitle {
            get {
                return ResourceManager.GetString("CloseConfirmDialogTitle", resourceCulture);
            }
        }
        
        public static string ConfirmClearTitlesMessage {
            get {
                return ResourceManager.GetString("ConfirmClearTitlesMessage", resourceCulture);
            }
        }
        
        public static string ConfirmCommonTitle {
            get {
                return ResourceManager.GetString("ConfirmCommonTitle", resourceCulture);
            }
        }
        
        public static string DefaultDateStringMdy {
            get {
                return ResourceManager.GetString("DefaultDateStringMdy", resourceCulture);
            }
        }
        
        public static string DefaultDateStringYmd {
            get {
                return ResourceManager.GetString("DefaultDateStringYmd", resourceCulture);
            }
        }
        
        public static string DefaultTimeString {
            get {
                return ResourceManager.GetString("DefaultTimeString", resourceCulture);
            }
        }
        
        public static string DeleteConfirmFile {
            get {
                return ResourceManager.GetString("DeleteConfirmFile", resourceCulture);
            }
        }
        
        public static string DeleteConfirmGroup {
            get {
                return ResourceManager.GetString("DeleteConfirmGroup", resourceCulture);
            }
        }
        
        public static string DeleteMenuItemTitle {
            get {
                return ResourceManager.GetString("DeleteMenuItemTitle", resourceCulture);
            }
        }
        
        public static string ErrorCommonTitle {
            get {
                return ResourceManager.GetString("ErrorCommonTitle", resourceCulture);
            }
        }
        
        public static string ErrorLoadFilesMessage {
            get {
                return ResourceManager.GetString("ErrorLoadFilesMessage", resourceCulture);
            }
        }
        
        public static string ErrorMessageAppStartupFailed {
            get {
                return ResourceManager.GetString("ErrorMessageAppStartupFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageAudioSetting {
            get {
                return ResourceManager.GetString("ErrorMessageAudioSetting", resourceCulture);
            }
        }
        
        public static string ErrorMessageCannotExportLargeSize {
            get {
                return ResourceManager.GetString("ErrorMessageCannotExportLargeSize", resourceCulture);
            }
        }
        
        public static string ErrorMessageCannotUploadLargeSize {
            get {
                return ResourceManager.GetString("ErrorMessageCannotUploadLargeSize", resourceCulture);
            }
        }
        
        public static string ErrorMessageConnectionError {
            get {
                return ResourceManager.GetString("ErrorMessageConnectionError", resourceCulture);
            }
        }
        
        public static string ErrorMessageDeleteFile {
            get {
                return ResourceManager.GetString("ErrorMessageDeleteFile", resourceCulture);
            }
        }
        
        public static string ErrorMessageDescriptionLengthOver {
            get {
                return ResourceManager.GetString("ErrorMessageDescriptionLengthOver", resourceCulture);
            }
        }
        
        public static string ErrorMessageDisplayResolution {
            get {
                return ResourceManager.GetString("ErrorMessageDisplayResolution", resourceCulture);
            }
        }
        
        public static string ErrorMessageExifNotFound {
            get {
                return ResourceManager.GetString("ErrorMessageExifNotFound", resourceCulture);
            }
        }
        
        public static string ErrorMessageFacebookOAuthFailed {
            get {
                return ResourceManager.GetString("ErrorMessageFacebookOAuthFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageFailedScreenshot {
            get {
                return ResourceManager.GetString("ErrorMessageFailedScreenshot", resourceCulture);
            }
        }
        
        public static string ErrorMessageFileNotFound {
            get {
                return ResourceManager.GetString("ErrorMessageFileNotFound", resourceCulture);
            }
        }
        
        public static string ErrorMessageFileOperation {
            get {
                return ResourceManager.GetString("ErrorMessageFileOperation", resourceCulture);
            }
        }
        
        public static string ErrorMessageH264DownloadFailed {
            get {
                return ResourceManager.GetString("ErrorMessageH264DownloadFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageMetadataNotfound {
            get {
                return ResourceManager.GetString("ErrorMessageMetadataNotfound", resourceCulture);
            }
        }
        
        public static string ErrorMessageScreenRecordingFailed {
            get {
                return ResourceManager.GetString("ErrorMessageScreenRecordingFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageSkippedFile {
            get {
                return ResourceManager.GetString("ErrorMessageSkippedFile", resourceCulture);
            }
        }
        
        public static string ErrorMessageSourceFileNotSelected {
            get {
                return ResourceManager.GetString("ErrorMessageSourceFileNotSelected", resourceCulture);
            }
        }
        
        public static string ErrorMessageTitleLengthOver {
            get {
                return ResourceManager.GetString("ErrorMessageTitleLengthOver", resourceCulture);
            }
        }
        
        public static string ErrorMessageTransformFailed {
            get {
                return ResourceManager.GetString("ErrorMessageTransformFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageUploadFailed {
            get {
                return ResourceManager.GetString("ErrorMessageUploadFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageYoutubeOAuthFailed {
            get {
                return ResourceManager.GetString("ErrorMessageYoutubeOAuthFailed", resourceCulture);
            }
        }
        
        public static string ErrorMessageYoutubeSignUpRequired {
            get {
                return ResourceManager.GetString("ErrorMessageYoutubeSignUpRequired", resourceCulture);
            }
        }
        
        public static string ErrorUnexpectedMessage {
            get {
                return ResourceManager.GetString("ErrorUnexpectedMessage", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting {
            get {
                return ResourceManager.GetString("FileDecoderSetting", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting1080 {
            get {
                return ResourceManager.GetString("FileDecoderSetting1080", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting1440 {
            get {
                return ResourceManager.GetString("FileDecoderSetting1440", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting2160 {
            get {
                return ResourceManager.GetString("FileDecoderSetting2160", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting2880 {
            get {
                return ResourceManager.GetString("FileDecoderSetting2880", resourceCulture);
            }
        }
        
        public static string FileDecoderSetting720 {
            get {
                return ResourceManager.GetString("FileDecoderSetting720", resourceCulture);
            }
        }
        
        public static string FileResolutionFullHD {
            get {
                return ResourceManager.GetString("FileResolutionFullHD", resourceCulture);
            }
        }
        
        public static string FileResoulution4K {
            get {
                return ResourceManager.GetString("FileResoulution4K", resourceCulture);
            }
        }
        
        public static string HeaderDateFormatMdy {
            get {
                return ResourceManager.GetString("HeaderDateFormatMdy", resourceCulture);
            }
        }
        
        public static string HeaderDateFormatYmd {
            get {
                return ResourceManager.GetString("HeaderDateFormatYmd", resourceCulture);
            }
        }
        
        public static string InfoMessageScreenRecording {
            get {
                return ResourceManager.GetString("InfoMessageScreenRecording", resourceCulture);
            }
        }
        
        public static string InfoMessageUploadCompleted {
            get {
                return ResourceManager.GetString("InfoMessageUploadCompleted", resourceCulture);
            }
        }
        
        public static string InformationCommonTitle {
            get {
                return ResourceManager.GetString("InformationCommonTitle", resourceCulture);
            }
        }
        
        public static string MenuGartaVia {
            get {
                return ResourceManager.GetString("MenuGartaVia", resourceCulture);
            }
        }
        
        public static string MenuDisplay {
            get {
                return ResourceManager.GetString("MenuDisplay", resourceCulture);
            }
        }
        
        public static string MenuDisplayDateFormat {
            get {
                return ResourceManager.GetString("MenuDisplayDateFormat", resourceCulture);
            }
        }
        
        public static string MenuDisplayDateFormatMdy {
            get {
                return ResourceManager.GetString("MenuDisplayDateFormatMdy", resourceCulture);
            }
        }
        
        public static string MenuDisplayDateFormatYmd {
            get {
                return ResourceManager.GetString("MenuDisplayDateFormatYmd", resourceCulture);
            }
        }
        
        public static string MenuDisplayRootFolder {
            get {
                return ResourceManager.GetString("MenuDisplayRootFolder", resourceCulture);
            }
        }
        
        public static string MenuDisplayRootFolderDesktop {
            get {
                return ResourceManager.GetString("MenuDisplayRootFolderDesktop", resourceCulture);
            }
        }
        
        public static string MenuDisplayRootFolderMyComputer {
            get {
                return ResourceManager.GetString("MenuDisplayRootFolderMyComputer", resourceCulture);
            }
        }
        
        public static string MenuDisplaySpeedFormat {
            get {
                return ResourceManager.GetString("MenuDisplaySpeedFormat", resourceCulture);
            }
        }
        
        public static string MenuDisplaySpeedFormatKph {
            get {
                return ResourceManager.GetString("MenuDisplaySpeedFormatKph", resourceCulture);
            }
        }
        
        public static string MenuDisplaySpeedFormatMph {
            get {
                return ResourceManager.GetString("MenuDisplaySpeedFormatMph", resourceCulture);
            }
        }
        
        public static string MenuEdit {
            get {
                return ResourceManager.GetString("MenuEdit", resourceCulture);
            }
        }
        
        public static string MenuExit {
            get {
                return ResourceManager.GetString("MenuExit", resourceCulture);
            }
        }
        
        public static string MenuFile {
            get {
                return ResourceManager.GetString("MenuFile", resourceCulture);
            }
        }
        
        public static string MenuHelp {
            get {
                return ResourceManager.GetString("MenuHelp", resourceCulture);
            }
        }
        
        public static string MenuOpenMovieFolder {
            get {
                return ResourceManager.GetString("MenuOpenMovieFolder", resourceCulture);
            }
        }
        
        public static string MenuSNSAccountManagement {
            get {
                return ResourceManager.GetString("MenuSNSAccountManagement", resourceCulture);
            }
        }
        
        public static string MenuUpdate {
            get {
                return ResourceManager.GetString("MenuUpdate", resourceCulture);
            }
        }
        
        public static string MenuVersion {
            get {
                return ResourceManager.GetString("MenuVersion", resourceCulture);
            }
        }
        
        public static string MenuYoutubeSignIn {
            get {
                return ResourceManager.GetString("MenuYoutubeSignIn", resourceCulture);
            }
        }
        
        public static string MenuYoutubeSignOut {
            get {
                return ResourceManager.GetString("MenuYoutubeSignOut", resourceCulture);
            }
        }
        
        public static string MovieInfoLabelSpeed {
            get {
                return ResourceManager.GetString("MovieInfoLabelSpeed", resourceCulture);
            }
        }
        
        public static string MovieInfoLabelTime {
            get {
                return ResourceManager.GetString("MovieInfoLabelTime", resourceCulture);
            }
        }
        
        public static string MovieInfoLabelTitle {
            get {
                return ResourceManager.GetString("MovieInfoLabelTitle", resourceCulture);
            }
        }
        
        public static string NoItemLabel {
            get {
                return ResourceManager.GetString("NoItemLabel", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OpenFolderDialogDescription {
            get {
                return ResourceManager.GetString("OpenFolderDialogDescription", resourceCulture);
            }
        }
        
        public static string OpenWithDactionStorageMessage {
            get {
                return ResourceManager.GetString("OpenWithDactionStorageMessage", resourceCulture);
            }
        }
        
        public static string Original {
            get {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }
        
        public static string PanoramaCut {
            get {
                return ResourceManager.GetString("PanoramaCut", resourceCulture);
            }
        }
        
        public static string PanoramaExportDescription {
            get {
                return ResourceManager.GetString("PanoramaExportDescription", resourceCulture);
            }
        }
        
        public static string PanoramaExportTitle {
            get {
                return ResourceManager.GetString("PanoramaExportTitle", resourceCulture);
            }
        }
        
        public static string ProcessingEncoderMessage {
            get {
                return ResourceManager.GetString("ProcessingEncoderMessage", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageCanceling {
            get {
                return ResourceManager.GetString("ProgressDialogMessageCanceling", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageDeleteFiles {
            get {
                return ResourceManager.GetString("ProgressDialogMessageDeleteFiles", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageFolderOpening {
            get {
                return ResourceManager.GetString("ProgressDialogMessageFolderOpening", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageTransforming {
            get {
                return ResourceManager.GetString("ProgressDialogMessageTransforming", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageUploading {
            get {
                return ResourceManager.GetString("ProgressDialogMessageUploading", resourceCulture);
            }
        }
        
        public static string ProgressDialogMessageVersionInfoRequesting {
            get {
                return ResourceManager.GetString("ProgressDialogMessageVersionInfoRequesting", resourceCulture);
            }
        }
        
        public static string ProgressDialogTitle {
            get {
                return ResourceManager.GetString("ProgressDialogTitle", resourceCulture);
            }
        }
        
        public static string RecordingSpeedInfoMessage {
            get {
                return ResourceManager.GetString("RecordingSpeedInfoMessage", resourceCulture);
            }
        }
        
        public static string ScreenCaptureCompleted {
            get {
                return ResourceManager.GetString("ScreenCaptureCompleted", resourceCulture);
            }
        }
        
        public static string ScreenCaptureSaveDialogMessage {
            get {
                return ResourceManager.GetString("ScreenCaptureSaveDialogMessage", resourceCulture);
            }
        }
        
        public static string ScreenRecordingFailedMessage {
            get {
                return ResourceManager.GetString("ScreenRecordingFailedMessage", resourceCulture);
            }
        }
        
        public static string ScreenRecordingIncapable4KResolutionAlert {
            get {
                return ResourceManager.GetString("ScreenRecordingIncapable4KResolutionAlert", resourceCulture);
            }
        }
        
        public static string ScreenshotSaveDialogMessage {
            get {
                return ResourceManager.GetString("ScreenshotSaveDialogMessage", resourceCulture);
            }
        }
        
        public static string ScreenshotSuccess {
            get {
                return ResourceManager.GetString("ScreenshotSuccess", resourceCulture);
            }
        }
        
        public static string SNSDialogMessageSignInCompleted {
            get {
                return ResourceManager.GetString("SNSDialogMessageSignInCompleted", resourceCulture);
            }
        }
        
        public static string SNSDialogMessageSignOutCompleted {
            get {
                return ResourceManager.GetString("SNSDialogMessageSignOutCompleted", resourceCulture);
            }
        }
        
        public static string SNSDialogMessageSignOutError {
            get {
                return ResourceManager.GetString("SNSDialogMessageSignOutError", resourceCulture);
            }
        }
        
        public static string SNSUploadCameraDirection {
            get {
                return ResourceManager.GetString("SNSUploadCameraDirection", resourceCulture);
            }
        }
        
        public static string SNSUploadDownward {
            get {
                return ResourceManager.GetString("SNSUploadDownward", resourceCulture);
            }
        }
        
        public static string SNSUploadMovDescription {
            get {
                return ResourceManager.GetString("SNSUploadMovDescription", resourceCulture);
            }
        }
        
        public static string SNSUploadMovTitle {
            get {
                return ResourceManager.GetString("SNSUploadMovTitle", resourceCulture);
            }
        }
        
        public static string SNSUploadOverlayTextDescription {
            get {
                return ResourceManager.GetString("SNSUploadOverlayTextDescription", resourceCulture);
            }
        }
        
        public static string SNSUploadPrivacy {
            get {
                return ResourceManager.GetString("SNSUploadPrivacy", resourceCulture);
            }
        }
        
        public static string SNSUploadPublic {
            get {
                return ResourceManager.GetString("SNSUploadPublic", resourceCulture);
            }
        }
        
        public static string SNSUploadSize4K {
            get {
                return ResourceManager.GetString("SNSUploadSize4K", resourceCulture);
            }
        }
        
        public static string SNSUploadSizeHD {
            get {
                return ResourceManager.GetString("SNSUploadSizeHD", resourceCulture);
            }
        }
        
        public static string SNSUploadSizeTitle {
            get {
                return ResourceManager.GetString("SNSUploadSizeTitle", resourceCulture);
            }
        }
        
        public static string SNSUploadSizeWin7Message {
            get {
                return ResourceManager.GetString("SNSUploadSizeWin7Message", resourceCulture);
            }
        }
        
        public static string SNSUploadTitle {
            get {
                return ResourceManager.GetString("SNSUploadTitle", resourceCulture);
            }
        }
        
        public static string SNSUploadUpward {
            get {
                return ResourceManager.GetString("SNSUploadUpward", resourceCulture);
            }
        }
        
        public static string SNSUploadYoutubePrivate {
            get {
                return ResourceManager.GetString("SNSUploadYoutubePrivate", resourceCulture);
            }
        }
        
        public static string SNSUploadYoutubeUnlisted {
            get {
                return ResourceManager.GetString("SNSUploadYoutubeUnlisted", resourceCulture);
            }
        }
        
        public static string TooltipClose {
            get {
                return ResourceManager.GetString("TooltipClose", resourceCulture);
            }
        }
        
        public static string TooltipMaximize {
            get {
                return ResourceManager.GetString("TooltipMaximize", resourceCulture);
            }
        }
        
        public static string TooltipMinimize {
            get {
                return ResourceManager.GetString("TooltipMinimize", resourceCulture);
            }
        }
        
        public static string TwinCut {
            get {
                return ResourceManager.GetString("TwinCut", resourceCulture);
            }
        }
        
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        public static string VersionInfoCopyright {
            get {
                return ResourceManager.GetString("VersionInfoCopyright", resourceCulture);
            }
        }
        
        public static string VersionInfoTitle {
            get {
                return ResourceManager.GetString("VersionInfoTitle", resourceCulture);
            }
        }
        
        public static string VersionupCurrentVersion {
            get {
                return ResourceManager.GetString("VersionupCurrentVersion", resourceCulture);
            }
        }
        
        public static string VersionupDownloadSite {
            get {
                return ResourceManager.GetString("VersionupDownloadSite", resourceCulture);
            }
        }
        
        public static string VersionupLatestVersion {
            get {
                return ResourceManager.GetString("VersionupLatestVersion", resourceCulture);
            }
        }
        
        public static string VersionupNeedUpdate {
            get {
                return ResourceManager.GetString("VersionupNeedUpdate", resourceCulture);
            }
        }
        
        public static string VersionupReleaseNote {
            get {
                return ResourceManager.GetString("VersionupReleaseNote", resourceCulture);
            }
        }
        
        public static string VersionupTitle {
            get {
                return ResourceManager.GetString("VersionupTitle", resourceCulture);
            }
        }
        
        public static string VersionupUpdated {
            get {
                return ResourceManager.GetString("VersionupUpdated", resourceCulture);
            }
        }
    }
}
