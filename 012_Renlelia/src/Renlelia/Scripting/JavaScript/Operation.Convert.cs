/*
 * Conversion helpers exposed to JavaScript: an int to a native pointer, a script number or hex
 * string to a proxied long, and platform objects to their property-source or database-object
 * views, with null passed through.
 */
using System;
using System.Windows;

using Pelvira;
using Pelvira.DatabaseServices;

using NiL.JS.BaseLibrary;
using NiL.JS.Core;
using NiL.JS.Core.TypeProxing;

namespace Renlelia.Scripting.JavaScript
{
    partial class Convert
    {
        public static IntPtr intToPtr(int n)
        {
            return new IntPtr(n);
        }

        /// <summary>
        /// Convert double or hex string to long
        /// </summary>
        /// <param name="obj">parameter must have only index [0] filled</param>
        /// <returns>proxy of convert result</returns>
        public static JSObject ToLong(JSObject obj)
        {
            var r = obj.GetMember("0");
            var i = r.Value;
            if (i is string)
            {
                long l = 0;
                var s = (i as string);
                // Strings always parse as hex once an optional 0x or 0X prefix is removed: "0x1F"
                // and "1F" both give 31, and "10" gives 16, not 10. A failed parse leaves 0.
                long.TryParse((s.Length > 1 && s[0] == '0' && (s[1] == 'x' || s[1] == 'X')) ? s.Substring(2) : s, System.Globalization.NumberStyles.AllowHexSpecifier, null, out l);
                return TypeProxy.Proxy((Convert.Long)l);
            }
            // Other values pass through a double and the cast to long truncates toward zero, so
            // 3.9 gives 3 and -3.9 gives -3.
            return TypeProxy.Proxy((Convert.Long)(long)Tools.JSObjectToDouble(obj.GetMember("0")));
        }

        public static McPropertySource mcObjToPSource(McObject obj)
        {
            if (obj == null)
                return null;
            return obj.Cast<McPropertySource>();
        }

        public static McDbObject mcObjToMcDbObj(McObject obj)
        {
            if (obj == null)
                return null;
            return obj.Cast<McDbObject>();
        }
    }
}
