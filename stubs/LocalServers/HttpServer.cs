// Part of LocalServers: a small HTTP server on 127.0.0.1 that hands each request to its subclass.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace LocalServers
{
    public abstract class HttpServer : ILocalServer
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Port 0 takes a free port.</summary>
        protected HttpServer(string name, int port)
        {
            Name = name;
            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
        }

        public string Name { get; private set; }
        public int Port { get; private set; }
        public virtual string Address { get { return string.Format("http://127.0.0.1:{0}", Port); } }

        public virtual void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public virtual void Dispose()
        {
            _listener.Close();
        }

        /// <summary>Answers one request; the subclass sets the status and writes the reply.</summary>
        protected abstract void Handle(HttpListenerContext context);

        protected static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        protected static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        protected static void Reply(HttpListenerResponse response, int status, string contentType, string body)
        {
            Reply(response, status, contentType, Encoding.UTF8.GetBytes(body ?? string.Empty));
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", Name, ex);
                try { Reply(context.Response, 500, "text/plain", ex.Message); } catch (Exception) { }
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
