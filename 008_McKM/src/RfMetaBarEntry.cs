/*
 * Describes one reinforcing bar line in a bar list and derives its quantities from count, length,
 * diameter, mass per unit and bypass settings. SetBypassParams copies bypass data from an area or
 * grid distribution. GetCalcBypassLength turns length, count and those settings into a running
 * length scaled by 0.001, and GetMass, GetCalcAmount and GetAnnotation all build on it. TryMerge
 * changes this entry in place, while GetClone gives an independent copy to merge into. The fields
 * are public and unchecked, and every method reads them at call time.
 */
using System;
using Pelvira.Projects;

namespace McKM
{
    public class RfMetaBarEntry
    {
        public string m_sStandard = "";
        public string m_sClass = "";
        public string m_sMaterial = "";
        public string m_sDesignation = "";

        public string m_sStrBypassLength = "";
        public string m_sStrLengthCoefficient = "";

        public string m_position = "";

        /// <summary>
        /// Starts at -1 until a caller assigns it; GetClone copies it as it stands.
        /// </summary>
        public int m_iDistribIdx = -1;

        public int m_iCount;
        public double m_rDiameter;
        public double m_rMassPerUnit;
        public double m_rLength;
        /// <summary>
        /// GetCalcBypassLength divides the scaled running length by this value to count bypasses;
        /// zero or less turns bypass counting off.
        /// </summary>
        public double m_rDispatchLength;


        public RfCalculationMode m_calcMode;
        /// <summary>
        /// Passed to RfMetaBar.GetDenomination, so by default the name includes both the size and
        /// the length parts.
        /// </summary>
        public RfDenominationFlags m_denomFlags = (RfDenominationFlags.Size | RfDenominationFlags.Length);
        public RfAnnotationType m_annotationType;

        public string GetDenomination()
        {
            // Delegates to the static RfMetaBar.GetDenomination with this entry's mode, flags,
            // diameter, class and length, plus a fixed resource label.
            return RfMetaBar.GetDenomination(
                m_calcMode,
                m_denomFlags,
                McKM.Resources.Strings.Rf_ReinforsPart,
                m_rDiameter,
                m_sClass,
                m_rLength);
        }

        public string GetAnnotation()
        {
            switch (m_annotationType)
            {
                case RfAnnotationType.Material:
                    {
                        return m_sMaterial;
                    }

                case RfAnnotationType.Length:
                    {
                        // Rounded to two decimals; ToString without arguments uses the current
                        // culture, so the decimal separator follows the user's locale.
                        return Math.Round(m_rLength, 2).ToString();
                    }

                case RfAnnotationType.Mass:
                    {
                        // Uses GetMass, so any bypass or coefficient added by GetCalcBypassLength
                        // is included in the annotated mass.
                        string sMass = Math.Round(GetMass(), 2).ToString();
                        return string.Format("{0} {1}", sMass, McKM.Resources.Strings.Units_kg);
                    }

                default:
                    {
                        return "";
                    }
            }
        }

        public double GetCalcAmount()
        {
            // In running-meter mode the amount is the total scaled length including bypasses; in
            // any other mode it is the piece count.
            if (m_calcMode == RfCalculationMode.ByRunningMeters)
            {
                return GetCalcBypassLength();
            }

            return m_iCount;
        }

        public double GetPartCalcMass()
        {
            if (m_calcMode == RfCalculationMode.ByRunningMeters)
            {
                // In running-meter mode the mass per unit is returned unchanged; otherwise one
                // piece weighs mass per unit times length times 0.001, e.g. 0.888 × 6000 × 0.001 =
                // 5.328.
                return m_rMassPerUnit;
            }

            return m_rMassPerUnit * m_rLength * 0.001;
        }

        public double GetMass()
        {
            // Uses the bypass-adjusted running length whatever the calculation mode, e.g. 0.888 ×
            // 12.96 = 11.508.
            return m_rMassPerUnit * GetCalcBypassLength();
        }

        /// <summary>
        /// Merges only bars of the same standard, class and diameter; the running lengths of both
        /// entries are summed into one bar of that length, and the mass per unit and lap settings
        /// of the other entry are dropped.
        /// </summary>
        public bool TryMerge(RfMetaBarEntry other)
        {
            // A self-merge is rejected because it would double this entry's length.
            if (other == null || other == this)
            {
                return false;
            }

            if (other.m_sStandard != m_sStandard)
            {
                return false;
            }

            if (other.m_sClass != m_sClass)
            {
                return false;
            }

            // Diameters are compared with FEQ, a tolerance test, rather than exact equality.
            if (!Pelvira.Util.FEQ(other.m_rDiameter, m_rDiameter))
            {
                return false;
            }

            // Total running length is kept while the pieces collapse into one: 3 × 1000 plus 2 ×
            // 500 gives length 4000 with count 1. The length must be computed before the count is
            // reset.
            m_rLength = m_rLength * m_iCount + other.m_rLength * other.m_iCount;
            m_iCount = 1;

            return true;
        }

