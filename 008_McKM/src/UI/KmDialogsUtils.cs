using System;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Renlelia.Settings;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using McKM.UI.Models;
using Microsoft.Win32;
using System.Text;
using Pelvira.AplicationServices;

namespace McKM.UI
{
    public static class KmDialogsUtils
    {
        #region Registry

        private static string RegRootKey_KmDialogsUtils = "KmDialogsUtils";

        private static string RegKey_BaseFontSize = "BaseFontSize";

        /// <summary>
        /// Joins the module path and each segment with backslashes, so { "KmDialogsUtils" } gives
        /// "&lt;module path&gt;\KmDialogsUtils" under HKEY_CURRENT_USER; with no segments the
        /// module path itself is used.
        /// </summary>
        public static RegStorage GetRegStorage(params string[] strPathArr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(KmUtil.RegGetModulePath());

            for (int i = 0; i < strPathArr.Count(); i++)
            {
                sb.Append("\\");
                sb.Append(strPathArr[i]);
            }

            return new RegStorage(sb.ToString(), RegistryHive.CurrentUser);
        }

        /// <summary>
        /// Does nothing if either argument is null; otherwise the stored string is keyed by
        /// property.SystemName.
        /// </summary>
        public static void WriteToReg(RegStorage rs, KmMultiObjectsProperty property, object nullValue)
        {
            if (rs != null && property != null)
            {
                var value = property.GetValue();
                if (value == null)
                {
                    value = nullValue;
                }
                // Falls back first to nullValue and then to an empty string, so a key is always
                // written even when both are null.
                if (value == null)
                {
                    value = String.Empty;
                }
                rs[property.SystemName] = value.ToString();
            }
        }

        /// <summary>
        /// Returns true only when the key exists, holds a non-empty string and parses; in every
        /// other case bValue stays false and false is returned.
        /// </summary>
        public static bool RegRead_bool(RegStorage rs, string strKey, out bool bValue)
        {
            bValue = false;
            if (rs != null && !String.IsNullOrEmpty(strKey))
            {
                if (rs.ContainsKey(strKey))
                {
                    try
                    {
                        var s = rs[strKey] as string;
                        if (!String.IsNullOrEmpty(s))
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any letter case; any
                            // other text throws and is logged below.
                            bValue = Convert.ToBoolean(s);
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        McContext.DebugOutputMessage(ex);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when either argument is null, the key is empty or missing, or the stored
        /// value is not a string.
        /// </summary>
        public static string RegRead_string(RegStorage rs, KmMultiObjectsProperty property)
        {
            if (rs != null && property != null)
            {
                var key = property.SystemName;
                if (!String.IsNullOrEmpty(key))
                {
                    if (rs.ContainsKey(key))
                    {
                        return rs[key] as string;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reports nothing to the caller; on success the parsed value is pushed into the property
        /// through TryToSetValue, and parse errors are only logged.
        /// </summary>
        public static void RegRead_double(RegStorage rs, KmMultiObjectsProperty property)
        {
            if (rs != null && property != null)
            {
                var key = property.SystemName;
                if (key != null)
                {
                    if (rs.ContainsKey(key))
                    {
                        try
                        {
                            string s = rs[key] as string;
                            if (!String.IsNullOrEmpty(s))
                            {
                                double d = Convert.ToDouble(s);
                                property.TryToSetValue(d);
                            }
                        }
                        catch (Exception ex)
                        {
                            McContext.DebugOutputMessage(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The out value starts at 12 and keeps it unless the stored string parses; the return
        /// value tells whether the stored size was used.
        /// </summary>
        public static bool ReadBaseFontSizeFromRegistry(out double baseFontSizeValue)
        {
            baseFontSizeValue = 12;

            RegStorage rs = KmDialogsUtils.GetRegStorage(new string[] { RegRootKey_KmDialogsUtils });
            if (rs == null)
            {
                return false;
            }

            if (rs.ContainsKey(RegKey_BaseFontSize))
            {
                // Unlike the other readers, a parse failure here is swallowed without logging.
                try
                {
                    var s = rs[RegKey_BaseFontSize] as string;
                    if (!String.IsNullOrEmpty(s))
                    {
                        baseFontSizeValue = Convert.ToDouble(s);
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;

        }

        public static void WriteBaseFontSizeInRegistry(double baseFontSizeValue)
        {
            // Returns without writing when Pelvira.Util.FLE(baseFontSizeValue, 0) holds.
            if (Pelvira.Util.FLE(baseFontSizeValue, 0))
            {
                return;
            }

            RegStorage rs = KmDialogsUtils.GetRegStorage(new string[] { RegRootKey_KmDialogsUtils });
            if (rs == null)
            {
                return;
            }

            rs[RegKey_BaseFontSize] = baseFontSizeValue.ToString();
        }

        #endregion


        //
        // Разрешена ли перевязка двух объектов по их координатам по-z
        // т.е. разрешено ли удалять перемычку между такими объектами
        // Разрещается, если оба объекты находятся на одном этаже
        // Объект на 18м этаже не может относиться к 17му этажу
        //

        private const double SEGMENT_STEP = 2000;

        private const double NOT_CROSSED = -0.12345;

        private const double CROSS_ALL_SEGVENT = 1.0e5;

        private const double LOWEST_SEGMENT = -1.0e5;

        private const double HIGH_SEGMENT_BASE = 2.0e4;

        public const double UNKNOWNVALUE = -0.12345; // can not have this values

        public static bool objInSameZSegment(double obj1, double obj2)
        {
            // Integer truncation puts each 2000-wide band in one segment: 3500 and 3900 both give
            // 1 (true), while 3500 and 4100 give 1 and 2 (false); truncation toward zero makes
            // -1500 and 1500 both 0.
            bool ret = (int)(obj1 / SEGMENT_STEP) == (int)(obj2 / SEGMENT_STEP);

            // Values at or beyond ±1e5 count as matching any segment; the checks after this one
            // can still turn the result to false.
            if ((obj1 >= CROSS_ALL_SEGVENT) || (obj2 >= CROSS_ALL_SEGVENT))
            {
                ret = true;
            }

            if ((obj1 <= LOWEST_SEGMENT) || (obj2 <= LOWEST_SEGMENT))
            {
                ret = true;
            }

            // These checks come last so they override the range rules: an unknown value or two
            // exactly equal coordinates always give false.
            if (obj1 == UNKNOWNVALUE)
                ret = false;

            if (obj2 == UNKNOWNVALUE)
                ret = false;

            // not same object
            if (obj1 == obj2)
                ret = false;

            return ret;
        }
    }
}
