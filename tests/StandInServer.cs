/*
 * Starts servers.dll with dotnet on a free loopback port and a data directory, and gathers its
 * standard output lines in Lines. The constructor blocks until a line starting with "listening"
 * appears or 30 seconds pass. Dispose kills the process, so tests wrap the server in using and
 * point their static URLs at Port only inside that block.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>The stand-in services (stubs/servers) on a free port of 127.0.0.1, with the lines they print.</summary>
    public sealed class StandInServer : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so Port is ready to go into the
        /// process arguments.
        /// </summary>
        public readonly int Port = FreePort();
        /// <summary>
        /// Output events arrive on another thread while the constructor polls, hence a concurrent
        /// queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        readonly Process server;

        public StandInServer() : this(Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N")))
        {
        }

        internal StandInServer(string dataDir)
        {
            // tests/bin/<configuration>/net48 -> stubs/servers/bin/<configuration>/net10.0
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            // The configuration name is the parent folder of bin: .../tests/bin/Debug/net48 gives
            // Debug, and four levels up from net48 is the folder that holds stubs.
            string dll = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/servers/bin", Path.GetFileName(Path.GetDirectoryName(bin)), "net10.0/servers.dll"));
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {Port} \"{dataDir}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // The handler is attached before BeginOutputReadLine, so no line is missed; null Data
            // only marks the end of the stream.
            server.OutputDataReceived += (s, e) => { if (e.Data != null) Lines.Enqueue(e.Data); };
            server.BeginOutputReadLine();
            if (!SpinWait.SpinUntil(() => Lines.Any(l => l.StartsWith("listening")), 30000))
                throw new Exception("stand-in did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released for the
            // server to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill ends the process at once, and Dispose then releases the process handle.
            server.Kill();
            server.Dispose();
        }
    }
}
