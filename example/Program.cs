using System;
using System.Globalization;
using System.Reflection;
using Brimerel.Automation.Motion.Apps.Support_AG;

namespace MoverExample
{
    /// <summary>
    /// The client's part of a MoverHandler session:
    /// <c>MoverExample.exe &lt;mover&gt; &lt;call&gt; [args] [&lt;call&gt; [args]]...</c>.
    /// Each call names an IMoverHandler_AG member and is bound late by name, as a COM automation
    /// client does: a method takes as many following arguments as it has parameters, a property
    /// is read by its name and written as <c>Name=value</c>. AddLogListener and RemoveLogListener
    /// take the host's own console listener.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The host's log sink, as a COM client implements ICOMLoggerEvents_AG.
        /// </summary>
        private class ConsoleLogListener : ICOMLoggerEvents_AG
        {
            public void Log(string message)
            {
                Console.WriteLine("[listener] " + message);
            }
        }

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MoverExample.exe <mover> <call> [args] [<call> [args]]...");
                return 2;
            }
            return RunCalls(args[0], args, 1);
        }

        /// <summary>
        /// Prepares the mover, runs each call in turn and stops at the first that fails; the mover
        /// is shut down in every case once it exists. Returns 0 when every call succeeded.
        /// </summary>
        private static int RunCalls(string moverName, string[] args, int first)
        {
            MoverHandler handler = new MoverHandler();
            handler.LogWriter = Console.Out;
            ICOMLoggerEvents_AG listener = new ConsoleLogListener();
            int exitCode = 0;
            try
            {
                handler.MoverName = moverName;
                handler.PrepareMover();
                for (int i = first; i < args.Length; )
                {
                    Console.WriteLine(Call(handler, listener, args, ref i));
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Console.WriteLine("Error: " + e.GetType().Name + ": " + e.Message);
                exitCode = 1;
            }
            if (handler.Mover != null)
            {
                handler.Shutdown();
            }
            return exitCode;
        }

        /// <summary>
        /// Invokes the member named by args[i] through IMoverHandler_AG, takes its arguments from
        /// the following entries, advances i past them and returns the line to print.
        /// </summary>
        private static string Call(IMoverHandler_AG handler, ICOMLoggerEvents_AG listener, string[] args, ref int i)
        {
            const BindingFlags Lookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            string call = args[i++];
            string[] nameAndValue = call.Split(new char[] { '=' }, 2);
            PropertyInfo property = typeof(IMoverHandler_AG).GetProperty(nameAndValue[0], Lookup);
            if (property != null)
            {
                if (nameAndValue.Length == 2)
                {
                    property.SetValue(handler, Convert.ChangeType(nameAndValue[1], property.PropertyType, CultureInfo.InvariantCulture), null);
                }
                return property.Name + " = " + Convert.ToString(property.GetValue(handler, null), CultureInfo.InvariantCulture);
            }
            MethodInfo method = typeof(IMoverHandler_AG).GetMethod(call, Lookup);
            if (method == null)
            {
                throw new MissingMemberException("IMoverHandler_AG has no member '" + call + "'.");
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            int start = i;
            for (int n = 0; n < parameters.Length; n++)
            {
                if (parameters[n].ParameterType == typeof(ICOMLoggerEvents_AG))
                {
                    values[n] = listener;
                }
                else if (i < args.Length)
                {
                    values[n] = Convert.ChangeType(args[i++], parameters[n].ParameterType, CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new ArgumentException(method.Name + " takes " + parameters.Length + " argument(s).");
                }
            }
            object result = method.Invoke(handler, values);
            string line = method.Name + "(" + string.Join(", ", args, start, i - start) + ")";
            return method.ReturnType == typeof(void) ? line + ": done" : line + " = " + Convert.ToString(result, CultureInfo.InvariantCulture);
        }
    }
}
