/*
 * Declares the managed entry points and callback signatures for a native player library, so
 * managed code can drive playback, seeking, zoom, recording, screenshots and equirectangular
 * export through one opaque instance pointer. A session begins with service startup and
 * DActionPlayerCreate. DActionPlayerInitialize then binds the instance to a parent window, and
 * DActionPlayerSetDelegate registers the callbacks before playlist and transport calls follow. It
 * ends with DActionPlayerShutdown and DActionPlayerDelete. Imported functions use StdCall while
 * every callback delegate is Cdecl, and screenshot, recording and export results arrive through
 * those delegates. The class holds no state of its own, so the caller owns the instance pointer
 * and every delegate passed in.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace GartaVia.Player
{
    /// <summary>
    /// P/Invoke bindings to TorraRelPlayer.dll. Every call takes the IntPtr returned by
    /// TorraRelPlayerCreate, except service startup, shutdown and GetState.
    /// </summary>
    class PlayerNative
    {
        // HRESULT of success
        public const int S_OK = 0;

        // returns 0 if successfully initialized
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerServiceStartup", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerServiceStartup();

        // shuts down player service
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerServiceShutdown", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerServiceShutdown();

        // Returns a native pointer to a new GartaViaPlayer instance
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerCreate", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr DActionPlayerCreate();

        /// <summary>
        /// Takes only the instance pointer and returns nothing, so a failed repaint cannot be
        /// detected from the managed side.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerRepaint", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerRepaint(IntPtr player);

        /// <summary>
        /// Unlike the other instance calls it takes no player pointer, so the returned int is not
        /// tied to any one instance created by DActionPlayerCreate.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerGetState", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerGetState();

        /// <summary>
        /// Binds the pointer from DActionPlayerCreate to a parent window handle and a placement
        /// rectangle given as x, y, width and height; the IntPtr result is returned separately from
        /// the pointer passed in.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerInitialize", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr DActionPlayerInitialize(IntPtr playerPtr, IntPtr parentHWND, Int32 x, Int32 y, Int32 width, Int32 height);

        /// <summary>
        /// Shuts down the instance set up by TorraRelPlayerInitialize. Call TorraRelPlayerDelete
        /// afterwards to release the pointer.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerShutdown", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr DActionPlayerShutdown(IntPtr playerPtr);

        /// <summary>
        /// Takes only a new width and height, so the origin set by DActionPlayerInitialize is not
        /// changed through this call.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerResizeWindow", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerResizeWindow(IntPtr player, int width, int height);

        // Add a playlist of fileURLs to the player.  
        // playerPtr must be non-null.
        // fileURLs must be an array of c-string file paths.
        // Supports adding to GARTAVIA.A1MOV and GARTAVIA.A1VR playlist types.
        // Returns 0 if at least one file was added successfully to the playlist, non-zero otherwise
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerAddToPlaylist", CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I4)]
        public static extern int DActionPlayerAddToPlaylist(IntPtr player, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] fileURLs, int fileURLCount);

        // Clears the playlist and resets the player back to the beginning of playlist (0)
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerClearPlaylist", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerClearPlaylist(IntPtr player);

        /// <summary>
        /// Returns nothing, so the caller gets no confirmation that the screen was cleared.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerClearScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerClearScreen(IntPtr player);

        // Continue to play the playlist if ready to do so. resumeCode provided in NotifyState or NotifyFileChange callbacks.
        // example: DAPlayerContinuePlaylist(player, params);
        // If playing from a paused state, ignores resumeCode and simply continues to play.
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerContinuePlaylist", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerContinuePlaylist(IntPtr player, UInt64 param);

        /// <summary>
        /// The bool return uses the default Win32 BOOL marshalling, a four-byte value where any
        /// non-zero value becomes true.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetDecoderResolutionSetting", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerSetDecoderResolutionSetting(IntPtr player, int renderSetting);

        // Play will transition the player into Playing if possible at this moment
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerPlay", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerPlay(IntPtr playerPtr);

        /// <summary>
        /// Counterpart of DActionPlayerPlay with the same pointer-only signature and
        /// BOOL-marshalled result.
        /// </summary>
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerPause", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerPause(IntPtr playerPtr);

        /// <summary>
        /// Unlike Play and Pause this returns nothing, so a stop request cannot be checked for
        /// success here.
        /// </summary>
        [DllImportAttribute("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerStop", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerStop(IntPtr playerPtr);

        // When set to enabled will render a single frame each time a new position is set via DAPositionSet.
        // When set to disabled continues normal playback.
        // Provide a nextPosition to set the next frame to be rendered in the scrub mode, 0 is the first frame.
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerEnableScrub", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerEnableScrub(IntPtr playerPtr, bool scrub, bool setNextPosition, long hnsNextPosition);

        // Sets the position and continues to paint out the frames at the playback rate.
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetPosition", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerSetPosition(IntPtr playerPtr, long hnsTime);

        /// <summary>
        /// Fills three out values in one call: a position across the whole playlist, the index of
        /// the current segment, and a position inside that segment. Check the returned bool before
        /// relying on the out values.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerGetPosition", CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerGetPosition(IntPtr playerPtr, out long hnsPositionInPlaylist, out UInt32 segmentIndex, out long hnsPositionInSegment);

        /// <summary>
        /// Releases the native instance; after this the IntPtr is dangling and must not be passed
        /// to any other function in this class.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerDelete", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerDelete(IntPtr playerPtr);

        /// <summary>
        /// Callbacks use Cdecl while the imports use StdCall, so these attributes must match the
        /// native callback declarations exactly. CharSet has no effect here because the signature
        /// carries no string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackNotifyStatus(Int32 state, IntPtr userData);

        /// <summary>
        /// Receives a single Int64 time value and the userData pointer registered with
        /// DActionPlayerSetDelegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackProgress(Int64 hnsTime, IntPtr userData);

        /// <summary>
        /// Reports the playback rate as a 32-bit float.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackNotifyRate(float rate, IntPtr userData);

        /// <summary>
        /// The resumeCode received here is the value to pass back into
        /// TorraRelPlayerContinuePlaylist.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackContinuePlaylist(UInt64 resumeCode, IntPtr userData);

        /// <summary>
        /// CharSet.Unicode makes the marshaller read filePath as a UTF-16 native string and copy it
        /// into a new managed string for the duration of the callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackNotifyFileChange(string filePath, Int64 hnsSegmentOffset, IntPtr userData);

        /// <summary>
        /// The error arrives as a raw UInt32 code with no accompanying message text.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackNotifyError(UInt32 errorCode, IntPtr userData);

        /// <summary>
        /// Carries the same filePath and unFileIndex parameters that DActionPlayerSetFileInfo
        /// accepts.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackGetFileInfo(string filePath, uint unFileIndex, IntPtr userData);

        /// <summary>
        /// Delivers a numeric recording status together with an output path marshalled as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackRecordingStatus(uint recordingStatus, string outputFilePath, IntPtr userData);

        /// <summary>
        /// Progress arrives as a float, reported after DActionPlayerScreenRecordingStartEncoding.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackRecordingEncoderProgress(float progress, IntPtr userData);

        /// <summary>
        /// The bool success parameter is marshalled as a four-byte BOOL, and outputFilePath is read
        /// as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackScreenshotCompleted(bool success, string outputFilePath, IntPtr userData);

        /// <summary>
        /// Not part of DActionPlayerSetDelegate. It is passed straight to
        /// DActionPlayerStartEquirectangularExport for that export only.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void DActionCallbackEqrectExportStatus(UInt32 status, string outputFilePath, IntPtr userData);

        /// <summary>
        /// Also supplied only through DActionPlayerStartEquirectangularExport, alongside the status
        /// callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DActionCallbackEqrectExportProgress(float fProgress, IntPtr userData);

        /// <summary>
        /// Registers ten callbacks in one call, in this exact parameter order. The marshaller keeps
        /// the delegate instances alive only for the duration of this call, so the caller must hold
        /// references to them for as long as native code can invoke them. The userData value
        /// matches the IntPtr parameter that ends each callback signature.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetDelegate", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerSetDelegate(
            IntPtr playerPtr,
            DActionCallbackNotifyStatus notifyStatus,
            DActionCallbackProgress progressFunc,
            DActionCallbackNotifyRate notifyRateFunc,
            DActionCallbackContinuePlaylist continuePlaylistFunc,
            DActionCallbackNotifyFileChange notifyFileChangeFunc,
            DActionCallbackNotifyError notifyErrorFunc,
            DActionCallbackGetFileInfo getFileInfoFunc,
            DActionCallbackRecordingStatus recordingStatusFunc,
            DActionCallbackRecordingEncoderProgress recordingEncoderProgressFunc,
            DActionCallbackScreenshotCompleted screenshotCompletedFunc,
            IntPtr userData);

        /// <summary>
        /// The same table type value is passed to TorraRelPlayerZoom.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetTableMode", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerSetTableMode(IntPtr playerPtr, int tableType);

        /// <summary>
        /// Query TorraRelPlayerGetZoomStatus to learn whether a further step in or out is allowed.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerZoom", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerZoom(IntPtr playerPtr, int tableType, bool zoomIn);

        /// <summary>
        /// Takes a plain on/off flag, marshalled as a four-byte BOOL.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetFlipMode", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerSetFlipMode(IntPtr pPlayer, bool flipMode);

        /// <summary>
        /// Both out flags are marshalled as four-byte BOOLs and are written back into the caller's
        /// variables after the call.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerGetZoomStatus", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerGetZoomStatus(IntPtr playerPtr, out bool canZoomIn, out bool canZoomOut);

        /// <summary>
        /// Takes no rate or step argument, only the instance pointer.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerFastForward", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerFastForward(IntPtr playerPtr);

        /// <summary>
        /// Mirrors DActionPlayerFastForward with the same pointer-only signature.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerRewind", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerRewind(IntPtr playerPtr);

        /// <summary>
        /// Supplies the starting coordinates of a drag as two ints.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerDragStart", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerDragStart(IntPtr playerPtr, int startX, int startY);

        /// <summary>
        /// Takes two pairs of values, a move pair and a new position pair, and passes both to
        /// native code on each call.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerDragMove", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerDragMove(IntPtr playerPtr, int moveX, int moveY, int newPositionX, int newPositionY);

        /// <summary>
        /// Gamma is passed as a plain int. DActionPlayerStartEquirectangularExport takes a separate
        /// nGamma argument of the same type.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerGamma", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerGamma(IntPtr playerPtr, int gamma);

        /// <summary>
        /// Both strings, filePath and title, are marshalled as UTF-16 because of CharSet.Unicode.
        /// The float array goes to native code as a pointer to its R4 elements, with
        /// unSpeedInfoCount accompanying it.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerSetFileInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerSetFileInfo(IntPtr pPlayerPtr, string filePath, uint unFileIndex, ulong unFileTime,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R4, SizeParamIndex = 1)] float[] speedArray,
            uint unSpeedInfoCount, string title);

        /// <summary>
        /// The three draw flags come in the order title, speed, time.
        /// DActionPlayerScreenRecordingStartCapture uses time, speed, title and
        /// DActionPlayerTakeScreenshot uses title, time, speed, so check positions when passing
        /// them on.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerUpdateRenderSettings", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerUpdateRenderSettings(IntPtr pPlayerPtr, bool drawTitle, bool drawSpeed, bool drawTime, string title);

        // type can be from EDAPlayerDisplayDateFormatType
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerUpdateDisplayDateFormat", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerUpdateDisplayDateFormat(IntPtr pPlayerPtr, int displayDateFormatType);

        /// <summary>
        /// Counterpart of DActionPlayerUpdateDisplayDateFormat for speed display. CharSet has no
        /// effect here since no string is passed.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerUpdateDisplaySpeedFormat", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerUpdateDisplaySpeedFormat(IntPtr pPlayerPtr, int displaySpeedFormatType);

        /// <summary>
        /// Draw flags here run time, speed, title, which differs from the other rendering calls,
        /// and the output frame size is given as unsigned ints. Encoding is started separately with
        /// DActionPlayerScreenRecordingStartEncoding.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerScreenRecordingStartCapture", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerScreenRecordingStartCapture(
            IntPtr playerPtr, 
            Int64 hnsStartTime, 
            bool bDrawTime,
            bool bDrawSpeed,
            bool bDrawTitle,
            UInt32 outputFrameWidth,
            UInt32 outputFrameHeight);

        /// <summary>
        /// Encoder progress arrives through DActionCallbackRecordingEncoderProgress.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerScreenRecordingStartEncoding", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerScreenRecordingStartEncoding(IntPtr playerPtr);

        /// <summary>
        /// Returns nothing, so cancellation is not confirmed through this call.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerScreenRecordingCancel", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerScreenRecordingCancel(IntPtr playerPtr);

        /// <summary>
        /// Same pointer-only signature as DActionPlayerScreenRecordingCancel.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerScreenRecordingContinue", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerScreenRecordingContinue(IntPtr playerPtr);

        /// <summary>
        /// SizeParamIndex = 2 tells the marshaller that filePathCount holds the array length. Keep
        /// filePathCount equal to filePaths.Length.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerStartEquirectangularExport", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerStartEquirectangularExport(
            IntPtr playerPtr,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] filePaths,
            Int32 filePathCount,
            string outFilePath,
            UInt32 unFrameWidth,
            UInt32 unFrameHeight,
            Int32 nGamma,
            bool bFlipOn,
            DActionCallbackEqrectExportStatus statusCallback,
            DActionCallbackEqrectExportProgress progressCallback);

        /// <summary>
        /// Unlike the recording cancel call, this returns an int result.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerCancelEquirectangularExport", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerCancelEquirectangularExport(IntPtr playerPtr);

        /// <summary>
        /// Returns an int result like the cancel call beside it.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerContinueEquirectangularExport", CallingConvention = CallingConvention.StdCall)]
        public static extern int DActionPlayerContinueEquirectangularExport(IntPtr playerPtr);

        /// <summary>
        /// The screenshot result arrives asynchronously through DActionCallbackScreenshotCompleted.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerTakeScreenshot", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DActionPlayerTakeScreenshot(
            IntPtr playerPtr,
            Int64 hnsStartTime,
            UInt32 segmentIndex,
            bool bDrawTitle, 
            bool bDrawTime,
            bool bDrawSpeed,
            string title, 
            UInt64 fileTime,
            float speed
            );

        /// <summary>
        /// Takes only the instance pointer and returns nothing.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerCallbackScreenshotCompletion", CallingConvention = CallingConvention.StdCall)]
        public static extern void DActionPlayerCallbackScreenshotCompletion(IntPtr playerPtr);

        /// <summary>
        /// The capability result is returned as a raw UInt32 rather than a bool.
        /// </summary>
        [DllImport("TorraRelPlayer.dll", EntryPoint = "TorraRelPlayerCheckEncodingCapability", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DActionPlayerCheckEncodingCapability(IntPtr playerPtr);
    }
}
