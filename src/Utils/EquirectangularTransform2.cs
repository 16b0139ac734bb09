using System.Windows.Threading;
using GartaVia.Player;

namespace GartaVia.Utils
{
    /// <summary>
    /// Adapts DActionEncoderCallback to the progress and completion delegates, through a shared
    /// instance.
    /// </summary>
    internal class EquirectangularTransform2 : DActionEncoderCallback
    {
        public delegate void OnProgressMethod(float progress);
        public delegate void OnCompleteMethod(bool success);

        /// <summary>
        /// Media Foundation HRESULT as a signed int, mapped to ErrorInfo.InvalidType.
        /// </summary>
        private const int MF_E_INVALIDMEDIATYPE = -1072875852;

        OnCompleteMethod _onComplete;
        OnProgressMethod _onProgress;
        DActionEncoder _eqrectEncoder;



        public enum ErrorInfo
        {
            NoError = -1,
            Unknown = 0,
            InvalidType = 1

        }

        static EquirectangularTransform2 _sharedInstance = new EquirectangularTransform2();
        public static EquirectangularTransform2 SharedInstance()
        {
            return _sharedInstance;
        }

        /// <summary>
        /// Each call creates a new encoder and replaces the stored callbacks. Camera direction 0 is
        /// passed as flip = true.
        /// </summary>
        public bool ProcessFiles(DispatcherObject dispatcherObject, string[] srcFilePaths, string outFilePath, int gamma, int cameraDirection, int outputWidth, int outputHeight, OnProgressMethod onProgress, OnCompleteMethod onComplete, out ErrorInfo errorInfo)
        {
            _onComplete = onComplete;
            _onProgress = onProgress;

            DActionPlayer player = DActionPlayer.SharedInstance();
            _eqrectEncoder = player.CreateEquirectangularEncoder();
            int result = _eqrectEncoder.Start(dispatcherObject, this, srcFilePaths, outFilePath, gamma, cameraDirection == 0, (uint)outputWidth, (uint)outputHeight);

            if (result == PlayerNative.S_OK)
            {
                errorInfo = ErrorInfo.NoError;
            }
            else if (result == MF_E_INVALIDMEDIATYPE)
            {
                errorInfo = ErrorInfo.InvalidType;
            }
            else
            {
                errorInfo = ErrorInfo.Unknown;
            }

            return (result == PlayerNative.S_OK);
        }

        /// <summary>
        /// Does nothing once the result has arrived, since the encoder is cleared then (the upload
        /// dialog's cancel comes here during the upload too).
        /// </summary>
        public void Cancel()
        {
            _eqrectEncoder?.Cancel();
        }

        public void DActionEncoderCallbackProgress(DActionEncoder encoder, float progress)
        {
            _onProgress(progress);
        }

        /// <summary>
        /// The encoder is dropped only after the caller has been told the result, and only if the
        /// caller has not started another job meanwhile.
        /// </summary>
        public void DActionEncoderCallbackResult(DActionEncoder encoder, bool success)
        {
            _onComplete(success);
            if (_eqrectEncoder == encoder)
            {
                _eqrectEncoder = null;
            }
        }
    }
}
