/*
 * Binds a material layer set through an IFC layer set usage, which holds the layer direction, the
 * direction sense and an offset from the reference line. The usage references the underlying IFC
 * layer set rather than copying it. The justify-based constructor turns a justification into an
 * offset before chaining to the model constructor, and Justify turns the stored offset back into a
 * justification. Layers, thickness and name are all read through ForLayerSet.
 */
namespace LorreVan
{
	using System;
	using Pelvira.Bim;
	using Xbim.Ifc4.Interfaces;
	using Xbim.Ifc4.MaterialResource;
	using Xbim.Ifc4.MeasureResource;
	using Xbim.Ifc4.PropertyResource;

	public class MaterialLayerSetUsage : MaterialLayerSet
    {
		/// <summary>
		/// The getter returns a new wrapper over the referenced set on each call. The setter
		/// compares with IsEqualTo first and replaces ForLayerSet only on a difference. A bound
		/// value is then referenced directly, while a detached one is first written to the model.
		/// </summary>
		public MaterialLayerSet MaterialLayerSet
		{
			get
			{
				return new MaterialLayerSet(Model, Native.ForLayerSet);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();

				// Если обновляется набор слоев, нужно перезаписать IFC слои
				// иначе в модель уже запишется измененное значение
				if (!value.IsEqualTo(MaterialLayerSet))
				{
					Native.ForLayerSet = value.GetOrCreateNative(Model);
				}
			}
		}

		internal MaterialLayerSetUsage(Model model, IIfcMaterialLayerSetUsage ifc) : base(model, ifc) { }

		/// <summary>
		/// The offset is derived from the layer set thickness; for example, a set 300 thick
		/// justified Center gets an offset of -150.
		/// </summary>
		internal MaterialLayerSetUsage(MaterialElement owner, MaterialLayerSet layerSet, Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum layerSetDirection, MaterialJustify justify, Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum directionSense = Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.POSITIVE): 
			this(owner, layerSet, layerSetDirection, ConvertJustifyToOffset(justify, directionSense, layerSet.Thickness), directionSense)
		{
			try
			{
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Only the model of owner is used.
		/// </summary>
		internal MaterialLayerSetUsage(MaterialElement owner, MaterialLayerSet layerSet, Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum layerSetDirection, double offsetFromReferenceLine = 0, Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum directionSense = Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.POSITIVE): this(owner.Model, layerSet, layerSetDirection, offsetFromReferenceLine, directionSense)
		{
			try
			{
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Another usage is unwrapped to its ForLayerSet directly, because its Native cast to a
		/// layer set is null and GetOrCreateNative would create a new copy. A null layerSet leaves
		/// ForLayerSet unset.
		/// </summary>
		public MaterialLayerSetUsage(Model model, MaterialLayerSet layerSet, Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum layerSetDirection, double offsetFromReferenceLine = 0, Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum directionSense = Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum.POSITIVE): base(model, true)
		{
            try
            {
                if (layerSet is MaterialLayerSetUsage)
                    Native.ForLayerSet = (layerSet as MaterialLayerSetUsage).Native.ForLayerSet;
                else if (layerSet != null)
                    Native.ForLayerSet = layerSet.GetOrCreateNative(Model);

                Native.LayerSetDirection = layerSetDirection;
                Native.DirectionSense = directionSense;
                Native.OffsetFromReferenceLine = offsetFromReferenceLine;
            }
            finally
            {
                FinishObjectChange();
            }
        }

		protected override Xbim.Common.IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
            => factory.MaterialLayerSetUsage(matl => { });

		public override string Name
		{
			get
			{
				// The name belongs to the referenced layer set, so the setter does nothing.
				var layerSetName = Native?.ForLayerSet?.LayerSetName;
				if (!layerSetName.HasValue)
					return null;
				return layerSetName.Value;
			}
			set
			{ }
		}

		/// <summary>
		/// Checks half the thickness first, then zero, then the full thickness, comparing through
		/// Precision.IsEqual. For thickness 300 with positive sense, -150 or 150 gives Center, 0
		/// gives Right, -300 gives Left and -100 gives FromBaseline. With thickness 0 and offset 0
		/// the first test already matches, so the result is Center.
		/// </summary>
		private static MaterialJustify ConvertOffsetToJustify(Model model, double offsetFromBaseLine, IfcDirectionSenseEnum directionSense, double thickness)
		{
			bool posAlignment = directionSense == IfcDirectionSenseEnum.POSITIVE;
			var calcJustify = MaterialJustify.FromBaseline;
			if (Precision.IsEqual(model, thickness / 2, Math.Abs(offsetFromBaseLine)))
				calcJustify = MaterialJustify.Center;
			else if (Precision.IsEqual(model, offsetFromBaseLine, 0))
				calcJustify = posAlignment ? MaterialJustify.Right : MaterialJustify.Left;
			else if (Precision.IsEqual(model, Math.Abs(offsetFromBaseLine), Math.Abs(thickness)))
				calcJustify = posAlignment ? MaterialJustify.Left : MaterialJustify.Right;
			else
				calcJustify = MaterialJustify.FromBaseline;
			return calcJustify;
		}

		/// <summary>
		/// Inverse of ConvertOffsetToJustify, shown here for thickness 300. Left gives -300 with
		/// positive sense and 0 with negative sense. Right gives 0 and -300 respectively. Center
		/// gives -150 with either sense. FromBaseline has no fixed offset and throws.
		/// </summary>
		private static double ConvertJustifyToOffset(MaterialJustify justify, Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum directionSense, double thickness)
		{
			double offsetFromBaseLine = 0;
			switch (justify)
			{
				case MaterialJustify.Left:
					offsetFromBaseLine = (directionSense == IfcDirectionSenseEnum.POSITIVE) ? -thickness : 0;
					break;
				case MaterialJustify.Center:
					offsetFromBaseLine = -thickness / 2;
					break;
				case MaterialJustify.Right:
					offsetFromBaseLine = (directionSense == IfcDirectionSenseEnum.POSITIVE) ? 0 : -thickness;
					break;
				case MaterialJustify.FromBaseline:
					throw new ArgumentOutOfRangeException(nameof(justify), "Недопустимо устанавливать выравнивание стены относительно базовой линии. Правильное решение: установить конкретное числовое значение в Materials.OffsetFromBaseLine.");
			}
			return offsetFromBaseLine;
		}

		/// <summary>
		/// Computed on every read from the current offset, sense and summed layer thickness. There
		/// is no setter; alignment is changed through OffsetFromBaseline.
		/// </summary>
		public MaterialJustify Justify
		{
			get
			{
				var justify = ConvertOffsetToJustify(this.Model, this.OffsetFromBaseline, this.DirectionSense, this.Thickness);
				return justify;
			}
		}

		public double OffsetFromBaseline
		{
			get
			{
				return Native.OffsetFromReferenceLine;
			}
			set
			{
				Native.OffsetFromReferenceLine = value;
			}
		}

		public IfcLayerSetDirectionEnum LayerSetDirection
		{
			get
			{
				return Native.LayerSetDirection;
			}
		}

		public IfcDirectionSenseEnum DirectionSense
		{
			get
			{
				return Native.DirectionSense;
			}
			set
			{
				Native.DirectionSense = value;
			}
		}

		internal IIfcMaterialLayerSetUsage Native => _NativeIfcObject as IIfcMaterialLayerSetUsage;
	}
}
