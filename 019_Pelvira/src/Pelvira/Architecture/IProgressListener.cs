/*
 * Disposable receiver of a progress percentage and a status message text.
 */
using System;


namespace Pelvira.Architecture
{
    internal interface IProgressListener : IDisposable
    {
        void SetProgress(int progressPercentage);

        void SetMessage(string progressMessage);
    }
}
