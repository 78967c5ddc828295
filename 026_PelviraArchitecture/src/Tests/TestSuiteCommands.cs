/*
 * Registers two platform commands that run the test suites through TestingRunner and write the
 * results to arch_test_results.txt in the user's Personal folder. TestArch runs the fast sequence,
 * which skips later phases once a phase has failures. TestArchFull runs the mock, fast real and
 * real phases regardless of failures.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Pelvira.Runtime;

namespace Pelvira.Architecture.Tests
{
    internal class TestSuiteCommands
    {


        private static string LogFilename
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                    "arch_test_results.txt");
            }
        }

        [CommandMethod("TestArch", CommandFlags.Modal)]
        public static void TestArch()
        {
            // The using block closes the log file after the run, even when the run throws.
            using (var fileNotifier = new LogFileNotifier(LogFilename))
            {
            // Dispatcher.CurrentDispatcher is the dispatcher of the thread running the command,
            // passed in as the UI dispatcher. TraceTests set to false suppresses the per-test
            // start messages.
            var testingRunner = new TestingRunner(Dispatcher.CurrentDispatcher, fileNotifier)
                                    {TraceTests = false};
            testingRunner.RunFast();
            }
        }

        [CommandMethod("TestArchFull", CommandFlags.Modal)]
        public static void TestArchFull()
        {
            try
            {
                using (var fileNotifier = new LogFileNotifier(LogFilename))
                {
                var testingRunner = new TestingRunner(Dispatcher.CurrentDispatcher, fileNotifier)
                                        {TraceTests = false};
                testingRunner.RunAll();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
