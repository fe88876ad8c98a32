// Stand-in for the recorder's HTTP control interface: on 127.0.0.1 at the given port, it answers
// GET /dvrcontrol.cgi with 200 for Basic "user:password" and 401 for anything else.
using System;
using System.Net;
using System.Text;

namespace Recorder
{
    class Program
    {
        static void Main(string[] args)
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/dvrcontrol.cgi/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.StatusCode = context.Request.Headers["Authorization"] == expected ? 200 : 401;
                Console.WriteLine(context.Request.QueryString["code"] + " " + context.Response.StatusCode);
                context.Response.Close();
            }
        }
    }
}
