/*
 * Exception that has only a parameterless constructor and carries no message or extra data.
 */
using Pelvira.Runtime;
using System;

namespace Pelvira.Objects
{
	public class PendingOperationException : Exception
	{
        public PendingOperationException()
        {
        }
    }
}
