using System;
using Xbim.Common;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// The GlobalId of IFC: a GUID written as 22 characters of 64 digits (the first carrying two
    /// bits), as entities and project nodes keep it.
    /// </summary>
    public static class IfcGuidConverter
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        public static string ConvertToBase64(Guid guid)
        {
            return IfcGuidText.FromGuid(guid);
        }

        /// <summary>Throws FormatException for a text that is not a GlobalId.</summary>
        public static Guid ConvertFromBase64(string text)
        {
            Guid guid;
            if (!TryConvertFromBase64(text, out guid))
            {
                throw new FormatException(string.Format("'{0}' is not an IFC GlobalId.", text));
            }
            return guid;
        }

        /// <summary>False (and Guid.Empty) for null, a length other than 22, a character that is no digit or a first digit above 3.</summary>
        public static bool TryConvertFromBase64(string text, out Guid guid)
        {
            guid = Guid.Empty;
            if (text == null || text.Length != 22 || Digits.IndexOf(text[0]) > 3)
            {
                return false;
            }
            foreach (char c in text)
            {
                if (Digits.IndexOf(c) < 0)
                {
                    return false;
                }
            }
            guid = IfcGuidText.ToGuid(text);
            return true;
        }
    }
}
