using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Google.Play.Games.Logging
{
    /// <summary>
    /// Writes log lines to standard error
    /// </summary>
    public class Logger
    {
        private readonly string _name;

        private Logger(string name)
        {
            _name = name;
        }

        /// <summary>
        /// A logger named after the class whose static field calls this
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger ForEnclosingType()
        {
            return new Logger(new StackFrame(1).GetMethod().DeclaringType.Name);
        }

        /// <summary>
        /// Logs a warning; the details continue the message
        /// </summary>
        public void Warn(string message, string details = null)
        {
            Write("WARN", message + details);
        }

        /// <summary>
        /// Logs an error; the details continue the message
        /// </summary>
        public void Error(string message, string details)
        {
            Write("ERROR", message + details);
        }

        private void Write(string level, string text)
        {
            Console.Error.WriteLine($"{level} {_name}: {text}");
        }
    }
}
