/*
 * Stores an ordered set of material layers as child nodes and converts between those nodes and an
 * in-memory MaterialLayerCollection. Writing Materials erases every layer child, then writes one
 * MaterialLayerNode per layer with its index, width, priority, material name and hatch. Reading
 * rebuilds fresh MaterialLayer objects ordered by the stored index. Each layer keeps its hatch
 * pattern in one child HatchNode, while the hatch line color and weight sit on the layer node
 * itself. Values are read and written by string keys through the base class property accessors, so
 * the key constants decide which stored data is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    internal class MaterialLayerCollectionNode : ProjectArchNodeBase, IMaterialLayerCollectionNode
    {
        public MaterialLayerCollectionNode(MaterialsObjectProjectStorer parent)
            : base(parent)
        {
        }

        public MaterialLayerCollectionNode(MaterialGroupNode parent)
            : base(parent)
        {
        }

        public MaterialLayerCollectionNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public MaterialLayerCollection Materials
        {
            get
            {
                // Each read builds a new collection, so changing it leaves the nodes untouched
                // until it is assigned back to Materials.
                MaterialLayerCollection materialLayers = new MaterialLayerCollection();
                // Sorting by the stored Index, not by child order, fixes the layer sequence; null
                // entries are skipped.
                IEnumerable<MaterialLayerNode> materialLayerNodes = GetChildren<MaterialLayerNode>()
                    .Where(layer => layer != null).OrderBy(layer => layer.Index);
                int expectedLayerIndex = 0;
                foreach (var materialLayerNode in materialLayerNodes)
                {
                    // Indices are expected to run 0, 1, 2 without gaps. For stored indices 0, 1, 3
                    // the third layer is expected at 2, so a message is written, but the layer is
                    // still added as the third item. Indices 0, 0, 1 log twice, because the
                    // expected value moves on after every layer.
                    if (materialLayerNode.Index != expectedLayerIndex)
                    {
                        ErrorManager.OutputMessage(string.Format("Wrong material layer index was found in {0} (ID={1}). " +
                                                                 "Expected index: {2}. Actual index: {3}.",
                            GetType(), Id, expectedLayerIndex, materialLayerNode.Index));
                    }
                    ++expectedLayerIndex;

                    MaterialLayer materialLayer = GetMaterialLayer(materialLayerNode);
                    materialLayers.Add(materialLayer);
                }

                return materialLayers;
            }
            set
            {
                // remove existing layers
                foreach (var materialLayerNode in GetChildren<MaterialLayerNode>())
                {
                    materialLayerNode.Erase();
                }

                // set new material properties
                if (value != null)
                {
                    int layerIndex = 0;
                    // Layers are written with indices 0 to Count-1 in list order, which is the
                    // gapless sequence the getter checks for.
                    for (int i = 0; i < value.Count; ++i)
                    {
                        AddMaterialLayer(value[i], layerIndex);
                        ++layerIndex;
                    }
                }
            }
        }

        public bool ComponentsAreReversed
        {
            // The getter always returns false, and setting any value throws
            // InvalidOperationException.
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        private MaterialGroupNode MaterialGroup
        {
            get { return NodeStorage.GetFirstAncestor<MaterialGroupNode>(HierarchyAscendStartsWith.Parent); }
        }

        private void AddMaterialLayer(MaterialLayer materialLayer, int layerIndex)
        {
            MaterialLayerNode layerNode = new MaterialLayerNode(this)
            {
                Index = layerIndex,
                Width = materialLayer.Width,
                Priority = materialLayer.Priority
            };
            ArchMaterial material = materialLayer.Material;
            // A layer without a material stores a null name, which the reader treats like an empty
            // name and leaves the material unset.
            layerNode.MaterialName = material == null ? null : material.Name;

            // The layer's own hatch wins, and the material's hatch is used only when the layer has
            // none. After a save and reload, that material hatch therefore comes back as the
            // layer's own hatch.
            var hatch = materialLayer.Hatch;
            if (hatch == null && material!=null)
            {
                hatch = material.Hatch;
            }
            // With no hatch at all, SetHatch is not called, so no HatchNode child is created and
            // the line color and weight keep their defaults.
            if (hatch != null)
            {
                layerNode.HatchLineColor = hatch.Color;
                layerNode.HatchLineWeight = hatch.Weight;
                layerNode.SetHatch(hatch.HatchGeom);
            }
        }

        /// <summary>
        /// Rebuilds a layer from stored values only. The material is restored by name alone, with
        /// an empty string, zero and null for its other arguments, so no material data other than
        /// the name is read back here.
        /// </summary>
        private static MaterialLayer GetMaterialLayer(MaterialLayerNode materialLayer)
        {
            MaterialLayer reconstructed = new MaterialLayer
            {
                Width = materialLayer.Width,
                Priority = materialLayer.Priority
            };
            
            string materialName = materialLayer.MaterialName;
            if (!string.IsNullOrEmpty(materialName))
            {
                reconstructed.Material = new ArchMaterial(materialName, String.Empty, 0, null);
            }

            Hatch componentHatch = materialLayer.GetHatch();
            // The stored hatch is wrapped in an EntityGeometry together with the line color and
            // weight kept on the layer node. Without a HatchNode the layer's Hatch is null.
            var hatch = componentHatch != null ? new EntityGeometry(componentHatch)
            {
                Color = materialLayer.HatchLineColor,
                Weight = materialLayer.HatchLineWeight
            } : null;
            reconstructed.Hatch = hatch;

            return reconstructed;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One stored material layer. Unset properties read back as width 0.0, priority 1, index 0 and
    /// no material name.
    /// </summary>
    internal class MaterialLayerNode:ArchNodeBase
    {
        public MaterialLayerNode(INodeStorage nodeStorage) : base(nodeStorage) { }

        public MaterialLayerNode(MaterialLayerCollectionNode owner) : base(owner){}

        public double Width
        {
            get { return GetProperty(MaterialLayerPropertyName.Width, 0.0); }
            set { SetProperty(MaterialLayerPropertyName.Width, value); }
        }

        public int Priority
        {
            get { return GetProperty(MaterialLayerPropertyName.Priority, 1); }
            set { SetProperty(MaterialLayerPropertyName.Priority, value); }
        }

        public string MaterialName
        {
            get { return GetProperty(MaterialLayerPropertyName.MaterialName, default(string)); }
            set { SetProperty(MaterialLayerPropertyName.MaterialName, value); }
        }

        /// <summary>
        /// The color is stored as its 32-bit ARGB value and rebuilt with Color.FromArgb. A named
        /// color such as Color.Red therefore comes back as an unnamed color that does not compare
        /// equal to Color.Red, and an unset value reads as transparent black (ARGB 0).
        /// </summary>
        public System.Drawing.Color HatchLineColor
        {
            get { return System.Drawing.Color.FromArgb(GetProperty(MaterialLayerPropertyName.HatchLineColor, 0)); }
            set { SetProperty(MaterialLayerPropertyName.HatchLineColor, value.ToArgb()); }
        }

        public int HatchLineWeight
        {
            get { return GetProperty(MaterialLayerPropertyName.HatchLineWeight, -5); }
            set { SetProperty(MaterialLayerPropertyName.HatchLineWeight, value); }
        }

        public int Index
        {
            get { return GetProperty(MaterialLayerPropertyName.Index, 0); }
            set { SetProperty(MaterialLayerPropertyName.Index, value); }
        }

        /// <summary>
        /// Maintains at most one HatchNode child. Null erases every hatch child; any other value
        /// overwrites the first existing hatch child or creates a new one.
        /// </summary>
        public void SetHatch(Hatch hatch)
        {
            if (hatch == null)
            {
                foreach (HatchNode hatchNode in GetChildren<HatchNode>())
                {
                    hatchNode.Erase();
                }
                return;
            }


            HatchNode hatchContainer = GetChildren<HatchNode>().FirstOrDefault() ?? new HatchNode(this);
            hatchContainer.Angle = hatch.Angle;
            hatchContainer.BackgroundColor = hatch.BackgroundColor;
            hatchContainer.PatternName = hatch.PatternName;
            // An automatic origin is stored as a missing origin, because the Origin setter removes
            // the property. GetHatch turns that back into AutoOrigin true.
            hatchContainer.Origin = hatch.AutoOrigin ? (Point3d?)null : hatch.Origin;
            hatchContainer.PatternStyle = hatch.Style;
            hatchContainer.IsTwinnedPattern = hatch.PatternDouble;
            hatchContainer.PatternType = hatch.PattType;
            hatchContainer.Scale = hatch.PatternScale;
            hatchContainer.Spacing = hatch.Spacing;
        }

        public Hatch GetHatch()
        {
            HatchNode hatchContainer = GetChildren<HatchNode>().FirstOrDefault();
            if (hatchContainer == null)
            {
                return null; // no hatch pattern
            }

            Hatch result = new Hatch
            {
                Angle = hatchContainer.Angle,
                BackgroundColor = hatchContainer.BackgroundColor,
                PatternName = hatchContainer.PatternName,
                Style = hatchContainer.PatternStyle,
                PattType = hatchContainer.PatternType,
                PatternScale = hatchContainer.Scale,
                Spacing = hatchContainer.Spacing,
                PatternDouble = hatchContainer.IsTwinnedPattern,
                AutoOrigin = true
            };
            

            if (hatchContainer.Origin != null)
            {
                result.Origin = hatchContainer.Origin.Value;
                result.AutoOrigin = false;
            }

            return result;
        }

        // ReSharper disable once ClassNeverInstantiated.Local
        private static class MaterialLayerPropertyName
        {
            /// <summary>
            /// These strings are the keys the values are stored under; renaming one stops the
            /// getters from finding values already stored under the old key.
            /// </summary>
            public const string Width = "width";
            public const string HatchLineColor = "hatchLineColor";
            public const string HatchLineWeight = "hatchLineWeight";
            public const string MaterialName = "materialName";
            public const string Priority = "priority";
            public const string Index = "layerIndex";
        }
    }

    /// <summary>
    /// Stores one hatch pattern as properties. Unset values read as angle 0, scale 1, spacing 1, no
    /// twinned pattern, style Normal and type User.
    /// </summary>
    internal class HatchNode : ArchNodeBase
    {
        public HatchNode(INodeStorage nodeStorage) : base(nodeStorage) { }

        public HatchNode(MaterialLayerNode owner) : base(owner){}

        public double Angle
        {
            get { return GetProperty(HatchPropertyName.Angle, 0.0); }
            set {SetProperty(HatchPropertyName.Angle, value); }
        }

        public double Scale
        {
            get { return GetProperty(HatchPropertyName.Scale, 1.0); }
            set { SetProperty(HatchPropertyName.Scale, value); }
        }

        public double Spacing
        {
            get { return GetProperty(HatchPropertyName.Spacing, 1.0); }
            set { SetProperty(HatchPropertyName.Spacing, value); }
        }

        public bool IsTwinnedPattern
        {
            get { return GetProperty(HatchPropertyName.TwinnedPattern, false); }
            set { SetProperty(HatchPropertyName.TwinnedPattern, value); }
        }

        public string PatternName
        {
            get { return GetProperty(HatchPropertyName.PatternName, default(string)); }
            set { SetProperty(HatchPropertyName.PatternName, value); }
        }

        /// <summary>
        /// Stored as an ARGB integer like the layer's line color, so color names are lost on
        /// reading in the same way.
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get { return System.Drawing.Color.FromArgb(GetProperty(HatchPropertyName.BackgroundColor, 0)); }
            set { SetProperty(HatchPropertyName.BackgroundColor, value.ToArgb()); }
        }

        public HatchStyle PatternStyle
        {
            get { return GetProperty(HatchPropertyName.PatternStyle, HatchStyle.Normal); }
            set { SetProperty(HatchPropertyName.PatternStyle, value); }
        }

        public PatternType PatternType
        {
            get { return GetProperty(HatchPropertyName.PatternType, PatternType.User); }
            set { SetProperty(HatchPropertyName.PatternType, value); }
        }

        public Point3d? Origin
        {
            get { return GetProperty(HatchPropertyName.Origin, default(Point3d?)); }
            // Null removes the stored property instead of writing a null. The getter then returns
            // null through its default, so an absent origin means an automatic origin.
            set
            {
                if (value != null)
                {
                    SetProperty(HatchPropertyName.Origin, value.Value);
                }
                else
                {
                    NodeStorage.RemovePrjProperty(HatchPropertyName.Origin);
                }
            }
        }

        // ReSharper disable once ClassNeverInstantiated.Local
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
