/*
 * Defines the argument types that the executor passes to ITestSuitesExecutorListener callbacks,
 * and the TestResult they carry. Each property has a private setter except
 * TestResult.ErrorMessage, so an argument object keeps the suite, test name and messages it was
 * built with. TestCompletedEventArgs extends TestEventArgs, so a completion names the same suite
 * and test as a start, plus the outcome.
 */
using System;

namespace Pelvira.Architecture.Tests
{
    /// <summary>
    /// Carries no data; it only marks the end of a testing run.
    /// </summary>
    internal class TestingEventArgs : EventArgs
    {
    }

    internal class TestSuiteStartedEventArgs : EventArgs
    {
        public ITestSuite TestSuite { get; private set; }

        public TestSuiteStartedEventArgs(ITestSuite testSuite)
        {
            TestSuite = testSuite;
        }
    }

    /// <summary>
    /// Reports a suite whose setup failed; the listener in TestingRunner counts all of that suite's
    /// tests as failed.
    /// </summary>
    internal class TestSuiteSetupFailedEventArgs : EventArgs
    {
        public ITestSuite TestSuite { get; private set; }

        public string ErrorMessage { get; private set; }

        public TestSuiteSetupFailedEventArgs(ITestSuite testSuite, string errorMessage)
        {
            TestSuite = testSuite;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Reports a suite whose teardown failed; TestingRunner turns that suite's passed tests into
    /// failures.
    /// </summary>
    internal class TestSuiteTearDownFailedEventArgs : EventArgs
    {
        public ITestSuite TestSuite { get; private set; }

        public string ErrorMessage { get; private set; }

        public TestSuiteTearDownFailedEventArgs(ITestSuite testSuite, string errorMessage)
        {
            TestSuite = testSuite;
            ErrorMessage = errorMessage;
        }
    }

    internal class TestEventArgs : EventArgs
    {
        public ITestSuite TestSuite { get; private set; }

        public string TestName { get; private set; }

        public TestEventArgs(ITestSuite testSuite, string testName)
        {
            TestSuite = testSuite;
            TestName = testName;
        }
    }

    /// <summary>
    /// Adds the outcome to the suite and test name inherited from TestEventArgs.
    /// </summary>
    internal class TestCompletedEventArgs : TestEventArgs
    {
        public TestResult TestResult { get; private set; }

        public TestCompletedEventArgs(ITestSuite testSuite, string testName, TestResult testResult)
            : base(testSuite, testName)
        {
            this.TestResult = testResult;
        }
    }

    /// <summary>
    /// IsOk is fixed at construction. ErrorMessage stays null when the one-argument constructor is
    /// used, and can be set later.
    /// </summary>
    internal class TestResult
    {
        public TestResult(bool isOk)
        {
            IsOk = isOk;
        }

        public TestResult(bool isOk, string errorMessage) : this(isOk)
        {
            ErrorMessage = errorMessage;
        }
        public bool IsOk { get; private set; }

        public string ErrorMessage { get; set; }
    }
}
