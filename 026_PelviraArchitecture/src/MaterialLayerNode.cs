/*
 * Stores one layer of a layered material as node properties, namely width, priority, material
 * name, hatch line colour and weight, and position index. The hatch pattern is kept in a HatchNode
 * child. SetHatch and GetHatch convert between a Hatch and that child, and each property read
 * returns its default when the stored value is missing.
 */
using System;
using System.Drawing;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.Constants;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Слой слоистого материала.
	/// </summary>
	internal class MaterialLayerNode : ArchNodeBase
	{
		public MaterialLayerNode(INodeStorage nodeStorage)
			: base(nodeStorage)
		{
		}

		public MaterialLayerNode(MaterialLayerCollectionNode owner)
			: base(owner)
		{
		}

		#region MaterialLayerNode properties

		/// <summary>
		/// Толщина слоя.
		/// </summary>
		public double Width
		{
			get { return GetProperty<double>(MaterialLayerPropertyName.Width, 0); }
			set { SetProperty(MaterialLayerPropertyName.Width, value); }
		}

		/// <summary>
		/// Приоритет при построении геометрии слоистого материала.
		/// </summary>
		public int Priority
		{
			// A missing priority reads as 1.
			get { return GetProperty<int>(MaterialLayerPropertyName.Priority, 1); }
			// The explicit int type argument selects the struct overload of SetProperty.
			set { SetProperty<int>(MaterialLayerPropertyName.Priority, value); }
		}

		/// <summary>
		/// Наименование материала слоя.
		/// </summary>
		public string MaterialName
		{
			get { return GetProperty<string>(MaterialLayerPropertyName.MaterialName, null); }
			set { SetProperty(MaterialLayerPropertyName.MaterialName, value); }
		}

		public Color HatchLineColor
		{
			// The colour is stored as an ARGB int, and a missing value becomes FromArgb(0), with
			// all four components zero.
			get { return Color.FromArgb(GetProperty(MaterialLayerPropertyName.HatchLineColor, 0)); }
			set { SetProperty(MaterialLayerPropertyName.HatchLineColor, value.ToArgb()); }
		}

		public int HatchLineWeight
		{
			get { return GetProperty(MaterialLayerPropertyName.HatchLineWeight, LineWeights.Default); }
			set { SetProperty(MaterialLayerPropertyName.HatchLineWeight, value); }
		}

		public int Index
		{
			// MaterialLayerCollectionNode sorts and checks layers by this value.
			get { return GetProperty(MaterialLayerPropertyName.Index, 0); }
			set { SetProperty(MaterialLayerPropertyName.Index, value); }
		}

		#endregion

		#region Hatch

		public void SetHatch(Hatch hatch)
		{
			// A null hatch erases every hatch child.
			if (hatch == null)
			{
				var hatches = GetChildren<HatchNode>(false);
				foreach (var node in hatches)
				{
					node.Erase();
				}
			}
			else
			{
				// The first existing hatch child is reused, or a new one is created, and only that
				// one is written.
				var hatchNode = GetChildren<HatchNode>(false).FirstOrDefault() ?? new HatchNode(this);
				hatchNode.Angle = hatch.Angle;
				hatchNode.BackgroundColor = hatch.BackgroundColor;
				hatchNode.PatternName = hatch.PatternName;
				// An automatic origin stores null, and the HatchNode setter then removes the
				// stored origin property.
				hatchNode.Origin = !hatch.AutoOrigin ? hatch.Origin : null;
				hatchNode.PatternStyle = hatch.Style;
				hatchNode.IsTwinnedPattern = hatch.PatternDouble;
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

			// AutoOrigin starts true and is turned off only when an origin is stored, mirroring
			// SetHatch.
			var hatch = new Hatch
			{
				Angle = hatchNode.Angle,
				BackgroundColor = hatchNode.BackgroundColor,
				PatternName = hatchNode.PatternName,
				Style = hatchNode.PatternStyle,
				PattType = hatchNode.PatternType,
				PatternScale = hatchNode.Scale,
				Spacing = hatchNode.Spacing,
				PatternDouble = hatchNode.IsTwinnedPattern,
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

		#endregion

		private static class MaterialLayerPropertyName
		{
			public const string Width = "width";
			public const string HatchLineColor = "hatchLineColor";
			public const string HatchLineWeight = "hatchLineWeight";
			public const string MaterialName = "materialName";
			public const string Priority = "priority";
			/// <summary>
			/// The stored key differs from the property's name.
			/// </summary>
			public const string Index = "layerIndex";
		}
	}
}
