/*
 * Display-name attribute for properties and events whose text comes from Util.GetValue, looked up
 * by path when the attribute is built.
 */
using System;
using System.ComponentModel;
using Pelvira;

namespace Brilelio.ComponentModel
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {

        public LocalizedDisplayNameAttribute(string path)
        : base(Util.GetValue(path, "Resource not found: \"" + path + "\"").ToString())
        {}

        /// <summary>
        /// The caller's default replaces the fallback message that quotes the path.
        /// </summary>
        public LocalizedDisplayNameAttribute(string path, string @default)
        : base(Util.GetValue(path, @default).ToString())
        {}
    }
}
