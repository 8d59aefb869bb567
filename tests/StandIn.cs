using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evvinor.AuthServer.Application;
using Evvinor.AuthServer.Application.Models;
using Evvinor.Primitives.Security.Credentials;
using Xunit;

// The tests point the library at a stand-in through one process-wide setting, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvinor.AuthServer.Tests
{
    /// <summary>
    /// Starts the stand-in of stubs/AuthServerStub in this process and points the library at it.
    /// </summary>
    internal static class StandIn
    {
        private static readonly Lazy<string> shared = new Lazy<string>(() => Start());

        /// <summary>
        /// Starts a stand-in on a free port of 127.0.0.1 with the given settings and returns its API base.
        /// </summary>
        public static string Start(params string[] settings)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string[] args = [.. settings, "--urls", $"http://127.0.0.1:{port}"];
            var entryPoint = Assembly.Load("AuthServerStub").EntryPoint;
            new Thread(() => entryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();

            for (var tries = 0; ; tries++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return $"http://127.0.0.1:{port}/erp/api/v1.0/";
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Points the library at the stand-in shared by the whole run.
        /// </summary>
        public static void UseShared() => Environment.SetEnvironmentVariable("EVVINOR_AUTHSERVER_URL", shared.Value);

        /// <summary>
        /// An ApplicationService signed in as the stand-in's default user.
        /// </summary>
        public static ApplicationService Applications(string password = "admin") =>
            new ApplicationService(new UsernameAndPassword { Username = "admin", Password = password });

        /// <summary>
        /// Adds an application with a new Nome and returns it as stored.
        /// </summary>
        public static Task<ApplicationObject> AddAsync() =>
            Applications().AddAsync(new ApplicationObject { Nome = Guid.NewGuid().ToString() });
    }
}
