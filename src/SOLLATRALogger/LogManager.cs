/*
 * Hands out one FileLogger per ComponentType, created on first request and cached after that. The
 * dictionary lock stops two threads from both creating a logger on a first call. The file sits in
 * a Log folder under the application base directory, for example Log/RepoClient.log.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SOLLATRA.SOLLATRALogger
{
    internal static class LogManager
    {
        private static readonly Dictionary<ComponentType, ISollatraLog> loggers = new Dictionary<ComponentType, ISollatraLog>();

        internal static ISollatraLog GetFileLogger(ComponentType component)
        {
            lock (loggers)
            {
                ISollatraLog logger;
                if (!loggers.TryGetValue(component, out logger))
                {
                    string filePath = Path.Combine(AppContext.BaseDirectory, "Log", component.ToString() + ".log");
                    logger = new FileLogger(filePath);
                    loggers.Add(component, logger);
                }
                return logger;
            }
        }
    }
}
