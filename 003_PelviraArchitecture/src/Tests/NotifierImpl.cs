/*
 * Provides two INotifier implementations for the test commands. LogFileNotifier writes each
 * message as a line to a file that is opened on first use and flushed after every write.
 * DebugOutputNotifier stores a category, but its Notify does nothing.
 */
using System;
using System.IO;

namespace Pelvira.Architecture.Tests
{
    internal class LogFileNotifier : INotifier, IDisposable
    {
        private readonly string _filename;

        private bool _isDisposed;
        private TextWriter _fileWriter;

        public LogFileNotifier(string filename)
        {
            _filename = filename;
        }

        #region INotifier Members

        public void Notify(string message)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("LogFileNotifier for file: " + _filename);
            }
            // The file is opened lazily on the first message. StreamWriter(path) overwrites an
            // existing file, so each notifier instance starts the log afresh.
            if (_fileWriter == null)
            {
                _fileWriter = new StreamWriter(_filename);
            }
            _fileWriter.WriteLine(message);
            // Flushing after every line keeps what was logged on disk even if Dispose is never
            // reached.
            _fileWriter.Flush();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The flag is set before closing, so any later Notify throws instead of reopening the
            // file. Calling Dispose again does nothing further.
            _isDisposed = true;
            if (_fileWriter != null)
            {
                _fileWriter.Close();
                _fileWriter = null;
            }
        }

        #endregion
    }

    internal class DebugOutputNotifier : INotifier
    {
        private readonly string _category;

        public DebugOutputNotifier(string category)
        {
            _category = category;
        }
        #region INotifier Members

        public void Notify(string message)
        {
        }

        #endregion
    }
}
