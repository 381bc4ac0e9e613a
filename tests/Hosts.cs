using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BELLETO.Tests
{
    /// <summary>
    /// The stand-in hosts the tests start on 127.0.0.1 (stubs/: the decoders' stand-ins), each in a
    /// folder of its own, ended when the test ends.
    /// </summary>
    internal sealed class Hosts : IDisposable
    {
        private readonly List<Process> _processes = new List<Process>();
        private readonly List<Process> _stopOnInput = new List<Process>();

        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hosts-" + Guid.NewGuid().ToString("N"))).FullName;

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts a program and waits until it prints a line holding <paramref name="ready"/>. At the end
        /// a program that stops when its input closes is left to stop, any other is ended.
        /// </summary>
        public Process Start(string file, string arguments, string ready, bool stopsWhenInputCloses = false)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false, WorkingDirectory = Dir,
                RedirectStandardInput = true, RedirectStandardOutput = true
            });
            _processes.Add(process);
            if (stopsWhenInputCloses) _stopOnInput.Add(process);
            var readyTask = System.Threading.Tasks.Task.Run(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    if (line.Contains(ready)) return true;
                return false;
            });
            if (ready != null && (!readyTask.Wait(20000) || !readyTask.Result))
                throw new InvalidOperationException(file + " " + arguments + " did not start");
            System.Threading.Tasks.Task.Run(() => { readyTask.Wait(); process.StandardOutput.ReadToEnd(); });
            return process;
        }

        /// <summary>Waits until a condition holds (hosts take commands on their own threads).</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        public void Dispose()
        {
            foreach (var process in _processes)
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(_stopOnInput.Contains(process) ? 5000 : 0)) process.Kill();
                process.WaitForExit();
                process.Dispose();
            }
            Directory.Delete(Dir, true);
        }
    }
}
