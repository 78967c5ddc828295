/*
 * Persists the hatch pattern settings of one material layer as project properties of a hierarchy
 * node. Each property maps to a string key in HatchPropertyName and supplies its own default when
 * nothing is stored. MaterialLayerNode copies a Hatch into these properties and rebuilds one from
 * them.
 */
using System.Drawing;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class HatchNode : ArchNodeBase
    {
        public HatchNode(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        public HatchNode(MaterialLayerNode owner)
            : base(owner)
        {
        }

        public double Angle
        {
            get { return GetPrjProperty(HatchPropertyName.Angle, 0d); }
            set { SetPrjProperty(HatchPropertyName.Angle, value); }
        }

        public double Scale
        {
            // Scale and Spacing default to 1 and Angle to 0, so a node with no stored values reads
            // as an unrotated pattern at unit scale.
            get { return GetPrjProperty(HatchPropertyName.Scale,1d); }
            set { SetPrjProperty(HatchPropertyName.Scale, value); }
        }

        public double Spacing
        {
            get { return GetPrjProperty(HatchPropertyName.Spacing, 1d); }
            set { SetPrjProperty(HatchPropertyName.Spacing, value); }
        }

        public bool TwinnedPattern
        {
            get { return GetPrjProperty(HatchPropertyName.TwinnedPattern, false); }
            set { SetPrjProperty(HatchPropertyName.TwinnedPattern, value); }
        }

        public string PatternName
        {
            get { return GetPrjProperty<string>(HatchPropertyName.PatternName, null); }
            set { SetPrjProperty(HatchPropertyName.PatternName, value); }
        }

        public Color BackgroundColor
        {
            // Colors are stored as ARGB integers; with nothing stored, the default 0 gives
            // Color.FromArgb(0), whose alpha is zero.
            get { return Color.FromArgb(GetPrjProperty(HatchPropertyName.BackgroundColor, 0)); }
            set { SetPrjProperty(HatchPropertyName.BackgroundColor, value.ToArgb()); }
        }

        public HatchStyle PatternStyle
        {
            get { return GetPrjProperty(HatchPropertyName.PatternStyle, default(HatchStyle)); }
            set { SetPrjProperty(HatchPropertyName.PatternStyle, value); }
        }

        public PatternType PatternType
        {
            get { return GetPrjProperty<PatternType>(HatchPropertyName.PatternType, default(PatternType)); }
            set { SetPrjProperty(HatchPropertyName.PatternType, value); }
        }

        /// <summary>
        /// Null means no fixed origin. The setter removes the stored key instead of writing null,
        /// so the getter's null default comes back on the next read.
        /// </summary>
        public Point3d? Origin
        {
            get
            {
                return GetPrjProperty<Point3d?>(HatchPropertyName.Origin, null);
            }
            set
            {
                if (value == null)
                {
                    NodeRepository.RemovePrjProperty(HatchPropertyName.Origin);
                }
                else
                {
                    SetPrjProperty(HatchPropertyName.Origin, value.Value);
                }
            }
        }

        /// <summary>
        /// Key names written to the repository. Renaming one leaves values saved under the old key
        /// unreadable by these properties.
        /// </summary>
        private static class HatchPropertyName
        {
            public const string PatternName = "patternName";

            public const string PatternType = "patternType";
            
            public const string Scale = "scale";

            public const string TwinnedPattern = "twinnedPattern";

            public const string Angle = "angle";

            public const string Spacing = "spacing";

            public const string PatternStyle = "patternStyle";

            public const string BackgroundColor = "backgroundColor";

            public const string Origin = "origin";
        }
    }
}
