/*
 * Defines the argument types passed to the test executor's listener callbacks, together with the
 * TestResult a test reports. Each type carries the suite and, where relevant, a test name or an
 * error message, all set once in the constructor. TestingRunner reads these values to count
 * failures and to format the lines it logs.
 */
using System;

namespace Pelvira.Architecture.Tests
{
    /// <summary>
    /// Carries no data. It only marks the end of a run, when TestingRunner logs totals and resets
    /// its counters.
    /// </summary>
    internal class TestingEventArgs : EventArgs
    {
    }

    internal class TestSuiteStartedEventArgs : EventArgs
    {
        public TestSuiteStartedEventArgs(ITestSuite testSuite)
        {
            TestSuite = testSuite;
        }

        public ITestSuite TestSuite { get; private set; }
    }

    /// <summary>
    /// Receives only the suite. TestingRunner counts every test in that suite as failed.
    /// </summary>
    internal class TestSuiteSetupFailedEventArgs : EventArgs
    {
        public TestSuiteSetupFailedEventArgs(ITestSuite testSuite, string errorMessage)
        {
            TestSuite = testSuite;
            ErrorMessage = errorMessage;
        }

        public ITestSuite TestSuite { get; private set; }

        public string ErrorMessage { get; private set; } 
    }

    /// <summary>
    /// TestingRunner responds by also counting the suite's passed tests as failed.
    /// </summary>
    internal class TestSuiteTearDownFailedEventArgs : EventArgs
    {
        public TestSuiteTearDownFailedEventArgs(ITestSuite testSuite, string errorMessage)
        {
            TestSuite = testSuite;
            ErrorMessage = errorMessage;
        }

        public ITestSuite TestSuite { get; private set; }

        public string ErrorMessage { get; private set; }
    }

    internal class TestEventArgs : EventArgs
    {
        public TestEventArgs(ITestSuite testSuite, string testName)
        {
            TestSuite = testSuite;
            TestName = testName;
        }

        public ITestSuite TestSuite { get; private set; }
        public string TestName { get; private set; }
    }

    /// <summary>
    /// Extends the started-test arguments with the outcome that TestingRunner uses to split passes
    /// from failures.
    /// </summary>
    internal class TestCompletedEventArgs : TestEventArgs
    {
        public TestCompletedEventArgs(ITestSuite testSuite, string testName, TestResult testResult)
            : base(testSuite, testName)
        {
            TestResult = testResult;
        }

        public TestResult TestResult {get; private set;}
    }

    internal class TestResult
    {
        public TestResult(bool isOk)
        {
            IsOk = isOk;
        }

        /// <summary>
        /// The one-argument constructor leaves ErrorMessage null. string.Format renders a null as
        /// empty, so such a failure is logged with no text after the test name.
        /// </summary>
        public TestResult(bool isOk, string errorMessage)
            : this(isOk)
        {
            ErrorMessage = errorMessage;
        }

        public bool IsOk { get; private set; }

        /// <summary>
        /// Unlike IsOk, this has a public setter, so the message can be attached or replaced after
        /// construction.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
