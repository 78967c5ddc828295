// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ProfileResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ProfileResource
{
	[ExpressType("IfcArbitraryClosedProfileDef")]
	public partial class IfcArbitraryClosedProfileDef : Xbim.Ifc4.ProfileResource.IfcProfileDef, IIfcArbitraryClosedProfileDef
	{
		private IIfcCurve _outerCurve;
		[EntityAttribute(3)]
		public IIfcCurve OuterCurve { get => _outerCurve; set => Set(v => _outerCurve = v, _outerCurve, value); }
	}

	[ExpressType("IfcArbitraryProfileDefWithVoids")]
	public partial class IfcArbitraryProfileDefWithVoids : Xbim.Ifc4.ProfileResource.IfcArbitraryClosedProfileDef, IIfcArbitraryProfileDefWithVoids
	{
		/// <summary>
		/// The set is created on first read in this stub, whereas Xbim creates it in the entity's
		/// constructor.
		/// </summary>
		private ItemSet<IIfcCurve> _innerCurves;
		[EntityAttribute(4, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCurve> InnerCurves { get => _innerCurves ?? (_innerCurves = new ItemSet<IIfcCurve>(this)); private set => _innerCurves = (ItemSet<IIfcCurve>)value; }
	}

	[ExpressType("IfcCircleProfileDef")]
	public partial class IfcCircleProfileDef : Xbim.Ifc4.ProfileResource.IfcParameterizedProfileDef, IIfcCircleProfileDef
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _radius;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Radius { get => _radius; set => Set(v => _radius = v, _radius, value); }
	}

	[ExpressType("IfcParameterizedProfileDef")]
	public partial class IfcParameterizedProfileDef : Xbim.Ifc4.ProfileResource.IfcProfileDef, IIfcParameterizedProfileDef
	{
		/// <summary>
		/// Xbim declares IfcParameterizedProfileDef abstract, as the schema does, so only its
		/// subtypes can be created there. This stub class is not abstract and can be instantiated
		/// directly.
		/// </summary>
		private IIfcAxis2Placement2D _position;
		[EntityAttribute(3, true)]
		public IIfcAxis2Placement2D Position { get => _position; set => Set(v => _position = v, _position, value); }
	}

	[ExpressType("IfcProfileDef")]
	public partial class IfcProfileDef : PersistEntity, IIfcProfileDef
	{
		private Xbim.Ifc4.Interfaces.IfcProfileTypeEnum _profileType;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IfcProfileTypeEnum ProfileType { get => _profileType; set => Set(v => _profileType = v, _profileType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _profileName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ProfileName { get => _profileName; set => Set(v => _profileName = v, _profileName, value); }
	}

	[ExpressType("IfcRectangleProfileDef")]
	public partial class IfcRectangleProfileDef : Xbim.Ifc4.ProfileResource.IfcParameterizedProfileDef, IIfcRectangleProfileDef
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _xDim;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure XDim { get => _xDim; set => Set(v => _xDim = v, _xDim, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _yDim;
		[EntityAttribute(5)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure YDim { get => _yDim; set => Set(v => _yDim = v, _yDim, value); }
	}
}
