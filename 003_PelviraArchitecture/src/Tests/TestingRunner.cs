/*
 * Runs the SellaTor test suites inside the host and reports their results through an INotifier.
 * The constructor loads the test assemblies, creates the executor by reflection and registers
 * itself as its listener, after which the executor calls back into this object. Messages are held
 * by a CollectingNotifier and passed to the real target on the UI dispatcher when a run completes.
 * The per-run counters and collected messages are then reset for the next stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Pelvira.Runtime;

namespace Pelvira.Architecture.Tests
{
    /// <summary>
    /// Listener for the test executor created from SellaTorTests. It keeps failure and total
    /// counts per run, and TotalFailedTestsCount sums failures across runs so that RunFast can stop
    /// early.
    /// </summary>
    internal class TestingRunner : ITestSuitesExecutorListener
    {
        private readonly ITestRunner _testSuitesExecutor;
        private int _failedTestCount;
        private int _totalTestCount;
        private int _testSuiteSuccessfullTestsCount;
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

            // Messages written through this wrapper are gathered until TestingCompleted hands them
            // on to resultNotifier.
            _resultCollector = new CollectingNotifier(resultNotifier);

            // Must come before CreateInstance. The executor is created by assembly name, so
            // SellaTorTests and its dependencies have to be loaded first.
            LoadTestingAssembly();

            // CreateInstance with an assembly name and a type name returns an ObjectHandle, and
            // Unwrap yields the instance. The cast throws InvalidCastException if that type does
            // not implement ITestRunner.
            _testSuitesExecutor = (ITestRunner)Activator.CreateInstance("SellaTorTests", "SellaTorTests.TestSuitesExecutor")
                .Unwrap();
            // The listener and dispatcher are set before any Run method can be called, so no
            // callback is lost.
            _testSuitesExecutor.ExecutorListener = this;
            _testSuitesExecutor.Dispatcher = uiDispatcher;
        }

        private CollectingNotifier ResultCollector
        {
            get { return _resultCollector; }
        }

        /// <summary>
        /// Never reset: each TestingCompleted adds that run's failures, so the total spans every
        /// stage this instance ran.
        /// </summary>
        private int TotalFailedTestsCount { get; set; }

        public bool TraceTests { get; set; }

        /// <summary>
        /// Every stage runs regardless of earlier failures. RunFastUi is not part of this sequence.
        /// </summary>
        public void RunAll()
        {
            _testSuitesExecutor.RunMock();
            _testSuitesExecutor.RunFastReal();
            _testSuitesExecutor.RunReal();
        }

        public void RunFast()
        {
            _testSuitesExecutor.RunMock();
            // This check relies on TestingCompleted having run before RunMock returns. For
            // example, if the mock stage reports 2 failures, the total becomes 2 and both later
            // stages are skipped.
            if (TotalFailedTestsCount == 0)
            {
                _testSuitesExecutor.RunFastReal();
            }
            if (TotalFailedTestsCount == 0)
            {
                _testSuitesExecutor.RunFastUi();
            }
        }

        public void TestCompleted(TestCompletedEventArgs e)
        {
            if (e.TestResult.IsOk)
            {
                _testSuiteSuccessfullTestsCount++;
            }
            else
            {
                ResultCollector.Notify(string.Format("\nTest failed: {0}.{1}. {2}",
                    e.TestSuite.GetType().Name, e.TestName, e.TestResult.ErrorMessage));
                _failedTestCount++;
            }
        }

        public void TestSuiteStarted(TestSuiteStartedEventArgs e)
        {
            // Adds the suite's test count up front, so tests that never complete still count
            // toward the total. The pass count is reset per suite for teardown accounting.
            _totalTestCount += e.TestSuite.GetTests().Count();
            _testSuiteSuccessfullTestsCount = 0;
        }

        public void TestStarted(TestEventArgs e)
        {
            if (TraceTests)
            {
                ResultCollector.Notify(string.Format("\nRunning test {0}.{1}.",
                    e.TestSuite.GetType().Name, e.TestName));
            }
        }

        public void TestSuiteSetupFailed(TestSuiteSetupFailedEventArgs e)
        {
            ResultCollector.Notify(string.Format("\nTest suite setup failed: {0}. {1}",
                    e.TestSuite.GetType().Name, e.ErrorMessage));
            // A failed setup counts every test in the suite as failed.
            _failedTestCount += e.TestSuite.GetTests().Count();
        }

        public void TestSuiteTearDownFailed(TestSuiteTearDownFailedEventArgs e)
        {
            ResultCollector.Notify(string.Format("\nTest suite teardown failed: {0}. {1}",
                e.TestSuite.GetType().Name, e.ErrorMessage));
            // Tests that already passed in this suite are added to the failures. For example, a
            // suite of 5 with 3 passes and 2 failures ends with 5 failures counted.
            _failedTestCount += _testSuiteSuccessfullTestsCount;
        }

        public void TestingCompleted(TestingEventArgs e)
        {
            Thread.Sleep(1000);
            // The success count is derived from the totals. For example, 40 tests with 3 failed
            // logs "3 failed, 37 successfull".
            ResultCollector.Notify(string.Format("\nTesting result: {0} failed, {1} successfull.",
                _failedTestCount, _totalTestCount - _failedTestCount));
            // Invoke runs synchronously on the UI thread, so the target receives every collected
            // message before the buffer is reset below.
            _dispatcher.Invoke(new Action(() => ResultCollector.NotifyTargetAboutCollectedNotifications()));

            TotalFailedTestsCount += _failedTestCount;

            _failedTestCount = 0;
            _totalTestCount = 0;
            ResultCollector.ResetCollectedMessages();
        }

        /// <summary>
        /// For each dependency, reuses an assembly already loaded into the AppDomain by simple
        /// name. Otherwise it loads bin\&lt;name&gt;.dll, then &lt;name&gt;.dll, both resolved
        /// against the process's current directory. If the fallback load also fails, its
        /// FileNotFoundException leaves the constructor.
        /// </summary>
        private void LoadTestingAssembly()
        {
            var neededAssemblies = new List<string>
            {
                "InputSimulator",
                "Moq",
                "SellaTorTests"
            };

            foreach (var assemblyName in neededAssemblies)
            {
                Assembly testingAssembly = null;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.GetName().Name == assemblyName)
                    {
                        testingAssembly = assembly;
                        break;
                    }
                }

                if (testingAssembly == null)
                {
                    // Exception class must be inside try block.
                    // Otherwise this code will throw unhandled exception.
                    try
                    {
                        testingAssembly = Assembly.LoadFrom(@"bin\" + assemblyName + ".dll");
                    }
                    catch (FileNotFoundException)
                    {
                        testingAssembly = Assembly.LoadFrom(assemblyName + ".dll");
                    }
                }

                if (testingAssembly == null)
                {
                    throw new DllNotFoundException(
                        string.Format("Dependency library {0}.dll not found.", assemblyName));
                }
            }
        }
    }
}
