/*
 * Writes each notification as one line to a file, opening the file on first use and flushing after
 * every line.
 */
using System;
using System.IO;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.Tests
{
    internal class LogFileNotifier : INotifier, IDisposable
    {
        private readonly string _filename;
        private bool _isDisposed;
        /// <summary>
        /// Null until the first Notify, and null again after Dispose.
        /// </summary>
        private TextWriter _fileWriter;

        public LogFileNotifier(string filename)
        {
            _filename = filename;
        }

        public void Notify(string message)
        {
            // Once disposed, the notifier rejects every further message instead of reopening the
            // file.
            if (_isDisposed)
            {
                throw new ObjectDisposedException("LogFileNotifier for file: " + _filename);
            }
            if (_fileWriter == null)
            {
                // The StreamWriter(path) constructor creates or overwrites the file, so a new
                // instance's first message replaces earlier content. An instance that is never
                // notified creates no file.
                _fileWriter = new StreamWriter(_filename);
            }
            _fileWriter.WriteLine(message);
            // Flushing after each line keeps the file current even if Dispose is never reached.
            _fileWriter.Flush();
        }

        /// <summary>
        /// Can be called more than once: a second call finds the writer already null.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;
            if (_fileWriter != null)
            {
                _fileWriter.Close();
                _fileWriter = null;
            }
        }
    }
}
