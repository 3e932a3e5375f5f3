/*
 * Opens update files relative to a base address with WebClient, with caching off and no
 * credentials. LoadFileAsync reports through two callbacks: the opened stream goes to the result
 * callback on a delegate's asynchronous call, and failures go to the error callback. BeginOpenFile
 * and EndOpenFile wrap a blocking open in the delegate Begin/End pattern.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.Remoting.Messaging;

namespace Jalmenex.Updater {
    public sealed partial class LoaderOfUpdates {
        public static void LoadFileAsync(String baseAddress, String address,
            Action<Stream> callbackResult, Action<Exception> callbackError) {
            if (callbackResult == null)
                throw new ArgumentNullException("callbackResult");
            if (callbackError == null)
                throw new ArgumentNullException("callbackError");

            using (WebClient wc = new WebClient()) {
                wc.Proxy = WebRequest.DefaultWebProxy;
                wc.UseDefaultCredentials = false;
                wc.BaseAddress = baseAddress;
                wc.Credentials = null;
                wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                wc.OpenReadCompleted += delegate(Object sender, OpenReadCompletedEventArgs e) {
                    // A cancelled read calls neither callback.
                    if (e.Cancelled)
                        return;
                    if (e.Error != null) {
                        // The underlying error is kept as the inner exception of a WebException
                        // that carries a resource message.
                        callbackError(new WebException(Properties.Resources.String1, e.Error));
                    }
                    else if (e.Result != null) {
                        // The stream is handed on asynchronously; once the result callback
                        // finishes, an exception it threw goes to the error callback, and the
                        // stream is disposed either way.
                        callbackResult.BeginInvoke(e.Result, delegate(IAsyncResult ar) {
                            try {
                                callbackResult.EndInvoke(ar);
                            }
                            catch (Exception ex) {
                                callbackError(ex);
                            }
                            finally {
                                e.Result.Dispose();
                            }
                        }, null);
                    }
                };
                wc.OpenReadAsync(new Uri(address, UriKind.Relative));
            }
        }

        /// <exception cref="WebException">
        /// WebException.InnerException == IOException при записи в поток.
        /// </exception>
        public IAsyncResult BeginOpenFile(String address, AsyncCallback callback, Object state) {
            Func<Stream> func =
                delegate {
                    using (WebClient wc = new WebClient()) {
                        wc.Proxy = WebRequest.DefaultWebProxy;
                        wc.UseDefaultCredentials = false;
                        wc.BaseAddress = _baseAddress;
                        wc.Credentials = null;
                        wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

                        return wc.OpenRead(new Uri(address, UriKind.Relative));
                    }
                };
            return func.BeginInvoke(callback, state);
        }

        public Stream EndOpenFile(IAsyncResult ar) {
            // Recovers the Func<Stream> that BeginOpenFile invoked from the AsyncResult, so ar
            // must come from BeginOpenFile; EndInvoke then returns the stream or rethrows the
            // exception from the open.
            return ((Func<Stream>) ((AsyncResult) ar).AsyncDelegate).EndInvoke(ar);
        }
    }
}
