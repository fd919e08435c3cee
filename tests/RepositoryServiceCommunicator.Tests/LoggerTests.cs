/*
 * Calls the RepoClient file logger from many threads at once and checks that each call writes one
 * whole line. Fifty parallel warnings plus one error, all tagged with a fresh GUID, must give
 * exactly 51 matching lines. Each line starts with a millisecond timestamp, then the level, class
 * and method, separated by tabs, and the error line carries the exception text.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SOLLATRA.SOLLATRALogger;
using Xunit;

namespace RepositoryServiceCommunicator.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void FileLoggerAppendsOneWholeLinePerCallFromManyThreads()
        {
            ISollatraLog logger = LogManager.GetFileLogger(ComponentType.RepoClient);
            // The GUID picks out this run's lines, since the log file can also hold lines from
            // earlier runs.
            string marker = Guid.NewGuid().ToString();

            Parallel.For(0, 50, i => logger.Warn("LoggerTests", "Append", marker + " {0}", i));
            logger.Error("LoggerTests", "Append", marker, new InvalidOperationException("boom"));

            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Log", "RepoClient.log"))
                .Where(line => line.Contains(marker)).ToArray();
            Assert.Equal(51, lines.Length);
            Assert.All(lines, line => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\t(WARN|ERROR)\tLoggerTests\tAppend\t", line));
            Assert.Contains(lines, line => line.Contains("ERROR") && line.Contains("System.InvalidOperationException: boom"));
        }
    }
}
