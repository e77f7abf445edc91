// Test helper: starts the app as the README's start command does (the LocalServers program, then the Host
// with the app) and types a command script into the Host, as a person's hand on the tablet.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NevoSmart.Tests
{
    public sealed class AppSession : IDisposable
    {
        // The two programs run from their own bin folders, as the README starts them: the tests' folder holds the DLLs of both.
        static readonly string ServersBin = ProgramBin("LocalServers"), HostBin = ProgramBin("Host");
        static readonly string BridgeIrLogFile = Path.Combine(ServersBin, "bridge-ir.log");
        readonly Process _servers;
        readonly long _bridgeIrLogStart;
        readonly System.Text.StringBuilder _serversOutput = new System.Text.StringBuilder();

        /// <summary>The app's data folder (configuration, settings), kept between the runs of one session.</summary>
        public readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "nevo-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>The companion service's IR log: one line per IR send.</summary>
        public string IrLog { get { var f = Path.Combine(DataDirectory, "ir.log"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

        /// <summary>The LocalServers IR bridge's log (bridge-ir.log in its working folder, the bin folder): the lines of this session.</summary>
        public string BridgeIrLog { get { return File.Exists(BridgeIrLogFile) ? File.ReadAllText(BridgeIrLogFile).Substring((int)_bridgeIrLogStart) : ""; } }

        /// <summary>What the LocalServers program has printed: each server and its address, then what they report.</summary>
        public string ServersOutput { get { lock (_serversOutput) return _serversOutput.ToString(); } }

        /// <param name="servers">Arguments of the LocalServers program (--uce: the UCE set-top box too).</param>
        public AppSession(string servers = "")
        {
            Directory.CreateDirectory(DataDirectory);
            _bridgeIrLogStart = File.Exists(BridgeIrLogFile) ? new FileInfo(BridgeIrLogFile).Length : 0;
            _servers = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(ServersBin, "LocalServers.exe") + "\" " + servers) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = ServersBin });
            // All of it is read (a full pipe would stop the servers); the first line says they have begun.
            var begun = new ManualResetEventSlim();
            _servers.OutputDataReceived += (s, e) => { lock (_serversOutput) _serversOutput.AppendLine(e.Data); begun.Set(); };
            _servers.BeginOutputReadLine();
            begun.Wait();
        }

        static string ProgramBin(string project)
        {
            return AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "NevoSmart.Tests"), Path.Combine("stubs", project));
        }

        public void Dispose()
        {
            if (!_servers.HasExited)
                _servers.Kill();
        }

        /// <summary>Starts the app, types the commands (then quit) and returns what the Host printed.</summary>
        public string Run(params string[] commands)
        {
            var script = Path.Combine(DataDirectory, "commands.txt");
            File.WriteAllLines(script, commands);
            File.AppendAllText(script, "quit\n");
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(HostBin, "Host.exe") + "\" \"" + script + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = DataDirectory,
            };
            start.EnvironmentVariables["NEVO_DATA"] = DataDirectory;
            using (var host = Process.Start(start))
            {
                var log = new System.Text.StringBuilder();
                host.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                host.BeginErrorReadLine();
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(180000), "the Host did not quit");
                // What the Host printed and the app's log, kept beside the data for a failed test's reader.
                File.AppendAllText(Path.Combine(DataDirectory, "host-out.txt"), output);
                lock (log) File.AppendAllText(Path.Combine(DataDirectory, "host-log.txt"), log.ToString());
                return output;
            }
        }
    }
}
