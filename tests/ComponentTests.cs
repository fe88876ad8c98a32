/*
 * Drives the component against a local HttpListener and checks the requests it sends, how often it
 * raises UpdateCommandIsProcessed, and what reaches standard error. xUnit builds a fresh instance
 * per test, so the port, the signal counter, the seen text and the captured log all start empty.
 * Serve starts the listener before it calls InitializeSettings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CyneNix
{
    public class ComponentTests
    {
        private readonly StringWriter log = new StringWriter();
        private readonly FenlatixOnCueSSComponent component = new FenlatixOnCueSSComponent();
        private readonly int port;
        private int signals;
        private string seen = "";

        public ComponentTests()
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped so that
            // Serve's listener can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            component.UpdateCommandIsProcessed = () => signals++;
            // The stub ErrorLog writes to Console.Error, so the component's logged errors collect
            // in log.
            Console.SetError(log);
        }

        // The first request gets code, redirecting to /ok; later ones get 200.
        private void Serve(int code)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    // Only the first request, while seen is still empty, gets the code under test.
                    // Later requests get 200.
                    context.Response.StatusCode = seen == "" ? code : 200;
                    seen += context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Request.Headers["Authorization"];
                    // The redirect target is set on every response. The stub client does not
                    // follow redirects, so a 302 ends as one request.
                    context.Response.RedirectLocation = "/ok";
                    context.Response.Close();
                }
            });
            component.InitializeSettings("127.0.0.1", port, "admin", "sécret");
        }

        [Fact]
        public void SendsCommandAsAuthenticatedGetAndSignalsOnce()
        {
            // This command comes before any settings. The assertion on seen shows it is never
            // sent.
            component.AddCommand("early");
            Serve(200);
            component.AddCommand("record");

            string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:sécret"));
            // The non-ASCII password is encoded as UTF-8 before Base64, which matches the
            // Authorization header the component sent.
            Assert.Equal("GET /dvrcontrol.cgi?code=record Basic " + token, seen);
            Assert.Equal(1, signals);
            Assert.Equal("", log.ToString());
        }

        [Theory]
        [InlineData(204, 1)]
        [InlineData(401, 0)]
        [InlineData(302, 0)]
        public void SignalsOnlyOn200Or204AndLogsAnyOtherCode(int code, int expected)
        {
            Serve(code);
            component.AddCommand("stop");

            Assert.Equal(expected, signals);
            // The code appears in the log exactly when no signal is expected, as with 401 and 302.
            Assert.Equal(expected == 0, log.ToString().Contains("code: " + code));
        }

        [Fact]
        public void UnreachableRecorderIsLoggedWithoutThrowingOrSignalling()
        {
            // No listener is started here, so the connection to the port fails.
            component.InitializeSettings("127.0.0.1", port, "admin", "secret");
            component.AddCommand("stop");

            Assert.Equal(0, signals);
            Assert.Contains("Exception occured", log.ToString());
        }
    }
}