        public RfMetaBarEntry GetClone()
        {
            // Copies every field; strings are immutable, so later changes to either entry leave
            // the other as it was.
            return new RfMetaBarEntry()
            {
                m_iCount = m_iCount,
                m_sStandard = m_sStandard,
                m_sClass = m_sClass,
                m_rDiameter = m_rDiameter,
                m_rMassPerUnit = m_rMassPerUnit,
                m_sMaterial = m_sMaterial,
                m_rLength = m_rLength,
                m_calcMode = m_calcMode,
                m_denomFlags = m_denomFlags,
                m_annotationType = m_annotationType,
                m_sDesignation = m_sDesignation,
                m_rDispatchLength = m_rDispatchLength,
                m_sStrBypassLength = m_sStrBypassLength,
                m_sStrLengthCoefficient = m_sStrLengthCoefficient,
                m_position = m_position,
                m_iDistribIdx = m_iDistribIdx
            };
        }

        public double GetBypassLength()
        {
            return ParseDiameterFactor(m_sStrBypassLength);
        }

        public double GetLengthCoefficient()
        {
            return ParseDiameterFactor(m_sStrLengthCoefficient);
        }

        /// <summary>
        /// TryParseDiameterFactor also reports whether the value is relative. A relative factor is
        /// multiplied by the diameter, e.g. 30 with diameter 12 gives 360; an absolute value passes
        /// through; an empty or unparsable string gives 0.
        /// </summary>
        public double ParseDiameterFactor(string sValue)
        {
            double coeff;
            bool relative;

            if (!RfUtil.TryParseDiameterFactor(sValue, out coeff, out relative))
                return 0.0;

            if (!relative)
                return coeff;

            return coeff * m_rDiameter;
        }

        public double GetCalcBypassLength()
        {
            // Example: length 3000 and count 4 give 12000 × 0.001 = 12.
            double baseLength = (m_rLength * m_iCount) * 0.001;

            // A coefficient wins over bypass-by-length; if its string is set but does not parse,
            // the coefficient is 0 and so is the whole result.
            if (!string.IsNullOrEmpty(m_sStrLengthCoefficient))
                return baseLength * GetLengthCoefficient();

            if (string.IsNullOrEmpty(m_sStrBypassLength))
                return baseLength;

            double dispatchLength = m_rDispatchLength;

            // Without a positive dispatch length there is nothing to divide by, so the plain
            // length is returned.
            if (Pelvira.Util.FLE(dispatchLength, 0.0))
                return baseLength;

            // Continuing the example with dispatch length 5: ceil(12 / 5) − 1 = 3 − 1 = 2
            // bypasses. An exact multiple such as 10 / 5 gives 2 − 1 = 1.
            double bypassCount = baseLength / dispatchLength;
            bypassCount = Math.Ceiling(bypassCount) - 1.0;

            // Negative only when the base length is zero or less, since ceil(0) − 1 = −1.
            if (Pelvira.Util.FLT(bypassCount, 0.0))
                return baseLength;

            // Two bypasses of 480 add 2 × 480 × 0.001 = 0.96, giving 12.96.
            double bypassLength = (bypassCount * GetBypassLength()) * 0.001;

            return baseLength + bypassLength;
        }

        public bool SetBypassParams(RfMetaArea.RfInnerMetaDistrib metaAreaDistrib)
        {
            if (metaAreaDistrib == null)
            {
                return false;
            }

            // Separate-position distributions get no bypass data and report false.
            if (metaAreaDistrib.m_area.CalcMode == RfCalculationMode.BySeparatePosition)
            {
                return false;
            }

            // Only the fields of the chosen type are written; fields set by an earlier call keep
            // their values.
            switch (metaAreaDistrib.BypassType)
            {
                case RfBypassType.None:
                    {
                        // nothing to do
                        break;
                    }

                case RfBypassType.ByLength:
                    {
                        m_rDispatchLength = metaAreaDistrib.DispatchLength;
                        m_sStrBypassLength = metaAreaDistrib.StrBypassLength;
                        break;
                    }

                case RfBypassType.LengthCoefficient:
                    {
                        m_sStrLengthCoefficient = metaAreaDistrib.StrLengthCoefficient;
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            // True means the distribution was accepted, even for None, where nothing is copied.
            return true;
        }

        /// <summary>
        /// Mirrors the area overload for grid distributions, with the same rejections and the same
        /// field updates.
        /// </summary>
        public bool SetBypassParams(RfMetaGrid.RfInnerMetaDistrib metaGridDistrib)
        {
            if (metaGridDistrib == null)
            {
                return false;
            }

            if (metaGridDistrib.m_grid.CalcMode == RfCalculationMode.BySeparatePosition)
            {
                return false;
            }

            switch (metaGridDistrib.BypassType)
            {
                case RfBypassType.None:
                    {
                        // nothing to do
                        break;
                    }

                case RfBypassType.ByLength:
                    {
                        m_rDispatchLength = metaGridDistrib.DispatchLength;
                        m_sStrBypassLength = metaGridDistrib.StrBypassLength;
                        break;
                    }

                case RfBypassType.LengthCoefficient:
                    {
                        m_sStrLengthCoefficient = metaGridDistrib.StrLengthCoefficient;
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            return true;
        }

        internal object GetPropertyForFormat(string sTag)
        {
            // Tags match exactly and are case-sensitive. The tag that returns m_rMassPerUnit gives
            // the per-unit value, not GetMass. Unknown tags yield an empty string rather than
            // null.
            switch (sTag)
            {
                case "диаметр":
                    return m_rDiameter;
                case "класс":
                    return m_sClass;
                case "количество":
                    return m_iCount;
                case "гост":
                    return m_sStandard;
                case "длина":
                    return m_rLength;
                case "масса":
                    return m_rMassPerUnit;
            }

            return "";
        }
    }
}
