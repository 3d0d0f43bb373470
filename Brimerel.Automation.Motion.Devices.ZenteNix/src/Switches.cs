using System.Diagnostics;

namespace Brimerel.Automation.Motion.Devices.ZenteNix
{
    /// <summary>
    /// Trace switches of the transport; their levels come from the application configuration file.
    /// </summary>
    internal static class Switches
    {
        /// <summary>
        /// Traces the opening of the port and the transactions' write flushes.
        /// </summary>
        public static readonly TraceSwitch Startup = new TraceSwitch("Startup", "Transport start-up and write tracing");
    }
}
