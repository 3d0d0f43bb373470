using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The stand-in's transport answers within the port's 100 ms read timeout only on a machine that
// is not busy with other tests, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimerel.Tests
{
    /// <summary>The checkout the tests run from, and the device stand-in in its stubs/ folder.</summary>
    internal static class TestTree
    {
        /// <summary>The checkout's root folder (the one holding stubs/ and example/).</summary>
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "thermotor_standin.py")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>
        /// Starts the stand-in on a Mover.cfg and waits until it has linked its port; what it
        /// writes to standard error goes to errorLog.
        /// </summary>
        public static Process StartStandIn(string config, string options, string errorLog = "/dev/null")
        {
            Process process = Process.Start(new ProcessStartInfo("/bin/sh",
                $"-c 'exec python3 \"{Path.Combine(Root, "stubs", "thermotor_standin.py")}\" \"{config}\" {options} 2>\"{errorLog}\"'")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Assert.StartsWith("ready", process.StandardOutput.ReadLine() ?? "stand-in did not start");
            return process;
        }
    }
}
