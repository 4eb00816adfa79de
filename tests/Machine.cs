/*
 * Gives each test a temporary root that serves as home, config folder, Mono registry and event
 * log, and starts the built programs under mono there with that root as working directory.
 * Constructing with setup true runs Setup.exe first to fill the registry; passing false starts
 * with an empty one. Run waits for the process and returns its standard output, and Start returns
 * the running process for callers that need a timeout. Dispose deletes the root and ignores an
 * IOException.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>A fresh home and Mono registry in a temporary folder, where the programs run as started by the README.</summary>
    public sealed class Machine : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "mxtest-" + Guid.NewGuid().ToString("N"));
        public string Registry => Path.Combine(Root, "registry");

        public Machine(bool setup = true)
        {
            Directory.CreateDirectory(Root);
            if (setup) Run("Setup.exe");
        }

        public string Path_(string name) => Path.Combine(Root, name);

        public string Run(string exe, params string[] args)
        {
            using (var process = Start(exe, args))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public Process Start(string exe, params string[] args)
        {
            // Each argument is wrapped in double quotes, so a temporary path with spaces stays one
            // argument.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Root
            };
            start.EnvironmentVariables["HOME"] = Root;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Root, ".config");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Root, "eventlog");
            return Process.Start(start);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
