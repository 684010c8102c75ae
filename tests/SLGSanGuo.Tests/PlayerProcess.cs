/*
 * Runs UnityPlayer.dll as a child dotnet process and drives it one line at a time over redirected
 * standard input and output. Screen sends "show" and collects output up to a "--" line. WaitFor
 * polls Screen every 200 ms until its condition holds, the time runs out or the process exits.
 * Dispose closes input, allows 5000 ms for exit, then kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace SLGSanGuo.Tests
{
    /// <summary>The program, typed to on its standard input; Screen() is what "show" prints.</summary>
    sealed class PlayerProcess : IDisposable
    {
        readonly Process process;

        public PlayerProcess(string args)
        {
            // The dll path is quoted so a base directory with spaces stays one argument; args is
            // appended as given.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll") + "\" " + args)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            });
            // Standard error is read asynchronously and discarded so that a full error pipe cannot
            // stall the child.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public string Screen()
        {
            Send("show");
            StringBuilder sb = new StringBuilder();
            string line;
            // Reading stops at the "--" terminator or at end of stream, so a process that has
            // exited yields whatever was read before it closed.
            while ((line = process.StandardOutput.ReadLine()) != null && line != "--")
            {
                if (!line.StartsWith("SLG SanGuo:")) sb.Append(line).Append('\n');
            }
            return sb.ToString();
        }

        public bool WaitFor(Func<string, bool> condition, float seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            // A do-while loop checks the condition at least once, even with zero seconds or a
            // process that has already exited.
            do
            {
                if (condition(Screen())) return true;
                Thread.Sleep(200);
            }
            while (DateTime.UtcNow < end && !process.HasExited);
            return false;
        }

        public void Dispose()
        {
            // Closing input first gives the program end of input to stop on; it is killed only if
            // it is still running after 5000 ms.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000)) process.Kill();
            process.Dispose();
        }
    }
}
