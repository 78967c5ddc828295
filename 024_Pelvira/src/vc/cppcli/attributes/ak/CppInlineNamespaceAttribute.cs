/*
 * Assembly attribute that may appear many times; its constructor ignores the given name.
 */
using System;

namespace vc.cppcli.attributes.ak
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
