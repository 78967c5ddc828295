/*
 * Declares a test suite that lists its tests as MethodInfo objects, offers setup and teardown
 * hooks for each test and for the whole suite, and receives the UI thread's Dispatcher.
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
