/*
 * Registers two host commands that run the architecture test suites through TestingRunner and log
 * the results to arch_test_results.txt in the user's Personal folder. TestArch runs the fast
 * sequence, which skips later stages once a stage has failures. TestArchFull runs the mock,
 * fast-real and real stages regardless of earlier failures.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Pelvira.Runtime;

namespace Pelvira.Architecture.Tests
{
    internal class TestSuiteCommands
    {
        static string LogFilename
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "arch_test_results.txt");
            }
        }

        [CommandMethod("TestArch", CommandFlags.ExcludeFromLisp)]
        public static void TestArch()
        {
            // The using block closes the log file even when the runner throws.
            using (var logFileNotifier = new LogFileNotifier(LogFilename))
            {
            // The dispatcher of the calling thread is handed to the runner, which uses it to
            // deliver the collected results at the end of each run.
            var runner = new TestingRunner(
                    Dispatcher.CurrentDispatcher, logFileNotifier)
                {
                    TraceTests = false
                };
            runner.RunFast();
            }
        }

        [CommandMethod("TestArchFull", CommandFlags.ExcludeFromLisp)]
        public static void TestArchFull()
        {
            try
            {
                using (var logFileNotifier = new LogFileNotifier(LogFilename))
                {
                var runner = new TestingRunner(
                        Dispatcher.CurrentDispatcher, logFileNotifier)
                    {
                        TraceTests = false
                    };
                runner.RunAll();
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so the stack trace is kept.
                throw;
            }
        }
    }
}
