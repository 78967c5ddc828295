using System;
using Renlelia.Settings;

namespace Pelvira.Wpf
{
    /// <summary>
    /// The registry values of a window (the key where its placement is kept), handed to the
    /// window's own handlers when it saves or loads its persisted parameters.
    /// </summary>
    public class RegistryStorageOperationEventArgs : EventArgs
    {
        public RegistryStorageOperationEventArgs(RegStorage storage)
        {
            Storage = storage;
        }

        public RegStorage Storage { get; }
    }
}
