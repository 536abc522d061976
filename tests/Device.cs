using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Tests
{
    // A program of the build output run as its own process, as on its own device; `help` marks the end of an answer.
    internal sealed class Device : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _log = new StringBuilder();

        public Device(string program, string port, string folder)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "playerprefs.json"), "{\"PVE_BATTLES_COUNT\": 2}");
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, program))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            start.Environment["GAME_PREFS_DIR"] = folder;
            start.Environment["GAME_CLOUD_DIR"] = Path.Combine(folder, "cloud");
            start.Environment["GAME_PLAYER_ID"] = Path.GetFileName(folder);
            start.Environment["GAME_PHOTON_PORT"] = port;
            _process = Process.Start(start);
            _process.ErrorDataReceived += (sender, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.BeginErrorReadLine();
            if (program == "PhotonServer.dll")
            {
                Assert.StartsWith("Photon relay listening", _process.StandardOutput.ReadLine());
            }
        }

        // A loopback port that no one listens on, for a relay server of the test's own.
        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString(CultureInfo.InvariantCulture);
            listener.Stop();
            return port;
        }

        // Holds the program still, as a server slow to answer, or lets it go on.
        public void Hold(bool held)
        {
            Process.Start("kill", (held ? "-STOP " : "-CONT ") + _process.Id).WaitForExit();
        }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        public string Do(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.WriteLine("help");
            var answer = new StringBuilder();
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && !line.StartsWith("commands:"))
            {
                answer.AppendLine(line);
            }
            return answer.ToString();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill(true);
            }
            _process.Dispose();
        }
    }
}
