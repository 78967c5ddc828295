/*
 * Builds lookup tables that pair reinforcement enum values with display labels. Each method builds
 * a new dictionary on every call and reads labels from Resources.Strings at that moment, except
 * the grid types, whose labels are literals. Every method but the first returns a
 * SortedDictionary, so entries come out in ascending enum value regardless of the order written.
 * The first keeps its entries in the order listed and is keyed by flag combinations rather than
 * single values.
 */
using System;
using System.Collections.Generic;

namespace McKM
{
    public static class RfPropertiesUtils
    {
        /// <summary>
        /// Only the thirteen combinations listed are offered; any other mix of flags has no label
        /// here, so a new combination needs its own entry. In the labels, parentheses stand for
        /// Count and " / " separates the second-line part (Step or diameter class) from the first
        /// line. Mark and None stand alone, while Length appears only together with DiameterClass.
        /// </summary>
        public static OrderedDictionary<RfDistributionMarkFlags, string> GetLocalizedDesignationTypesVarians()
        {
            // make it in specified order
            return new OrderedDictionary<RfDistributionMarkFlags, string>
            {
                {
                    RfDistributionMarkFlags.None,
                    Resources.Strings.No
                },
                {
                    RfDistributionMarkFlags.Mark,
                    Resources.Strings.Mark
                },
                {
                    RfDistributionMarkFlags.Position,
                    Resources.Strings.Position
                },
                {
                    RfDistributionMarkFlags.Position | RfDistributionMarkFlags.Count,
                    string.Format("{0} ({1})", Resources.Strings.Position, Resources.Strings.Amount)
                },
                {
                    RfDistributionMarkFlags.Position | RfDistributionMarkFlags.SecondLineStep,
                    string.Format("{0} / {1}", Resources.Strings.Position, Resources.Strings.Step)
                },
                {
                    RfDistributionMarkFlags.Position | RfDistributionMarkFlags.Count | RfDistributionMarkFlags.SecondLineStep,
                    string.Format("{0} ({1}) / {2}", Resources.Strings.Position, Resources.Strings.Amount, Resources.Strings.Step)
                },
                {
                    RfDistributionMarkFlags.Position | RfDistributionMarkFlags.SecondLineDiameterClass,
                    string.Format("{0} / {1}", Resources.Strings.Position, Resources.Strings.Rf_DiameterClass)
                },
                {
                    RfDistributionMarkFlags.DiameterClass,
                    Resources.Strings.Rf_DiameterClass
                },
                {
                    RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Count,
                    string.Format("{0} ({1})", Resources.Strings.Rf_DiameterClass, Resources.Strings.Amount)
                },
                {
                    RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.SecondLineStep,
                    string.Format("{0} / {1}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Step)
                },
                {
                    RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Count | RfDistributionMarkFlags.SecondLineStep,
                    string.Format("{0} ({1}) / {2}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Amount, Resources.Strings.Step)
                },
                {
                    RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Length,
                    Resources.Strings.Rf_DiameterClassLength
                },
                {
                    RfDistributionMarkFlags.DiameterClass | RfDistributionMarkFlags.Length | RfDistributionMarkFlags.SecondLineStep,
                    string.Format("{0}, {1} / {2}", Resources.Strings.Rf_DiameterClass, Resources.Strings.Length, Resources.Strings.Step)
                }
            };
        }

        public static SortedDictionary<RfAlignmentMode, string> GetLocalizedFormationModes()
        {
            // SortedDictionary.Add throws ArgumentException on a duplicate key, so each enum value
            // may appear only once in these initializers.
            return new SortedDictionary<RfAlignmentMode, string>
            { 
                { RfAlignmentMode.Center, Resources.Strings.FromCenter },
                { RfAlignmentMode.LeftBottom, Resources.Strings.LeftBottom },
                { RfAlignmentMode.LeftMiddle, Resources.Strings.LeftCenter },
                { RfAlignmentMode.LeftTop, Resources.Strings.LeftTop },
                { RfAlignmentMode.RightBottom, Resources.Strings.RightBottom },
                { RfAlignmentMode.RightMiddle, Resources.Strings.RightCenter },
                { RfAlignmentMode.RightTop, Resources.Strings.RightTop },
                { RfAlignmentMode.TopMiddle, Resources.Strings.TopCenter },
                { RfAlignmentMode.BottomMiddle, Resources.Strings.BottomCenter }
            };
        }

        public static SortedDictionary<RfGridType, string> GetLocalizedGridTypes()
        {
            // These labels are fixed numbered literals, not resource strings, so they do not
            // change with the UI language; sorting still follows the enum values.
            return new SortedDictionary<RfGridType, string>
            {
                { RfGridType.HeavyLenghtwiseWork, "Тип - 1" },
                { RfGridType.HeavyBothWork, "Тип - 2" },
                { RfGridType.HeavyCrosswiseWork, "Тип - 3" },
                { RfGridType.Light, "Тип - 4" },
                { RfGridType.LightOffset, "Тип - 5" }
            };
        }

        public static SortedDictionary<RfPresentationMode, string> GetLocalizedPresentationModes()
        {
            // Returned sorted by enum value, so the listing order here does not decide what the
            // user sees.
            return new SortedDictionary<RfPresentationMode, string>
            { 
                { RfPresentationMode.FullView, Resources.Strings.FullView },
                { RfPresentationMode.FiniteBars, Resources.Strings.FiniteBars },
                { RfPresentationMode.Schematic, Resources.Strings.PresentType_Schematic },
                { RfPresentationMode.SourceObject, Resources.Strings.SourceObject }
            };
        }

        public static SortedDictionary<RfDistributionMarkType, string> GetLocalizedMarkNoteTypes()
        {
            // Three note styles, listed in enum order when enumerated.
            return new SortedDictionary<RfDistributionMarkType, string>
            { 
                { RfDistributionMarkType.Common, Resources.Strings.CommonNote },
                { RfDistributionMarkType.Comb, Resources.Strings.CombNote },
                { RfDistributionMarkType.Chain, Resources.Strings.ChainNote }
            };
        }

        public static SortedDictionary<RfProjectionView, string> GetLocalizedProjectionViews()
        {
            // The Section view sits among the orientation views; its position in the list depends
            // on its enum value, not on where it is written here.
            return new SortedDictionary<RfProjectionView, string>
            { 
                { RfProjectionView.Front, Resources.Strings.ViewOrientName_Front },
                { RfProjectionView.Back, Resources.Strings.ViewOrientName_Rear },
                { RfProjectionView.Section, Resources.Strings.Section },
                { RfProjectionView.Left, Resources.Strings.ViewOrientName_Left },
                { RfProjectionView.Right, Resources.Strings.ViewOrientName_Right },
                { RfProjectionView.Below, Resources.Strings.ViewOrientName_Bottom },
                { RfProjectionView.Above, Resources.Strings.ViewOrientName_Top }
            };
        }

        public static SortedDictionary<RfBarInstance.ViewType, string> GetLocalizedViewTypes()
        {
            // Two contour variants are told apart by their labels: one with an axis and one
            // without.
            return new SortedDictionary<RfBarInstance.ViewType, string>
            { 
                { RfBarInstance.ViewType.Line, Resources.Strings.Line },
                { RfBarInstance.ViewType.Fill, Resources.Strings.Fill },
                { RfBarInstance.ViewType.AxisContour, Resources.Strings.ContourWithAxis },
                { RfBarInstance.ViewType.Sketch, Resources.Strings.Outline },
                { RfBarInstance.ViewType.SimpleContour, Resources.Strings.Rf_ContourWithoutAxis },
                { RfBarInstance.ViewType.Hatch, Resources.Strings.Hatch }
            };
        }

        public static SortedDictionary<RfCalculationMode, string> GetLocalizedCalculationModes()
        {
            // Covers the two calculation modes that RfMetaBarEntry and SetBypassParams branch on.
            return new SortedDictionary<RfCalculationMode, string>
            {
                { RfCalculationMode.BySeparatePosition, Resources.Strings.BySeparatePosition },
                { RfCalculationMode.ByRunningMeters, Resources.Strings.ByRunningMeters }
            };
        }

        public static SortedDictionary<RfBypassType, string> GetLocalizedBypassTypes()
        {
            // Labels the three bypass types handled by the switch in SetBypassParams; None copies
            // no bypass data there.
            return new SortedDictionary<RfBypassType, string>
            {
                { RfBypassType.None, Resources.Strings.None },
                { RfBypassType.ByLength, Resources.Strings.BypassByLength },
                { RfBypassType.LengthCoefficient, Resources.Strings.LengthCoefficient }
            };
        }
    }
}
