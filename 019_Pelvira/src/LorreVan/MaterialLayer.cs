/*
 * Represents one material layer in one of two ways: as a detached value that keeps thickness, air
 * type and material in private fields, or as a wrapper over an IFC material layer record in a
 * model. Every getter checks Native first and falls back to the fields, so the same object works
 * both before and after it is written to a model. The model-bound constructors write the record
 * and end with FinishObjectChange.
 */
namespace LorreVan
{
    using System;
	using Pelvira.Bim;
	using Xbim.Common;
	using Xbim.Ifc4.Interfaces;
	using Xbim.Ifc4.MeasureResource;
	using Xbim.Ifc4.MaterialResource;

	public class MaterialLayer : Material
    {
		private MaterialLayerType _isAir;
		private double _thickness;
		private Material _material;

		internal MaterialLayer(Model model, IIfcMaterialLayer ifc) : base(model, ifc) { }

        /// <summary>
        /// Creates a detached layer with no model record. Zero or negative thickness throws, so
        /// both 0.0 and -5 are rejected.
        /// </summary>
        public MaterialLayer(double thickness, Material material = null, MaterialLayerType materialVentilationType = MaterialLayerType.Solid): base(null, false)
        {
			if (thickness <= 0)
				throw new ArgumentOutOfRangeException("Толщина слоя материала должна быть положительным числом.");

			_thickness = thickness;
			_isAir = materialVentilationType;
			_material = material;
		}

        /// <summary>
        /// When bound, the getter returns a new wrapper on each call. The setter unwraps a
        /// MaterialLayer to its own material, so layers never nest. A detached material is replaced
        /// by a new model material created from its name, so only the name carries over.
        /// </summary>
        public virtual Material Material 
        { 
            get
            {
                if (Native == null)
                    return _material;

                if (Native.Material == null)
                    return null;
                return new Material(Model, Native.Material);
            }
            
            set
            {
                Material m = null;
                if(value is MaterialLayer)
                    m = (value as MaterialLayer).Material;
                else if (value != null)
                    m = value;

                if (Native != null)
                    Native.Material = m == null ? null : (m.Native ?? new Material(Model, m.Name).Native);
                else
                    _material = m;
            }
        }
        
        /// <summary>
        /// Copies a layer, whether detached or bound, into the given model as a new IFC layer
        /// record.
        /// </summary>
        internal MaterialLayer(Model model, MaterialLayer materialLayer) : this(model, materialLayer.Thickness, materialLayer.Material, materialLayer.IsAir)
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
		/// Writes a new layer record into the model. The air type maps to IsVentilated as true for
		/// ventilated, unknown for unventilated and false for solid.
		/// </summary>
		internal MaterialLayer(Model model, double thickness, Material material = null, MaterialLayerType materialVentilationType = MaterialLayerType.Solid) : base(model, true)
		{
			try
			{
				Native.LayerThickness = thickness;
				switch (materialVentilationType)
				{
					case MaterialLayerType.VentilatedAirGap:
						Native.IsVentilated = true;
						break;
					case MaterialLayerType.UnventilatedAirGap:
						Native.IsVentilated = new IfcLogical(null);
						break;
					default:
						Native.IsVentilated = false;
						break;
				}
				if (material != null)
				{
					var mtm = material.Native;
					if (mtm == null)
					{
						var m = new Material(Model, material.Name);
						mtm = m.Native;
					}
					Native.Material = mtm;
				}
			}
			finally
			{
				FinishObjectChange();
			}
		}

        internal IIfcMaterialLayer Native => _NativeIfcObject as IIfcMaterialLayer;

		public double Thickness
		{
			get
			{
				double thickness = 0;
				if (Native != null)
					thickness = Native.LayerThickness;
				else
					thickness = _thickness;
				return thickness;
			}
		}

		/// <summary>
		/// Inverse of the constructor mapping. An unset IsVentilated reads as Solid, and an
		/// IfcLogical holding unknown reads as UnventilatedAirGap, so all three types round-trip.
		/// </summary>
		public MaterialLayerType IsAir
		{
			get
			{
				if (Native != null)
				{
					MaterialLayerType isAir = MaterialLayerType.Solid;
					if (Native.IsVentilated != null)
					{
						if (Native.IsVentilated.Value == true)
							isAir = MaterialLayerType.VentilatedAirGap;
						if (Native.IsVentilated.Value == false)
							isAir = MaterialLayerType.Solid;
						if (Native.IsVentilated.Value == null)
							isAir = MaterialLayerType.UnventilatedAirGap;

					}
					return isAir;
				}
				return _isAir;
			}
		}

		/// <summary>
		/// Creates an empty IFC layer; the constructors fill in thickness, ventilation and material
		/// afterwards.
		/// </summary>
		protected override IPersistEntity CreateIfcEntity(Create factory)
		{
			var materialLayer = factory.MaterialLayer(matl =>
			{
			});
			return materialLayer;
		}
	}
}
