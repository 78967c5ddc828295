/*
 * Exception for classes the current platform configuration does not support; the parameterless
 * constructor uses a fixed default message, and the others pass theirs on.
 */
using System;
using Pelvira;

namespace Pelvira
{
    public class NotSupportedClassException : Exception
    {
        public NotSupportedClassException(string message, Exception inner)
            : base(message, inner)
        {

        }

        public NotSupportedClassException(string message)
            : base(message)
        {

        }

        public NotSupportedClassException()
            : base("Class is not supported in this platform configuration")
        {

        }
    }
}
