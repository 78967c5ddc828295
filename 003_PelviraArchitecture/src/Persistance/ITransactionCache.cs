/*
 * Disposable holder of a node storage transaction that can update itself from another cache.
 */
using System;

namespace Pelvira.Architecture.Persistance
{
    internal interface ITransactionCache : IDisposable
    {
        NodeStorageTransaction Transaction { get; }

        void UpdateFrom(ITransactionCache transactionCache);
    }
}
