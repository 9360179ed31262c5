// Stand-in for the product's dashboard backend (see Server.cs for its rules).
// Usage: dotnet DashboardServer.dll PORT   (serves http://127.0.0.1:PORT/ until Ctrl+C)
using System;
using System.Threading;

namespace DashboardServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("Usage: DashboardServer PORT");
                return 1;
            }
            var server = new Server();
            server.Start(port);
            Console.WriteLine($"Dashboard stand-in listening on http://127.0.0.1:{port}/ (Ctrl+C stops it)");
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
            server.Stop();
            return 0;
        }
    }
}
