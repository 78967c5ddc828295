/*
 * Assembly attribute, repeatable per assembly; the constructor discards the name it receives.
 */
using System;

namespace vc.cppcli.attributes.ao
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
