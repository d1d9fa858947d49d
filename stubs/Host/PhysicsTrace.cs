// Stand-in for the physics server's framework: its trace log. The real server routes these lines to its own log;
// this stand-in writes them, level-filtered, to standard error.
using System;
using System.Diagnostics;

namespace Agilent.Physics.Logging
{
    /// <summary>
    /// Level-filtered trace output of the physics server.
    /// </summary>
    public static class PhysicsTrace
    {
        /// <summary>
        /// Levels that are written; the plug-in sets it through its SetTraceLevel calls.
        /// </summary>
        public static SourceLevels TraceLevel { get; set; } = SourceLevels.Warning;

        /// <summary>
        /// Writes the message when its level is enabled.
        /// </summary>
        public static void Trace(TraceEventType level, string message)
        {
            if (TraceLevel.HasFlag((SourceLevels)level))
            {
                Console.Error.WriteLine("{0:HH:mm:ss.fff} {1}: {2}", DateTime.Now, level, message);
            }
        }

        /// <summary>
        /// Writes an exception caught in the named context.
        /// </summary>
        public static void TraceException(string context, Exception ex)
        {
            Trace(TraceEventType.Error, context + ": " + ex);
        }
    }
}
