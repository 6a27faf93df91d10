/*
 * Posts tracker data as form-encoded HTTP requests with HttpWebRequest and reports the outcome
 * through a callback that receives an exception and the response text. The public PostString and
 * PostPacket take the single or packet URL from Configuration and flatten the JSON with the
 * UrlHelpers extensions; both do nothing while Configuration is null. The private PostString
 * either writes and reads on the calling thread, or chains BeginGetRequestStream, WriteCallback
 * and ReadCallback, registering for each step a wait that aborts the request after
 * WebRequestTimeout. Errors are caught and reported with an empty string, and in async mode the
 * callback runs on a pool thread.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ValviNia.Analytics.Tracker
{
    public class WebRequest : IConfigurable
    {
        /// <summary>
        /// Configuration may be null here and set later through the property; posts made before
        /// then are skipped without calling back.
        /// </summary>
        public WebRequest(Configuration configuration = null)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; set; }

        /// <summary>
        /// Sends the whole tree flattened by ToQueryString to SingleUrl.
        /// </summary>
        public void PostString(JSONNode jsonObj, Action<Exception, string> callback)
        {
            if (Configuration != null)
            {
                PostString(Configuration.SingleUrl, jsonObj.ToQueryString(), callback);
            }
        }

        /// <summary>
        /// Sends only the base and packet nodes, as two JSON-text form fields, to PacketUrl.
        /// </summary>
        public void PostPacket(JSONNode jsonObj, Action<Exception, string> callback)
        {
            if (Configuration != null)
            {
                PostString(Configuration.PacketUrl, jsonObj.PacketObjectToForm(), callback);
            }
        }

        /// <summary>
        /// An exception thrown during setup, or in sync mode while sending or reading, lands in the
        /// catch and reaches the callback with an empty string.
        /// </summary>
        private void PostString(string url, string request, Action<Exception, string> callback)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest) System.Net.WebRequest.Create(url);

                var data = Encoding.UTF8.GetBytes(request);

                SetupWebRequestForRequest(webRequest, data);

                // Sync mode blocks the calling thread until the body is read; the Timeout set in
                // SetupWebRequestForRequest governs these calls.
                if (Configuration.UseSyncWebRequests)
                {
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    HttpWebResponse response = (HttpWebResponse) webRequest.GetResponse();
                    ReadFromStream(response, callback);
                }
                else
                {
                    // HttpWebRequest.Timeout does not apply to Begin/End calls. Registered waits
                    // abort the request instead: this one on the request-stream step, the one in
                    // WriteCallback on the response step.
                    var asyncResult = webRequest.BeginGetRequestStream((x) => { WriteCallback(x, data, callback); }, webRequest);
                    // executeOnlyOnce is true, so the wait fires once: when the stream step
                    // completes (timedOut false, nothing happens) or when WebRequestTimeout
                    // milliseconds pass first.
                    ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle,
                        (state, timedOut) => { TimeoutCallback(state, timedOut, callback); }, webRequest, Configuration.WebRequestTimeout, true);
                }
            }
            catch (Exception ex)
            {
                callback(ex, string.Empty);
            }
        }

        /// <summary>
        /// Only aborts the request; the pending End call then throws in WriteCallback or
        /// ReadCallback, and that method reports the error, so callback goes unused here.
        /// </summary>
        static void TimeoutCallback(object state, bool timedOut, Action<Exception, string> callback)
        {
            if (timedOut)
            {
                var request = state as HttpWebRequest;
                if (request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// Runs when the request-stream step completes: writes the body, then starts the response
        /// step with its own timeout wait. AsyncState is the HttpWebRequest passed to
        /// BeginGetRequestStream.
        /// </summary>
        void WriteCallback(IAsyncResult asyncResult, byte[] data, Action<Exception, string> callback)
        {
            try
            {
                var request = asyncResult.AsyncState as HttpWebRequest;
                using (var postStream = request.EndGetRequestStream(asyncResult))
                {
                    postStream.Write(data, 0, data.Length);
                }

                var asyncResponse = request.BeginGetResponse((x) => { ReadCallback(x, callback); }, request);
                ThreadPool.RegisterWaitForSingleObject(asyncResponse.AsyncWaitHandle,
                    (state, timedOut) => { TimeoutCallback(state, timedOut, callback); }, request, Configuration.WebRequestTimeout, true);
            }
            catch (Exception ex)
            {
                callback(ex, string.Empty);
            }
        }

        /// <summary>
        /// Ends the response step and hands the response to ReadFromStream; a request aborted by
        /// the timeout surfaces here as an exception from EndGetResponse.
        /// </summary>
        void ReadCallback(IAsyncResult asyncResult, Action<Exception, string> callback)
        {
            try
            {
                HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
                var response = request.EndGetResponse(asyncResult);
                ReadFromStream((HttpWebResponse) response, callback);
            }
            catch (Exception ex)
            {
                callback(ex, string.Empty);
            }
        }

        /// <summary>
        /// Reads the whole body as text and reports it with a null exception; StreamReader detects
        /// a byte order mark and otherwise reads UTF-8.
        /// </summary>
        void ReadFromStream(HttpWebResponse response, Action<Exception, string> callback)
        {
            using (var stream = new StreamReader(response.GetResponseStream()))
            {
                var result = stream.ReadToEnd();
                callback(null, result);
            }
        }

        /// <summary>
        /// ContentLength is taken from the same encoded array that is written later, so the
        /// declared and actual lengths agree; a null Proxy sends straight to the host.
        /// </summary>
        void SetupWebRequestForRequest(System.Net.WebRequest webRequest, byte[] data)
        {
            webRequest.Method = "POST";
            webRequest.ContentLength = data.Length;
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.Timeout = Configuration.WebRequestTimeout;
            webRequest.Proxy = null;
        }
    }
}
