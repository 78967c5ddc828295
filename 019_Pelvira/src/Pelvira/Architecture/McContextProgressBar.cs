/*
 * Adapts the host context's progress indicator to the progress-listener contract. The constructor
 * fetches the indicator from McContext and resets it to a 0–100 range at position 0. SetProgress
 * and SetMessage forward to it, and Dispose releases it and clears the reference. If McContext
 * supplies no indicator, every call does nothing, except that SetProgress after Dispose still
 * throws.
 */
using System;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture
{
    internal class McContextProgressBar : IProgressListener, IDisposable
    {
        private bool _isDisposed;
        private McsProgress _progressBar;

        public McContextProgressBar()
        {
            _progressBar = McContext.GetProgress();
            if (_progressBar != null)
            {
                _progressBar.SetRange(0, 100);
                _progressBar.SetPosition(0);
            }
        }

        public void SetProgress(int progressPercentage)
        {
            if (_isDisposed)
            {
                // Only SetProgress checks the flag; SetMessage after Dispose does nothing because
                // the indicator reference is already null.
                throw new ObjectDisposedException("McContextProgressBar");
            }
            if (_progressBar != null)
            {
                _progressBar.SetPosition(progressPercentage);
            }
        }

        public void SetMessage(string progressMessage)
        {
            if (_progressBar != null)
            {
                _progressBar.SetText(progressMessage);
            }
        }

        public void Dispose()
        {
            _isDisposed = true;
            if (_progressBar != null)
            {
                _progressBar.Dispose();
                _progressBar = null;
            }
        }
    }
}
