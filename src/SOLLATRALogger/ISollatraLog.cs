/*
 * Logging contract that FileLogger implements: formatted Info, Warn and Error messages, plus an
 * Error overload that takes an exception.
 */
using System;

namespace SOLLATRA.SOLLATRALogger
{
    internal interface ISollatraLog
    {
        void Info(string className, string methodName, string format, params object[] args);

        void Warn(string className, string methodName, string format, params object[] args);

        void Error(string className, string methodName, string format, params object[] args);

        void Error(string className, string methodName, string message, Exception exception);
    }
}
