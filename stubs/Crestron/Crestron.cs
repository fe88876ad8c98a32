// Stand-in for the Crestron SIMPL# SDK, which no registry serves: only the members that
// FenlatixOnCueSSComponent calls. Requests are sent for real through System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace Crestron.SimplSharp
{
    /// <summary>
    /// Always sends GET and ignores request.RequestType, unlike the Crestron client, which sends
    /// the method the request names.
    /// </summary>
    public class CCriticalSection
    {
        private readonly object gate = new object();

        public void Enter()
        {
            Monitor.Enter(gate);
        }

        public void Leave()
        {
            Monitor.Exit(gate);
        }
    }

    public static class ErrorLog
    {
        /// <summary>
        /// Writes to standard error in this stub, unlike Crestron, which records the message in the
        /// controller's error log.
        /// </summary>
        public static void Error(string message, Exception e = null)
        {
            Console.Error.WriteLine("Error: " + message + (e == null ? "" : ": " + e.Message));
        }
    }
}

namespace Crestron.SimplSharp.Net.Http
{
    public enum RequestType
    {
        Get
    }

    public class UrlParser
    {
        internal Uri Target;

        public void Parse(string url)
        {
            Target = new Uri(url);
        }
    }

    public class HttpHeaders : Dictionary<string, string>
    {
        public void SetHeaderValue(string name, string value)
        {
            this[name] = value;
        }
    }

    public class HttpClientRequest
    {
        public UrlParser Url { get; } = new UrlParser();
        public HttpHeaders Header { get; } = new HttpHeaders();
        public RequestType RequestType { get; set; }
    }

    public class HttpClientResponse
    {
        public int Code { get; internal set; }
    }

    public class HttpClient
    {
        private readonly System.Net.Http.HttpClient http =
            new System.Net.Http.HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public bool KeepAlive { get; set; }
        public int Port { get; set; }

        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            UriBuilder target = new UriBuilder(request.Url.Target) { Port = Port };
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, target.Uri);
            foreach (KeyValuePair<string, string> header in request.Header)
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            message.Headers.ConnectionClose = !KeepAlive;
            using (HttpResponseMessage answer = http.Send(message))
                return new HttpClientResponse { Code = (int)answer.StatusCode };
        }
    }
}
