/*
 * Assembly attribute allowed multiple times; the constructor keeps nothing of its name argument.
 */
using System;

namespace vc.cppcli.attributes.bb
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
