// Plain stand-in for the licence server (the far end of MellaVex.ServiceGGServerClient): it
// listens on this machine and refuses every LicenseRequest with a SOAP fault. Nothing it answers
// confirms a licence.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    /// <summary>
    /// Answers every request to its address with HTTP 500 and a SOAP 1.1 fault "licence refused".
    /// </summary>
    public class RefusingLicenceServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;
        public int RequestCount { get; private set; }

        /// <summary>address is the service address, e.g. http://127.0.0.1:8731/ServiceGGServer</summary>
        public RefusingLicenceServer(string address)
        {
            listener.Prefixes.Add(address.EndsWith("/") ? address : address + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    reader.ReadToEnd();
                RequestCount++;
                byte[] body = Encoding.UTF8.GetBytes(
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>" +
                    "<faultcode>s:Client</faultcode><faultstring xml:lang=\"en\">Licence request refused</faultstring>" +
                    "</s:Fault></s:Body></s:Envelope>");
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Runs the stand-in at the address given as the first argument (default
        /// http://127.0.0.1:8731/ServiceGGServer) until Enter is pressed or input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/ServiceGGServer";
            using (RefusingLicenceServer server = new RefusingLicenceServer(address))
            {
                server.Start();
                Console.WriteLine("Licence server stand-in refusing every request at " + address);
                Console.ReadLine();
            }
        }
    }
}
