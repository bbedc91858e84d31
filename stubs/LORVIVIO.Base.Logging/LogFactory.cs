// Stand-in for the maker's LORVIVIO.Base.Logging library (not in this repository): an application
// log whose messages go to the console.
using System;
using LORVIVIO.Base.Logging.Universal;

namespace LORVIVIO.Base.Logging
{
    public static class LogFactory
    {
        public enum ShutdownMode
        {
            Immediate
        }

        private static ConsoleLog s_applicationLog;

        public static IUniversalLog ApplicationLog
        {
            get { return s_applicationLog; }
        }

        /// <summary>
        /// Creates the application log; it writes nothing until a target is created.
        /// </summary>
        public static void Initialize(string logDirectory, bool enabled)
        {
            s_applicationLog = new ConsoleLog();
            s_applicationLog.Enabled = enabled;
        }

        public static void CreateApplicationConsoleLogTarget()
        {
            s_applicationLog.ToConsole = true;
        }

        /// <summary>
        /// How the log ends with the application; the console log has nothing to flush.
        /// </summary>
        public static void ApplicationShutdown(ShutdownMode mode)
        {
        }

        private sealed class ConsoleLog : IUniversalLog
        {
            public bool Enabled;
            public bool ToConsole;

            public string Name { get; set; }

            public void MessageCtx(string context, string message)
            {
                if (Enabled && ToConsole)
                    Console.WriteLine("[{0}] {1}: {2}", Name, context, message);
            }
        }
    }
}

namespace LORVIVIO.Base.Logging.Universal
{
    public interface IUniversalLog
    {
        string Name { get; set; }

        void MessageCtx(string context, string message);
    }
}
