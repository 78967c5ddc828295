using System.Windows.Threading;

namespace Pelvira.Architecture.Tests
{
    /// <summary>
    /// Defines interface for running suite of unit tests
    /// </summary>
    internal interface ITestRunner
    {
        /// <summary>
        /// Gets or sets listener for test suite execution tracking
        /// </summary>
        ITestSuitesExecutorListener ExecutorListener { get; set; }

        /// <summary>
        /// Dispatcher of the UI thread that the tests are marshalled to.
        /// </summary>
        Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Runs the suites in different modes: UI, real, mock, and fast versions of real and UI.
        /// </summary>
        void RunUi();
        void RunReal();
        void RunMock();
        void RunFastReal();
        void RunFastUi();
    }
}
