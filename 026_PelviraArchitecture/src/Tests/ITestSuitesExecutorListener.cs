/*
 * Declares the callbacks a test executor invokes: suite started, suite setup failed, test started,
 * test completed, suite teardown failed and testing completed, each with its own event-argument
 * type.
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
