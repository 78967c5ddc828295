/*
 * Callback contract that follows a test run: suite start, setup failure, the start and completion
 * of each test, teardown failure, and the end of all testing.
 */
namespace Pelvira.Architecture.Tests
{
    internal interface ITestSuitesExecutorListener
    {
        void TestSuiteStarted(TestSuiteStartedEventArgs e);
        void TestSuiteSetupFailed(TestSuiteSetupFailedEventArgs e);
        void TestStarted(TestEventArgs e);
        void TestCompleted(TestCompletedEventArgs e);
        void TestSuiteTearDownFailed(TestSuiteTearDownFailedEventArgs e);
        void TestingCompleted(TestingEventArgs e);
    }
}
