/*
 * Category attribute for properties and events whose text comes from Util.GetValue, looked up by
 * path when the attribute is built.
 */
using System;
using System.ComponentModel;
using Pelvira;

namespace Brilelio.ComponentModel
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class LocalizedCategory : CategoryAttribute
    {
        /// <summary>
        /// Without a default, the fallback passed to Util.GetValue is a message that quotes the
        /// path.
        /// </summary>
        public LocalizedCategory(string path)
        : base(Util.GetValue(path, "Resource not found: \"" + path + "\"").ToString())
        {}

        public LocalizedCategory(string path, string @default)
            : base(Util.GetValue(path, @default).ToString())
        {}
    }
}
