/*
 * Appends one tab-separated line per message to a log file: local timestamp with milliseconds,
 * level, class name, method name and message text. Info, Warn and Error build their text with
 * string.Format before calling Write. The exception overload flattens the exception onto one line.
 * Writes are serialised by a per-instance lock, and the directory is created on every write.
 */
using System;
using System.IO;

namespace SOLLATRA.SOLLATRALogger
{
    internal class FileLogger : ISollatraLog
    {
        private readonly object writeLock = new object();
        private string filePath;

        internal FileLogger(string path)
        {
            this.filePath = path;
        }

        public void Info(string className, string methodName, string format, params object[] args)
        {
            this.Write("INFO", className, methodName, string.Format(format, args));
        }

        public void Warn(string className, string methodName, string format, params object[] args)
        {
            this.Write("WARN", className, methodName, string.Format(format, args));
        }

        public void Error(string className, string methodName, string format, params object[] args)
        {
            this.Write("ERROR", className, methodName, string.Format(format, args));
        }

        public void Error(string className, string methodName, string message, Exception exception)
        {
            // Replacing newlines keeps the stack trace on the same line, so each entry stays one
            // line in the file.
            string text = exception.ToString().Replace(Environment.NewLine, " ");
            this.Write("ERROR", className, methodName, message + " " + text);
        }

        private void Write(string level, string className, string methodName, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}{5}",
                DateTime.Now, level, className, methodName, message, Environment.NewLine);

            lock (this.writeLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));
                File.AppendAllText(this.filePath, line);
            }
        }
    }
}
