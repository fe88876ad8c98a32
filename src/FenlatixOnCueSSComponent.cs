/*
 * Sends commands to a recorder over HTTP GET, using Basic authentication built from the configured
 * user and password. InitializeSettings must run first; until then AddCommand drops every command.
 * SendCommand allows one request at a time through a critical section and waits for each reply. It
 * raises UpdateCommandIsProcessed only on a 200 or 204 reply, and logs other codes, null responses
 * and exceptions.
 */
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Http;
using System;
using System.Text;

namespace CyneNix
{
    public class FenlatixOnCueSSComponent
    {
        private HttpClient client;
        /// <summary>
        /// Held for the whole of each SendCommand, so concurrent callers send one request at a time
        /// on the shared client.
        /// </summary>
        private CCriticalSection sendLock;
        private string _username;
        private string _password;
        private int _port;
        private string _address;
        private bool isInitialized;
        /// <summary>
        /// Base64 of "user:password", computed once in InitializeSettings and reused in every
        /// Authorization header.
        /// </summary>
        private string credentials;

        /// <summary>
        /// Raised on the sending thread after a 200 or 204 reply; if it is null, success goes
        /// unsignalled.
        /// </summary>
        public DelegateNoParameters UpdateCommandIsProcessed { get; set; }

        public FenlatixOnCueSSComponent()
        {
            client = new HttpClient();
            sendLock = new CCriticalSection();
            isInitialized = false;
        }

        public void InitializeSettings(string address, int port, string user, string password)
        {
            _address = address;
            _port = port;

            byte[] toEncodeAsBytes = Encoding.UTF8.GetBytes(user + ":" + password);
            credentials = Convert.ToBase64String(toEncodeAsBytes);

            _username = user;
            _password = password;
            client.KeepAlive = false;
            client.Port = port;

            // Set last, so AddCommand sends only once the address, port and credentials are in
            // place.
            isInitialized = true;
        }

        public void AddCommand(string cmd)
        {
            if (isInitialized)
                SendCommand(cmd);
        }
       
        internal  void SendCommand(string cmd)
        {
            try
            {
                // Entered inside try so that finally releases it even if building or dispatching
                // the request throws.
                sendLock.Enter();
                
                HttpClientRequest req = new HttpClientRequest();

                string url = "http://" + _address + ":" + _port + "/dvrcontrol.cgi?code=" + cmd;
                req.Url.Parse(url);
                req.Header.SetHeaderValue("Authorization", "Basic " + credentials);
                req.Header.SetHeaderValue("Accept", "text/html");
                req.Header.SetHeaderValue("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/45.0.2454.93 Safari/537.36");
                req.RequestType = RequestType.Get;

                // Dispatch waits for the reply, so the caller returns only after the request
                // completes.
                HttpClientResponse response = client.Dispatch(req);
                if (response != null)
                {
                    if (response.Code == 200 || response.Code == 204)
                    {
                        if (UpdateCommandIsProcessed != null)
                            UpdateCommandIsProcessed();
                    }
                    else
                    {
                        ErrorLog.Error("Received error response code: " + response.Code);
                    }
                }
                else
                {
                    ErrorLog.Error("Received null response");
                }
            }
            catch (Exception e)
            {
                ErrorLog.Error("Exception occured while communicating with Fenlatix OnCue", e);
            }
            finally
            {
                sendLock.Leave();
            }
        }     
    }
}
