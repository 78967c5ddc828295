/*
 * Repeatable assembly attribute; the constructor ignores its single string argument and stores
 * nothing.
 */
using System;

namespace vc.cppcli.attributes.w
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
    internal class CppInlineNamespaceAttribute : System.Attribute
    {
        public CppInlineNamespaceAttribute(string A_0)
        {
        }
    }
}
