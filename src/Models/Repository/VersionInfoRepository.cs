/*
 * Provides one shared instance that fetches version info through WebApi and keeps the first
 * successful response. Later calls return that stored response without a request. A failed
 * response is not stored, so the next call tries again. Cancel cancels the token of the request in
 * progress, if there is one.
 */
using GartaVia.Common;
using GartaVia.Models.Connection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaVia.Models.Repository
{
    class VersionInfoRepository
    {
        static VersionInfoRepository instance = new VersionInfoRepository();

        WebApiResponse storedResponse;

        CancellationTokenSource _cts;

        public static VersionInfoRepository SharedInstance()
        {
            return instance;
        }

        private VersionInfoRepository() { }

        public async Task<WebApiResponse> GetVersionInfo(Action OnStartRequest = null, Action OnCompleteRequest = null)
        {
            // Once a successful response is stored, the callbacks are not invoked and no request
            // is made.
            if (this.storedResponse != null)
                return this.storedResponse;

            OnStartRequest?.Invoke();

            this._cts = new CancellationTokenSource();

            var response = await WebApi.GetVersionInfo(this._cts.Token);

            if (response.IsSuccess)
                this.storedResponse = response;

            OnCompleteRequest?.Invoke();

            // The source is cleared after completion, so a later Cancel call does nothing.
            this._cts = null;

            return response;
        }

        public void Cancel()
        {
            // Without a request in progress, _cts is null and this method has no effect.
            if (this._cts != null)
            {
                try
                {
                    this._cts.Cancel();
                }
                catch(AggregateException)
                {

                }
            }
        }
    }
}
