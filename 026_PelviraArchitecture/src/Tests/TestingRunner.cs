/*
 * Runs test suites found in the SellaTorTests assembly and reports their results through a
 * caller-supplied notifier. The constructor loads the test assemblies, creates the executor by
 * reflection and registers itself as that executor's listener. Each Run method drives the executor
 * while the executor calls back into the listener methods here. Those callbacks tally counts and
 * queue messages in a CollectingNotifier. TestingCompleted then writes a summary, hands the queued
 * messages to the wrapped notifier on the UI dispatcher, and resets the per-run counters while
 * keeping a running failure total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Tests
{
    internal class TestingRunner : ITestSuitesExecutorListener
    {
        /// <summary>
        /// Created by reflection in the constructor; every Run method delegates to it.
        /// </summary>
        private readonly ITestRunner _testSuitesExecutor;
        /// <summary>
        /// Failures and total tests for the current run; both are reset in TestingCompleted.
        /// </summary>
        private int _failedTestCount;
        private int _totalTestCount;
        /// <summary>
        /// Passed tests in the current suite, reset at each suite start; a teardown failure moves
        /// this number into the failures.
        /// </summary>
        private int _testSuiteSuccessfullTestsCount;
        /// <summary>
        /// Wraps the caller's notifier and holds messages until TestingCompleted releases them.
        /// </summary>
        private readonly CollectingNotifier _resultCollector;
        private readonly Dispatcher _dispatcher;

        public TestingRunner(Dispatcher uiDispatcher, INotifier resultNotifier)
        {
            if (uiDispatcher == null)
            {
                throw new ArgumentNullException("uiDispatcher");
            }
            if (resultNotifier == null)
            {
                throw new ArgumentNullException("resultNotifier");
            }
            _dispatcher = uiDispatcher;
            _resultCollector = new CollectingNotifier(resultNotifier);
            // Runs before CreateInstance, which names the SellaTorTests assembly to create the
            // executor from.
            LoadTestingAssembly();
            // Unwrap returns the created object from its ObjectHandle; the cast throws
            // InvalidCastException if that type does not implement ITestRunner.
            _testSuitesExecutor = (ITestRunner)Activator.CreateInstance("SellaTorTests", "SellaTorTests.TestSuitesExecutor").Unwrap();
            // Registers as listener before any run, so every callback reaches this instance's
            // counters.
            _testSuitesExecutor.ExecutorListener = this;
            _testSuitesExecutor.Dispatcher = uiDispatcher;
        }

        private CollectingNotifier ResultCollector
        {
            get
            {
                return _resultCollector;
            }
        }

        /// <summary>
        /// Sum of failures over every run this instance has completed; it is never reset, and
        /// RunFast uses it as its gate.
        /// </summary>
        private int TotalFailedTestsCount { get; set; }

        public bool TraceTests { get; set; }

        /// <summary>
        /// Runs the mock, fast real and real phases unconditionally; no UI phase is run here.
        /// </summary>
        public void RunAll()
        {
            this._testSuitesExecutor.RunMock();
            this._testSuitesExecutor.RunFastReal();
            this._testSuitesExecutor.RunReal();
        }

        /// <summary>
        /// Each later phase runs only while no failure has been recorded. The gate sees only
        /// failures that TestingCompleted has already added. For example, two mock failures bring
        /// the total to 2, so both later phases are skipped.
        /// </summary>
        public void RunFast()
        {
            this._testSuitesExecutor.RunMock();
            if (TotalFailedTestsCount == 0)
            {
                this._testSuitesExecutor.RunFastReal();
            }
            if (TotalFailedTestsCount == 0)
            {
                this._testSuitesExecutor.RunFastUi();
            }
        }

        /// <summary>
        /// A passed test is only counted. A failed test queues a line with the suite's class name,
        /// the test name and the error message.
        /// </summary>
        public void TestCompleted(TestCompletedEventArgs e)
        {
            if (e.TestResult.IsOk)
            {
                _testSuiteSuccessfullTestsCount++;
                return;
            }
            ResultCollector.Notify(string.Format("\nTest failed: {0}.{1}. {2}", e.TestSuite.GetType().Name,
                                              e.TestName, e.TestResult.ErrorMessage));
            _failedTestCount++;
        }

        public void TestSuiteStarted(TestSuiteStartedEventArgs e)
        {
            // Every test of a started suite is added to the total, including suites whose setup
            // later fails.
            _totalTestCount += e.TestSuite.GetTests().Count();
            _testSuiteSuccessfullTestsCount = 0;
        }

        public void TestStarted(TestEventArgs e)
        {
            if (TraceTests)
            {
                ResultCollector.Notify(string.Format("\nRunning test {0}.{1}.", e.TestSuite.GetType().Name,
                                                  e.TestName));
            }
        }

        public void TestSuiteSetupFailed(TestSuiteSetupFailedEventArgs e)
        {
            ResultCollector.Notify(string.Format("\nTest suite setup failed: {0}. {1}", e.TestSuite.GetType().Name,
                                       e.ErrorMessage));
            // Counts every test in the suite as failed.
            _failedTestCount += e.TestSuite.GetTests().Count();
        }

        public void TestSuiteTearDownFailed(TestSuiteTearDownFailedEventArgs e)
        {
            ResultCollector.Notify(string.Format("\nTest suite teardown failed: {0}. {1}", e.TestSuite.GetType().Name,
                                       e.ErrorMessage));
            // Reclassifies this suite's passed tests as failed. Example: 5 tests, 3 pass and 2
            // fail, giving 2 failures from TestCompleted; the teardown failure adds 3, so all 5
            // count as failed.
            _failedTestCount += this._testSuiteSuccessfullTestsCount;
        }

        public void TestingCompleted(TestingEventArgs e)
        {
            Thread.Sleep(1000);
            // Example: a total of 10 with 3 failures writes "Testing result: 3 failed, 7
            // successfull."
            ResultCollector.Notify(string.Format("\nTesting result: {0} failed, {1} successfull.", _failedTestCount,
                                       _totalTestCount - _failedTestCount));
            // Invoke runs synchronously on the UI dispatcher's thread, so the messages reach the
            // target before ResetCollectedMessages below clears them.
            _dispatcher.Invoke(ResultCollector.NotifyTargetAboutCollectedNotifications);
            // Folds this run's failures into the running total, then resets per-run state so the
            // next Run reports on its own.
            TotalFailedTestsCount += _failedTestCount;
            _failedTestCount = 0;
            _totalTestCount = 0;
            ResultCollector.ResetCollectedMessages();
        }

        private void LoadTestingAssembly()
        {
            var testingAssemblies = new List<string>
                                    {
                                        "InputSimulator",
                                        "Moq",
                                        "SellaTorTests"
                                    };
            foreach (string testingAssembly in testingAssemblies)
            {
                Assembly assembly = null;
                // An assembly already loaded under the same simple name is reused as it is.
                foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (ass.GetName().Name == testingAssembly)
                    {
                        assembly = ass;
                        break;
                    }
                }
                if (assembly == null)
                {
                    try
                    {
                        // The relative path resolves against the current directory; the bin
                        // subfolder is tried first.
                        assembly = Assembly.LoadFrom(@"bin\" + testingAssembly + ".dll");
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        // Falls back to the current directory itself; an exception from this
                        // second attempt propagates to the constructor's caller.
                        assembly = Assembly.LoadFrom(testingAssembly + ".dll");
                    }
                }
                if (assembly == null)
                {
                    throw new System.DllNotFoundException(string.Format("Dependency library {0}.dll not found.", testingAssembly));
                }
            }
        }
    }
}
