/*
 * Bit flags for transaction access, where ReadWrite combines both flags into the value 3.
 */
using System;

namespace Pelvira.Architecture.Persistance
{
    [Flags]
    internal enum TransactionTypes
    {
        None = 0,
        Write = 1,
        Read = 1 << 1,
        ReadWrite = Write | Read
    }
}
