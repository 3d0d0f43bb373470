using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Automation.Motion.Apps.Support_AG;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Forms.Controls;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace MoverExample
{
    /// <summary>
    /// The client's part of a MoverHandler session:
    /// <c>MoverExample.exe &lt;mover&gt; &lt;call&gt; [args] [&lt;call&gt; [args]]...</c>.
    /// Each call names an IMoverHandler_AG member and is bound late by name, as a COM automation
    /// client does: a method takes as many following arguments as it has parameters, a property
    /// is read by its name and written as <c>Name=value</c>. AddLogListener and RemoveLogListener
    /// take the host's own console listener. <c>MoverExample.exe &lt;mover&gt; window</c> shows the
    /// mover in the Framework.Forms.Controls controls instead.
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
                Console.Error.WriteLine("       MoverExample.exe <mover> window");
                return 2;
            }
            if (args.Length == 2 && args[1] == "window")
            {
                return RunWindow(args[0]);
            }
            return RunCalls(args[0], args, 1);
        }

        /// <summary>
        /// Prepares the mover and shows one form holding MotionDBEditor and SimplifiedDBEditor on
        /// its database and configuration, MoverJogger and PositionDisplay on the mover, a timer
        /// that feeds them the mover's state and a button that saves the database. The mover is
        /// shut down once the form is closed. Returns 0 unless preparing the mover failed.
        /// </summary>
        private static int RunWindow(string moverName)
        {
            MoverHandler handler = new MoverHandler();
            handler.LogWriter = Console.Out;
            int exitCode = 0;
            try
            {
                handler.MoverName = moverName;
                handler.PrepareMover();
                ISmartMover mover = handler.Mover;
                IDatabase database = mover.GetMotionDatabase();

                MotionDBEditor editor = new MotionDBEditor();
                SimplifiedDBEditor sections = new SimplifiedDBEditor();
                MoverJogger jogger = new MoverJogger();
                PositionDisplay position = new PositionDisplay();
                Button save = new Button();
                save.Text = "Save";
                save.Click += (s, e) =>
                {
                    database.Save();
                    editor.RefreshDatabase();
                    sections.RefreshDatabase();
                };
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.AutoSize = true;
                panel.Controls.AddRange(new Control[] { sections, editor, jogger, position, save });
                Form form = new Form();
                form.Text = "MoverExample: " + moverName;
                form.AutoSize = true;
                form.Controls.Add(panel);

                editor.OpenDatabase(database, mover.GetConfiguration());
                sections.OpenDatabase(database, mover.GetConfiguration());
                // "+" leaves the new section to the host; the tree follows the list's changes.
                sections.AddButtonClicked += (s, e) =>
                {
                    int n = 1;
                    SectionInfo info;
                    while (database.TryGetSectionInfo("Section" + n, out info))
                    {
                        n++;
                    }
                    database.CreateSection("Section" + n);
                    sections.RefreshDatabase();
                    sections.SelectSection("Section" + n);
                };
                sections.SelectedSectionChanged += (s, e) => editor.RefreshDatabase();
                jogger.Open(mover);
                position.MoverConfiguration = mover.GetConfiguration();

                Timer timer = new Timer();
                timer.Interval = 200;
                timer.Tick += (s, e) =>
                {
                    MoverState state = mover.GetMoverState();
                    jogger.UpdateMoverState(state);
                    position.UpdatePosition(state, mover.GetToolTransform());
                };
                timer.Start();
                Application.Run(form);
                timer.Stop();
                jogger.Close();
            }
            catch (Exception e)
            {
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
