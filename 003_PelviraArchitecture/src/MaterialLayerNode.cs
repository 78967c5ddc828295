/*
 * Persists one layer of a material layer collection: its width, priority, material name, hatch
 * line color and weight, and its position as Index. Each is stored as a project property with a
 * default. The hatch pattern itself is kept in a HatchNode child, of which only the first is used:
 * SetHatch writes it and GetHatch reads it back.
 */
using System.Drawing;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Constants;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class MaterialLayerNode : ArchNodeBase
    {
        public MaterialLayerNode(IHierarchycalRepository nodeRepository) : base(nodeRepository)
        {
        }

        public MaterialLayerNode(MaterialLayerCollectionNode owner) : base(owner)
        {
        }

        public double Width
        {
            get { return GetPrjProperty<double>(MaterialLayerPropertyName.Width, 0); }
            set { SetPrjProperty(MaterialLayerPropertyName.Width, value); }
        }

        public int Priority
        {
            // An unset priority reads as 1 and an unset width as 0.
            get { return GetPrjProperty(MaterialLayerPropertyName.Priority, 1); }
            set { SetPrjProperty(MaterialLayerPropertyName.Priority, value); }
        }

        public string MaterialName
        {
            get { return GetPrjProperty<string>(MaterialLayerPropertyName.MaterialName, null); }
            set { SetPrjProperty(MaterialLayerPropertyName.MaterialName, value); }
        }

        public Color HatchLineColor
        {
            get { return Color.FromArgb(GetPrjProperty(MaterialLayerPropertyName.HatchLineColor, 0)); }
            set { SetPrjProperty(MaterialLayerPropertyName.HatchLineColor, value.ToArgb()); }
        }

        public int HatchLineWeight
        {
            get { return GetPrjProperty(MaterialLayerPropertyName.HatchLineWeight, LineWeights.Default); }
            set { SetPrjProperty(MaterialLayerPropertyName.HatchLineWeight, value); }
        }

        /// <summary>
        /// Position within the owning collection, stored under layerIndex.
        /// MaterialLayerCollectionNode expects the values to run 0, 1, 2 and so on without gaps.
        /// </summary>
        public int Index
        {
            get { return GetPrjProperty(MaterialLayerPropertyName.Index, 0);}
            set { SetPrjProperty(MaterialLayerPropertyName.Index, value); }
        }

        public void SetHatch(Hatch hatch)
        {
            // A null hatch erases every HatchNode child, so GetHatch then returns null.
            if (hatch == null)
            {
                var existingHatches = GetChildren<HatchNode>(false);
                foreach (var existingHatch in existingHatches)
                {
                    existingHatch.Erase();
                }
            }
            else
            {
                // The first existing child is reused and overwritten field by field; if there is
                // none, a new child is created under this layer.
                var hatchNode = GetChildren<HatchNode>(false).FirstOrDefault() ?? new HatchNode(this);
                hatchNode.Angle = hatch.Angle;
                hatchNode.BackgroundColor = hatch.BackgroundColor;
                hatchNode.PatternName = hatch.PatternName;
                // An automatic origin is stored as no origin, which removes the key; GetHatch
                // turns the missing origin back into AutoOrigin true.
                hatchNode.Origin = hatch.AutoOrigin ? (Point3d?)null : hatch.Origin;
                hatchNode.PatternStyle = hatch.Style;
                hatchNode.TwinnedPattern = hatch.PatternDouble;
                hatchNode.PatternType = hatch.PattType;
                hatchNode.Scale = hatch.PatternScale;
                hatchNode.Spacing = hatch.Spacing;
            }
        }

        public Hatch GetHatch()
        {
            var hatchNode = GetChildren<HatchNode>(false).FirstOrDefault();
            if (hatchNode == null)
            {
                return null;
            }
            
            // AutoOrigin starts true and is cleared only when an origin was stored. For example, a
            // hatch saved with AutoOrigin false and origin (1, 2, 0) reads back with that origin
            // and AutoOrigin false.
            var hatch = new Hatch
            {
                Angle = hatchNode.Angle,
                BackgroundColor = hatchNode.BackgroundColor,
                PatternName = hatchNode.PatternName,
                Style = hatchNode.PatternStyle,
                PattType = hatchNode.PatternType,
                PatternScale = hatchNode.Scale,
                Spacing = hatchNode.Spacing,
                PatternDouble = hatchNode.TwinnedPattern,
                AutoOrigin = true
            };

            var origin = hatchNode.Origin;
            if (origin != null)
            {
                hatch.Origin = origin.Value;
                hatch.AutoOrigin = false;
            }

            return hatch;
        }

        /// <summary>
        /// Keys written to the repository; changing one strands values already saved under the old
        /// key.
        /// </summary>
        private static class MaterialLayerPropertyName
        {
            public const string Width = "width";

            public const string HatchLineColor = "hatchLineColor";

            public const string HatchLineWeight = "hatchLineWeight";

            public const string MaterialName = "materialName";

            public const string Priority = "priority";

            public const string Index = "layerIndex";
        }
    }
}
