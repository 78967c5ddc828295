// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ProfileResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ProfileResource
{
	[ExpressType("IfcProfileTypeEnum")]
	public enum IfcProfileTypeEnum { CURVE, AREA }

	[ExpressType("IfcArbitraryClosedProfileDef")]
	public partial class IfcArbitraryClosedProfileDef : Xbim.Ifc2x3.ProfileResource.IfcProfileDef, Xbim.Ifc4.Interfaces.IIfcArbitraryClosedProfileDef
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _outerCurve;
		/// <summary>
		/// The getter hands back the field as it stands, unlike Xbim's generated getter, which
		/// first activates the entity so that its attributes are loaded from the model on the first
		/// read.
		/// </summary>
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve OuterCurve { get => _outerCurve; set => Set(v => _outerCurve = v, _outerCurve, value); }
		IIfcCurve IIfcArbitraryClosedProfileDef.OuterCurve { get => Cross.To<IIfcCurve>(OuterCurve); set => OuterCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
	}

	[ExpressType("IfcArbitraryProfileDefWithVoids")]
	public partial class IfcArbitraryProfileDefWithVoids : Xbim.Ifc2x3.ProfileResource.IfcArbitraryClosedProfileDef, Xbim.Ifc4.Interfaces.IIfcArbitraryProfileDefWithVoids
	{
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve> _innerCurves;
		[EntityAttribute(4, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve> InnerCurves { get => _innerCurves ?? (_innerCurves = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve>(this)); private set => _innerCurves = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve>)value; }
		IItemSet<IIfcCurve> IIfcArbitraryProfileDefWithVoids.InnerCurves => Cross.List<IIfcCurve>(InnerCurves);
	}

	[ExpressType("IfcCircleProfileDef")]
	public partial class IfcCircleProfileDef : Xbim.Ifc2x3.ProfileResource.IfcParameterizedProfileDef, Xbim.Ifc4.Interfaces.IIfcCircleProfileDef
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _radius;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure Radius { get => _radius; set => Set(v => _radius = v, _radius, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcCircleProfileDef.Radius { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(Radius); set => Radius = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
	}

	[ExpressType("IfcParameterizedProfileDef")]
	public partial class IfcParameterizedProfileDef : Xbim.Ifc2x3.ProfileResource.IfcProfileDef, Xbim.Ifc4.Interfaces.IIfcParameterizedProfileDef
	{
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement2D _position;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement2D Position { get => _position; set => Set(v => _position = v, _position, value); }
		IIfcAxis2Placement2D IIfcParameterizedProfileDef.Position { get => Cross.To<IIfcAxis2Placement2D>(Position); set => Position = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement2D>(value); }
	}

	[ExpressType("IfcProfileDef")]
	public partial class IfcProfileDef : PersistEntity, Xbim.Ifc4.Interfaces.IIfcProfileDef
	{
		private Xbim.Ifc2x3.ProfileResource.IfcProfileTypeEnum _profileType;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.ProfileResource.IfcProfileTypeEnum ProfileType { get => _profileType; set => Set(v => _profileType = v, _profileType, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _profileName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ProfileName { get => _profileName; set => Set(v => _profileName = v, _profileName, value); }
		Xbim.Ifc4.Interfaces.IfcProfileTypeEnum IIfcProfileDef.ProfileType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcProfileTypeEnum>(ProfileType); set => ProfileType = Cross.To<Xbim.Ifc2x3.ProfileResource.IfcProfileTypeEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcProfileDef.ProfileName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ProfileName); set => ProfileName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcRectangleProfileDef")]
	public partial class IfcRectangleProfileDef : Xbim.Ifc2x3.ProfileResource.IfcParameterizedProfileDef, Xbim.Ifc4.Interfaces.IIfcRectangleProfileDef
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _xDim;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure XDim { get => _xDim; set => Set(v => _xDim = v, _xDim, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _yDim;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure YDim { get => _yDim; set => Set(v => _yDim = v, _yDim, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcRectangleProfileDef.XDim { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(XDim); set => XDim = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcRectangleProfileDef.YDim { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(YDim); set => YDim = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
	}
}
