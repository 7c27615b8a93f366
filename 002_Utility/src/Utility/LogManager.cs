/*
 * Broadcasts each line of text to every registered logger, in registration order, through one
 * static list shared by the whole program.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alretra.Rabbit.Utility
{
    public class LogManager
    {
        private static List<ILogger> _Logger = new List<ILogger>();

        /// <summary>
        /// A logger registered twice receives each line twice.
        /// </summary>
        public static void RegisterLogger(ILogger logger)
        {
            _Logger.Add(logger);
        }

        public static void UnRegisterLogger(ILogger logger)
        {
            // Removing a logger that was never registered is ignored.
            if (!_Logger.Contains(logger))
            {
                return;
            }
            _Logger.Remove(logger);
        }

        public static void WriteLine(string Text)
        {
            foreach (ILogger l in _Logger)
            {
                l.WriteLine(Text);
            }
        }
    }
}
