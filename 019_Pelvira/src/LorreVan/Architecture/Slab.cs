/*
 * Wraps an IFC slab as an element that is built from a material layer set and a closed contour
 * extruded along a direction, and that reports its tilt and thickness from the stored extruded
 * solid body. The public constructor sets materials before geometry because SetRepresentation
 * reads the layer-set thickness and offset. It then closes the object change with
 * FinishObjectChange, calling CancelObjectChange first if either step throws.
 */
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using MCG = Pelvira.Geometry;

namespace LorreVan.Architecture
{
	public class Slab : ArchitectureElement
	{
		internal Slab(Model model, IIfcSlab ifc) : base(model, ifc)
		{
		}

		public Slab(Model model, MeasurableObject parentObject, MaterialLayerSet materials, MCG.Polyline3d lcsExternalContour,
			MCG.Vector3d? lcsExtrusionDirection = null, Internal.Location location = null,
			Internal.Location lcsExtrudedBodyLocation = null,
			double materialsOffsetFromReferenceLine = 0,
			IfcDirectionSenseEnum materialsDirectionSense = IfcDirectionSenseEnum.POSITIVE,
			SlabType template = null) :
			base(
				model, location ?? new Internal.Location(MCG.Point3d.Origin, MCG.Vector3d.XAxis),
				parentObject, template)
		{
			try
			{
				// Must come before SetRepresentation, which derives extrusion depth and the
				// default body origin from Materials.
				SetMaterials(materials, materialsOffsetFromReferenceLine, materialsDirectionSense);

				SetRepresentation(lcsExternalContour, lcsExtrusionDirection ?? MCG.Vector3d.ZAxis,
					lcsExtrudedBodyLocation);
			}
			catch (Exception)
			{
				// Rethrows after cancelling; the finally block still runs FinishObjectChange.
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}


		public override bool IsLorreVanValid
		{
			get
			{
				// A slab with no extruded solid body is never valid, whatever the base checks say.
				if (Internal.Representation.GetExtrudedSolidBody(this) == null)
				{
					return false;
				}

				return base.IsLorreVanValid;
			}
		}

		internal new IIfcSlab Native => _NativeIfcObject as IIfcSlab;

		protected new IIfcSlabType Template => base.Template as IIfcSlabType;

		public double EdgeRadianAngle
		{
			get
			{
				var extrudedAreaSolidBody = GetExtrudedAreaSolidBody();
				if (extrudedAreaSolidBody == null)
				{
					return 0;
				}

				var extrusionDirection = extrudedAreaSolidBody.ExtrusionDirection;
				// Zero for an extrusion straight along Z; grows as the slab edge tilts.
				return MCG.Vector3d.ZAxis.GetAngleTo(extrusionDirection);
			}
		}

		public double Thickness
		{
			get
			{
				var extrudedAreaSolidBody = GetExtrudedAreaSolidBody();
				if (extrudedAreaSolidBody == null)
				{
					return 0;
				}

				// Projects the slanted depth back onto Z: depth 0.4 at 60 degrees gives 0.4 × 0.5
				// = 0.2.
				return Math.Abs(extrudedAreaSolidBody.ExtrusionDepth * Math.Cos(EdgeRadianAngle));
			}
		}

		public IfcSlabTypeEnum? Type
		{
			get => Native.PredefinedType;
			set
			{
				// Equal values skip the change bracket entirely.
				if (Native.PredefinedType != value)
				{
					StartObjectChange("Setting Slab Predefined Type.");
					try
					{
						Native.PredefinedType = value;
					}
					finally
					{
						FinishObjectChange();
					}
				}
			}
		}

		public new MaterialLayerSetUsage Materials => base.Materials as MaterialLayerSetUsage;

		protected override IPersistEntity CreateIfcEntity(Create factory)
		{
			return factory.Slab(ifc =>
			{
			});
		}

		public void SetMaterials(MaterialLayerSet materials, double offsetFromBaseLine, IfcDirectionSenseEnum directionSense)
		{
			// AXIS3 lays the material layers out along the element's local Z axis.
			SetMaterialsUsage(materials, offsetFromBaseLine, directionSense, IfcLayerSetDirectionEnum.AXIS3);
		}

		public ExtrudedArea GetExtrudedAreaSolidBody()
		{
			var slabBody = Internal.Representation.GetExtrudedSolidBody(this);
			if (slabBody != null)
			{
				return Internal.GeometryConverter.ConvertToMc(slabBody);
			}

			return null;
		}

		public new SlabType DefiningType
		{
			get
			{
				var defTemplate = Template;
				if (defTemplate == null)
				{
					return null;
				}

				// Each read wraps the IFC type in a new SlabType instance.
				return new SlabType(Model, defTemplate);
			}
			set => SetTemplate(value);
		}

		public void SetRepresentation(MCG.Polyline3d lcsExternalContour, MCG.Vector3d lcsExtrusionDirection,
			Internal.Location lcsExtrudedBodyCs = null)
		{
			var extrudedDir = lcsExtrusionDirection;
			if (lcsExtrudedBodyCs != null)
			{
				// Expresses the direction in the body's own coordinates, so the tilt below is
				// measured against that body's Z axis.
				extrudedDir = lcsExtrusionDirection.TransformBy(lcsExtrudedBodyCs.Lcs.Inverse());
			}

			var angle = MCG.Vector3d.ZAxis.GetAngleTo(extrudedDir);
			// Lengthens the extrusion so vertical thickness matches the layers: thickness 0.2 at
			// 60 degrees gives depth 0.4.
			var depth = Materials.Thickness / Math.Cos(angle);
			// Without an explicit body location, the body starts at the materials offset along Z.
			lcsExtrudedBodyCs = lcsExtrudedBodyCs ?? new Internal.Location(new MCG.Point3d(0, 0, Materials.OffsetFromBaseline));
			var contour = new Contour(lcsExternalContour, null);
			SetExtrudedBodyRepresentation(depth, contour, lcsExtrudedBodyCs, lcsExtrusionDirection);
			SetFootprintRepresentation(contour);
		}
	}
}
