using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common;
using Xunit;

namespace Enterprise.Tests.Server
{
    /// <summary>
    /// Starts the server stand-in (Server.exe, built beside the tests) under Mono on a free loopback port,
    /// over the MariaDB that stubs/Server/db.sh prepared, and gives a client logged in as the administrator.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string AdminSecret = "21116c86a1014b6bfdd29734201ca434"; // md5("admin")

        private readonly Process process;

        public string URL { get; }

        public ServerFixture()
        {
            // Port 0 makes the system choose a free loopback port. It is released so Server.exe
            // can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            URL = "http://127.0.0.1:" + port + "/";
            process = Process.Start(new ProcessStartInfo("mono", "Server.exe " + port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading the first line waits until the server is listening, so no test connects too
            // early.
            process.StandardOutput.ReadLine(); // "listening on ..."
        }

        /// <summary>
        /// Passing another secret gives a client whose calls are refused.
        /// </summary>
        public DataClient Client(string key = "admin", string secret = AdminSecret)
        {
            return new DataClient { URL = URL, Key = key, Secret = secret, Timeout = 30000 };
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// Every class in the "Server" collection shares one server and runs one after another.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
