using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// The service tests share static addresses, so they run one at a time.
    /// </summary>
    [CollectionDefinition("Services", DisableParallelization = true)]
    public class ServicesCollection
    {
    }

    /// <summary>
    /// A DashboardService pointed at stubs/DashboardServer, started for each test on a free port.
    /// </summary>
    public abstract class StandInServerTests : IDisposable
    {
        private readonly DashboardServer.Server _server = new DashboardServer.Server();
        protected readonly ZalroDex.Services.Services.DashboardService _service;

        protected StandInServerTests()
        {
            var port = LocalListener.FreePort();
            _server.Start(port);
            ZalroDex.Services.Services.DashboardService.ServerAddress = $"http://127.0.0.1:{port}/";
            _service = new ZalroDex.Services.Services.DashboardService();
        }

        public void Dispose()
        {
            _server.Stop();
            ZalroDex.Services.Services.DashboardService.ServerAddress = null;
        }
    }

    /// <summary>
    /// A request as a LocalListener received it.
    /// </summary>
    public record Request(string Method, string Url, NameValueCollection Headers, string Body);

    /// <summary>
    /// An HTTP listener on 127.0.0.1 (free port) that answers each request with answer(path and query)
    /// and the status in Status, and keeps every request.
    /// </summary>
    public sealed class LocalListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, string> _answer;
        private readonly List<Request> _requests = new List<Request>();

        public LocalListener(Func<string, string> answer)
        {
            _answer = answer;
            Port = FreePort();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Listen);
        }

        public int Port { get; }

        public string Address => $"http://127.0.0.1:{Port}/";

        public int Status { get; set; } = 200;

        public List<Request> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToList();
                }
            }
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Waits up to ten seconds for the condition, then asserts it.
        /// </summary>
        public static async Task Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        private async Task Listen()
        {
            while (true)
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
                var request = context.Request;
                var body = new StreamReader(request.InputStream).ReadToEnd();
                lock (_requests)
                {
                    _requests.Add(new Request(request.HttpMethod, request.RawUrl, request.Headers, body));
                }
                var bytes = Encoding.UTF8.GetBytes(_answer(request.RawUrl) ?? "");
                context.Response.StatusCode = Status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
