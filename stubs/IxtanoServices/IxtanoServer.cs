// Stand-in for the Ixtano menu and organization services: an HTTP server on 127.0.0.1 that answers
// GET /api/v1/products and GET /api/v1/organizations with the JSON files it is given, and 401 when
// the Authorization header is not "Bearer <token>" for that service's token.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Ixtano.Services
{
    public sealed class IxtanoServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _productsFile;
        private readonly string _organizationsFile;
        private readonly string _menuToken;
        private readonly string _organizationToken;

        public IxtanoServer(int port, string productsFile, string organizationsFile, string menuToken, string organizationToken)
        {
            _productsFile = productsFile;
            _organizationsFile = organizationsFile;
            _menuToken = menuToken;
            _organizationToken = organizationToken;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                Answer(context.Request, context.Response);
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var (file, token) = request.Url.AbsolutePath == "/api/v1/products" ? (_productsFile, _menuToken)
                : request.Url.AbsolutePath == "/api/v1/organizations" ? (_organizationsFile, _organizationToken)
                : (null, null);
            if (file == null || request.HttpMethod != "GET")
                response.StatusCode = 404;
            else if (request.Headers["Authorization"] != "Bearer " + token)
                response.StatusCode = 401;
            else
            {
                var body = File.ReadAllBytes(file);
                response.ContentType = "application/json; charset=utf-8";
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public static class Program
    {
        /// <summary>
        /// Arguments: port, products file, organizations file, menu token, organization token.
        /// </summary>
        public static void Main(string[] args)
        {
            using (new IxtanoServer(int.Parse(args[0]), args[1], args[2], args[3], args[4]))
            {
                Console.WriteLine($"Ixtano services stand-in listening on http://127.0.0.1:{args[0]}/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
