/*
 * Declares a test executor that reports to an ITestSuitesExecutorListener, holds a Dispatcher, and
 * offers five run modes: UI, real, mock, fast real and fast UI.
 */
using System.Windows.Threading;

namespace Pelvira.Architecture.Tests
{
    internal interface ITestRunner
    {
        ITestSuitesExecutorListener ExecutorListener { get; set; }
        Dispatcher Dispatcher { get; set; }
        void RunUi();
        void RunReal();
        void RunMock();
        void RunFastReal();
        void RunFastUi();
    }
}
