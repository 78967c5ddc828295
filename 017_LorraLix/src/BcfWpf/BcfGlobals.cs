/*
 * Shared constants for BCF file naming, versions and label lists, plus a helper that rewrites a
 * comma-separated label string into one canonical form. The static constructor fills TrueValue and
 * FalseValue from bool.ToString.
 */
using System;
using System.Text.RegularExpressions;

namespace BcfWpf
{
    public static class BcfGlobals
    {
        public static string TrueValue;
        public static string FalseValue;
        public const string DEFAULT_SNAPSHOT_NAME = "snapshot";
        public const string SNAPSHOT_PNG_EXTENSION_WITH_DOT = ".png";
        public const string DEFAULT_VIEWPOINT_NAME = "viewpoint";
        public const string VIEWPOINT_EXTENSION_WITH_DOT = ".bcfv";
        public const string BCF_VERSION_1_0 = "1.0";
        public const string BCF_VERSION_2_0 = "2.0";
        public const string BCF_VERSION_2_1 = "2.1";
        public const string EMPTY_COMPONENT_IFC_GUID = "0000000000000000000000";
        public const string COMMA = ",";
        public const string COMMA_SPACE = ", ";

        #region Public Methods

        public static string NormalizeLabelString(string labelString)
        {
            string normalizedLabelString = string.Empty;

            // Collapses every run of whitespace, tabs and newlines included, to one space; a null
            // labelString makes Regex.Replace throw ArgumentNullException.
            string labelString_noMultipleSpaces_noMultipleTabs = Regex.Replace(labelString, @"\s+", " "); // Should remove multi-spaces, multi-tabs, tabs and any spaces in any combination

            // Splits on comma-space or a bare comma and drops empty pieces, so a double comma
            // makes no empty label; for example ' a,\tb ,, c ' becomes ' a, b ,, c ', then ' a',
            // 'b ', 'c ', which are trimmed and rejoined as 'a, b, c'.
            string[] labels = labelString_noMultipleSpaces_noMultipleTabs.Split(new[] { COMMA_SPACE, COMMA }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0, l = labels.Length; i < l; i++)
            {
                string labelStringModified = labels[i].Trim();

                // Create string that has comma and space at the end or nothing at the end if last value
                if (l > 1 && i != l - 1)
                    normalizedLabelString = normalizedLabelString + labelStringModified + COMMA_SPACE;
                else
                    normalizedLabelString += labelStringModified;
            }

            return normalizedLabelString;
        }

        #endregion Public Methods

        static BcfGlobals()
        {
            var trueValueBool = true;
            var falseValueBool = false;
            TrueValue = trueValueBool.ToString();
            FalseValue = falseValueBool.ToString();
        }
    }
}
