/*
 * Holds a comparison filter made of a name, a condition word and a value to compare against. The
 * two ConvertCondition overloads map between the condition words and the native JsCondition enum.
 * Both fall back to Equal. The string direction does so for null, empty or unknown text, and the
 * enum direction for any value outside the six cases. A conversion therefore never fails, but a
 * misspelt condition becomes an equality test.
 */
using System;

namespace Pelvira.Bim
{
    public class JsConditionFilter
    {
        string _Name;
        string _Condition;
        object _Value;

        /// <summary>
        /// Value starts null, and Name and Condition start empty. An empty Condition converts to
        /// Equal.
        /// </summary>
        public JsConditionFilter()
        {
            _Name = "";
            _Condition = "";
            _Value = null;
        }

        /// <summary>
        /// These are the words stored in Condition. ConvertCondition(string) matches them ignoring
        /// case.
        /// </summary>
        public const string Equal = "Equal";
        public const string NotEqual = "NotEqual";
        public const string Greater = "Greater";
        public const string GreaterOrEqual = "GreaterOrEqual";
        public const string Less = "Less";
        public const string LessOrEqual = "LessOrEqual";

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public string Condition
        {
            get
            {
                return _Condition;
            }
            set
            {
                _Condition = value;
            }
        }

        public object Value
        {
            get
            {
                return _Value;
            }

            set
            {
                _Value = value;
            }
        }

        internal static string ConvertCondition(McJsConditionFilter.JsCondition cond)
        {
            switch (cond)
            {
                case McJsConditionFilter.JsCondition.Equal:
                    return Equal;

                case McJsConditionFilter.JsCondition.NotEqual:
                    return NotEqual;

                case McJsConditionFilter.JsCondition.Greater:
                    return Greater;

                case McJsConditionFilter.JsCondition.GreaterOrEqual:
                    return GreaterOrEqual;

                case McJsConditionFilter.JsCondition.Less:
                    return Less;

                case McJsConditionFilter.JsCondition.LessOrEqual:
                    return LessOrEqual;

            }
            // Reached only for an enum value outside the six cases, such as a number cast into the
            // enum.
            return Equal;

        }

        internal static McJsConditionFilter.JsCondition ConvertCondition(string sCondition)
        {
            // Null and empty text return Equal before ToLower, so no null dereference occurs.
            if (string.IsNullOrEmpty(sCondition))
                return McJsConditionFilter.JsCondition.Equal;
            McJsConditionFilter.JsCondition cond = McJsConditionFilter.JsCondition.Equal;
            // Both sides are lowered before the exact comparisons, so "GREATEROREQUAL" and
            // "greaterOrEqual" both give GreaterOrEqual. Because each test is an exact match,
            // "Greater" never matches the longer words, and the order of the tests does not
            // matter.
            string str = sCondition.ToLower();
            if (str == Equal.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.Equal;
            }
            else if (str == NotEqual.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.NotEqual;
            }
            else if (str == Greater.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.Greater;
            }
            else if (str == GreaterOrEqual.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.GreaterOrEqual;
            }
            else if (str == Less.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.Less;
            }
            else if (str == LessOrEqual.ToLower())
            {
                cond = McJsConditionFilter.JsCondition.LessOrEqual;
            }
            // Unmatched text such as "Between" leaves cond at its starting value, Equal.
            return cond;
        }

    }
}
