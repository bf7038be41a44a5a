/*
 * Runs a small HTTP server on the loopback address for the viewer tests, answering each request
 * with bytes registered through Serve, or with a 404, and counting requests per path. Construction
 * only picks the port and prefix; nothing answers until Start launches the background listening
 * thread, so a test can hand out Url before the server is up. The documents lock guards both
 * dictionaries, which Serve, Requests and the listening thread share.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SellaTix.Tests
{
    /// <summary>Serves documents on 127.0.0.1 and counts the requests for each path.</summary>
    public class DocServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> documents = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, int> requests = new Dictionary<string, int>();

        /// <summary>
        /// Port 0 picks a free port at once, so Url is valid before Start.
        /// </summary>
        public DocServer(int port = 0)
        {
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add(Url("/"));
        }

        public int Port { get; private set; }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        public DocServer Serve(string path, byte[] content)
        {
            lock (documents)
            {
                documents[path] = content;
            }
            return this;
        }

        public DocServer Start()
        {
            // Until this runs nothing listens on the port, which the retry test relies on.
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
            return this;
        }

        public int Requests(string path)
        {
            lock (documents)
            {
                int count;
                return requests.TryGetValue(path, out count) ? count : 0;
            }
        }

        /// <summary>
        /// Binds port 0 so the operating system picks an unused loopback port, then releases it;
        /// the port is only known free at that moment, and a test uses it as an address where
        /// nothing listens.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose closes the listener, and returning then ends
                    // the thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The path without host or query is the key into both dictionaries.
                string path = context.Request.Url.AbsolutePath;
                byte[] content;
                lock (documents)
                {
                    int count;
                    // Every request is counted, those answered with 404 included.
                    requests.TryGetValue(path, out count);
                    requests[path] = count + 1;
                    documents.TryGetValue(path, out content);
                }
                if (content == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                // Closing the response sends it; with no content the 404 status goes out with an
                // empty body.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
