using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Services.Services;

// The tests that point DashboardService's static address at a server of their own run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// The service tests share static addresses.
    /// </summary>
    [CollectionDefinition("Services", DisableParallelization = true)]
    public class ServicesCollection
    {
    }

    /// <summary>
    /// stubs/DashboardServer on a free port, and a DashboardService pointed at it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly DashboardServer.Server _server = new DashboardServer.Server();

        public StandInServer()
        {
            var port = LocalListener.FreePort();
            _server.Start(port);
            DashboardService.ServerAddress = $"http://127.0.0.1:{port}/";
            Service = new DashboardService();
        }

        public DashboardService Service { get; }

        /// <summary>
        /// The service as a linked screen's own copy of IDashboardService, each call handed on to it.
        /// </summary>
        public T As<T>() where T : class
        {
            var proxy = DispatchProxy.Create<T, Forwarder>();
            ((Forwarder)(object)proxy).Target = Service;
            return proxy;
        }

        public void Dispose()
        {
            _server.Stop();
            DashboardService.ServerAddress = null;
        }

        public class Forwarder : DispatchProxy
        {
            public DashboardService Target;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var method = typeof(DashboardService).GetMethod(targetMethod.Name, targetMethod.GetParameters().Select(p => p.ParameterType).ToArray());
                try
                {
                    return method.Invoke(Target, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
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
