/*
 * Contract for a test suite that lists its test methods as reflection MethodInfo objects. It
 * supplies setup and teardown hooks for each test and for the whole suite, and accepts the UI
 * thread dispatcher.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

namespace Pelvira.Architecture.Tests
{
    internal interface ITestSuite
    {
        IEnumerable<MethodInfo> GetTests();
        void SetupTest();
        void TearDownTest();
        void SetupTestSuite();
        void TearDownTestSuite();
        void SetUiThreadDispatcher(Dispatcher dispatcher);
    }
}
