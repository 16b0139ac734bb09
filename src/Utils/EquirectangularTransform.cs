/*
 * Converts one or more source videos into a single equirectangular MP4 through a native creator
 * object, running the blocking native call on a thread-pool task. ProcessFiles declines to start
 * while a run is active and stores the caller's callbacks. ProcessFilesAsync creates the native
 * creator under _lock, runs the conversion, and deletes the creator under the same lock before
 * reporting the HRESULT. Cancel also takes the lock and reaches the native creator only while it
 * exists. A shared instance is available through SharedInstance.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Threading;

namespace GartaVia.Utils
{
    internal class EquirectangularTransform
    {
        [DllImport("Equirectangular.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr F2EMP4CreatorCreate();
        /// <summary>
        /// Native code invokes this with the conversion progress. It is declared Cdecl, unlike the
        /// StdCall entry points.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void F2EMP4CreatorProgressCallback(double progress);
        /// <summary>
        /// Passes the paths as an array of wide-string pointers whose length comes from parameter
        /// index 2.
        /// </summary>
        [DllImport("Equirectangular.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int F2EMP4CreatorProcessFiles(IntPtr f2eMP4CreatorPtr, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] srcFilePaths, int srcFilePathCount, string dstFilePath,
        int cameraDirection, int outputWidth, int outputHeight,
        F2EMP4CreatorProgressCallback progressCallback);
        [DllImport("Equirectangular.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int F2EMP4CreatorCancel(IntPtr f2eMP4CreatorPtr);
        [DllImport("Equirectangular.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int F2EMP4CreatorDelete(IntPtr f2eMP4CreatorPtr);

        public delegate void OnProgressMethod(double progress);
        public delegate void OnCompleteMethod(int hresult);

        private Task _f2eReencodingTask;
        private object _lock = new object();
        private IntPtr _f2eMP4Creator = IntPtr.Zero;
        /// <summary>
        /// Set under _lock when a run starts and cleared after the native call returns.
        /// ProcessFiles and Cancel read it to decide whether a run is active.
        /// </summary>
        private bool _isProcessing = false;
        OnCompleteMethod _onComplete;
        OnProgressMethod _onProgress;
        /// <summary>
        /// Held in a field so the delegate passed to native code stays reachable for the whole run.
        /// </summary>
        F2EMP4CreatorProgressCallback _creatorProgressCallback;


        static EquirectangularTransform _sharedInstance = new EquirectangularTransform();
        public static EquirectangularTransform SharedInstance()
        {
            return _sharedInstance;
        }

        /// <summary>
        /// Deletes a creator that is still present if the object is finalized before a run has
        /// finished.
        /// </summary>
        ~EquirectangularTransform()
        {
            if (_f2eMP4Creator != IntPtr.Zero)
            {
                F2EMP4CreatorDelete(_f2eMP4Creator);
            }
        }

        /// <summary>
        /// Wraps the single path in a one-element array and passes it to ProcessFiles.
        /// </summary>
        public bool ProcessFile(string srcFilePath, string outFilePath, int cameraDirection, int outputWidth, int outputHeight, OnProgressMethod onProgress, OnCompleteMethod onComplete)
        {
            string[] srcFilePaths = { srcFilePath };
            return ProcessFiles(srcFilePaths, outFilePath, cameraDirection, outputWidth, outputHeight, onProgress, onComplete);
        }

        /// <summary>
        /// Returns false, leaving the stored callbacks as they are, while a run is active.
        /// Otherwise it returns true as soon as the task starts, before the conversion ends; the
        /// HRESULT arrives only through onComplete.
        /// </summary>
        public bool ProcessFiles(string[] srcFilePaths, string outFilePath, int cameraDirection, int outputWidth, int outputHeight, OnProgressMethod onProgress, OnCompleteMethod onComplete)
        {
            if (_isProcessing)
            {
                return false;
            }
            _onComplete = onComplete;
            _onProgress = onProgress;
            _creatorProgressCallback = new F2EMP4CreatorProgressCallback(CreatorProgressCallback);
            _f2eReencodingTask = ProcessFilesAsync(srcFilePaths, outFilePath, cameraDirection, outputWidth, outputHeight);
            return true;
        }

        public void Cancel()
        {
            Monitor.Enter(_lock);
            // The native cancel is called only while a creator exists and a run is marked active.
            // Its return value is ignored.
            if (_f2eMP4Creator != IntPtr.Zero && _isProcessing == true)
            {
                F2EMP4CreatorCancel(_f2eMP4Creator);
            }
            Monitor.Exit(_lock);
        }

        private Task ProcessFilesAsync(string[] srcFilePaths, string outFilePath, int cameraDirection, int outputWidth, int outputHeight)
        {
            Monitor.Enter(_lock);
            _isProcessing = true;
            _f2eMP4Creator = F2EMP4CreatorCreate();
            Monitor.Exit(_lock);
            return Task.Run(() =>
            {
                // The native call runs to completion or cancellation on the pool thread. Its
                // HRESULT goes to onComplete and is also the task's result.
                int hresult = F2EMP4CreatorProcessFiles(_f2eMP4Creator, srcFilePaths, srcFilePaths.Length, outFilePath,
                    cameraDirection, outputWidth, outputHeight,
                    _creatorProgressCallback);
                Monitor.Enter(_lock);
                _isProcessing = false;
                F2EMP4CreatorDelete(_f2eMP4Creator);
                _f2eMP4Creator = IntPtr.Zero;
                Monitor.Exit(_lock);
                // Runs on a thread-pool thread, not the UI thread. The field is cleared first, so a
                // job that onComplete starts keeps its own callback.
                OnCompleteMethod onComplete = _onComplete;
                _onComplete = null;
                onComplete(hresult);
                return hresult;
            });
        }

        private void CreatorProgressCallback(double progress)
        {
            // Runs on whichever thread the native code calls from. Nothing here moves the call to
            // the UI thread.
            _onProgress(progress);
        }
    }
}
