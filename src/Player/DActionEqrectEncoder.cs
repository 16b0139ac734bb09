/*
 * Drives an equirectangular export that runs in native player code and passes its progress and
 * outcome to a DActionEncoderCallback. Start gives the native layer two managed delegates. After
 * each status, StatusCallback resumes the export on the dispatcher thread and, on a final status,
 * reports the result. The final status and Cancel both restore the player's render settings.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Linq;

namespace GartaVia.Player
{
    public abstract class DActionEncoder
    {
        public abstract int Start(DispatcherObject dispatcherObject, DActionEncoderCallback callback, string[] inFilePaths, string outFilePath, int gamma, bool flip, uint frameWidth, uint frameHeight);
        public abstract bool Cancel();
    }


    internal class DActionEqrectEncoder : DActionEncoder
    {

        private IntPtr _playerPtr = IntPtr.Zero;
        private DActionPlayer _player = null;
        private DispatcherObject _targetObject = null;

        private DActionEncoderCallback _callback;
        /// <summary>
        /// Both delegates are kept in fields so they stay reachable while native code holds
        /// function pointers to them. Each Start call replaces them.
        /// </summary>
        private PlayerNative.DActionCallbackEqrectExportProgress _progressCallback;
        private PlayerNative.DActionCallbackEqrectExportStatus _statusCallback;

        public DActionEqrectEncoder(IntPtr playerPtr, DActionPlayer player)
        {
            _playerPtr = playerPtr;
            _player = player;
        }

        public override int Start(DispatcherObject dispatcherObject, DActionEncoderCallback callback, string[] filePaths, string outFilePath, int gamma, bool flip, uint frameWidth, uint frameHeight)
        {
            _targetObject = dispatcherObject;
            _callback = callback;
            _statusCallback = new PlayerNative.DActionCallbackEqrectExportStatus(StatusCallback);
            _progressCallback = new PlayerNative.DActionCallbackEqrectExportProgress(ProgressCallback);

            // Returns the native status code unchanged. Callers compare it with PlayerNative.S_OK.
            return PlayerNative.DActionPlayerStartEquirectangularExport(_playerPtr, filePaths, filePaths.Count(), outFilePath, frameWidth, frameHeight, gamma, flip, _statusCallback, _progressCallback);
        }

        public override bool Cancel()
        {
            int result = PlayerNative.DActionPlayerCancelEquirectangularExport(_playerPtr);
            _player.restoreRenderSettings();
            // Render settings are restored even when the native cancel fails. Only an S_OK result
            // counts as success.
            return (result == PlayerNative.S_OK);
        }

        private void ProgressCallback(float progress, IntPtr userData)
        {
            // Forwarded on the thread the native code calls from. Unlike StatusCallback, nothing
            // is sent through the dispatcher here.
            _callback.DActionEncoderCallbackProgress(this, progress);
        }

        private void StatusCallback(uint status, string outputFilePath, IntPtr userData)
        {
            // Every status, final or not, asynchronously queues a continue request on the
            // dispatcher of the object passed to Start, so the native export resumes from that
            // thread rather than from inside this callback.
            _targetObject.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    PlayerNative.DActionPlayerContinueEquirectangularExport(_playerPtr);
                })
            );
            // Status 0 reports success and 1 reports failure. Any other value only continues the
            // export.
            if (status == 0u ||
                status == 1u)
            {
                bool success = (status == 0u);
                _callback.DActionEncoderCallbackResult(this, success);
                _player.restoreRenderSettings();
            }
        }

    }
}
