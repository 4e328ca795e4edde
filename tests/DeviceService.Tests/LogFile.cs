using System;
using System.IO;
using Xunit;

// Every test may write to the same dated log file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceService.Tests
{
    static class LogFile
    {
        /// <summary>
        /// Runs the call and returns what it appended to today's log file.
        /// </summary>
        public static string WrittenBy(Action call)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            long before = File.Exists(file) ? new FileInfo(file).Length : 0;

            call();

            Assert.True(File.Exists(file));
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                stream.Seek(before, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
