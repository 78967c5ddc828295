// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of GeometricModelResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.GeometricModelResource
{
	[ExpressType("IfcBooleanOperator")]
	public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }

	public partial interface IfcBooleanOperand : IPersistEntity { }

	[ExpressType("IfcBooleanResult")]
	public partial class IfcBooleanResult : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand, Xbim.Ifc4.Interfaces.IIfcBooleanResult
	{
		private Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperator _operator;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperator Operator { get => _operator; set => Set(v => _operator = v, _operator, value); }
		private Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand _firstOperand;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand FirstOperand { get => _firstOperand; set => Set(v => _firstOperand = v, _firstOperand, value); }
		private Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand _secondOperand;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand SecondOperand { get => _secondOperand; set => Set(v => _secondOperand = v, _secondOperand, value); }
		Xbim.Ifc4.Interfaces.IfcBooleanOperator IIfcBooleanResult.Operator { get => Cross.To<Xbim.Ifc4.Interfaces.IfcBooleanOperator>(Operator); set => Operator = Cross.To<Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperator>(value); }
		Xbim.Ifc4.Interfaces.IIfcBooleanOperand IIfcBooleanResult.FirstOperand { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcBooleanOperand>(FirstOperand); set => FirstOperand = Cross.To<Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand>(value); }
		Xbim.Ifc4.Interfaces.IIfcBooleanOperand IIfcBooleanResult.SecondOperand { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcBooleanOperand>(SecondOperand); set => SecondOperand = Cross.To<Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand>(value); }
	}

	[ExpressType("IfcExtrudedAreaSolid")]
	public partial class IfcExtrudedAreaSolid : Xbim.Ifc2x3.GeometricModelResource.IfcSweptAreaSolid, Xbim.Ifc4.Interfaces.IIfcExtrudedAreaSolid
	{
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _extrudedDirection;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection ExtrudedDirection { get => _extrudedDirection; set => Set(v => _extrudedDirection = v, _extrudedDirection, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _depth;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure Depth { get => _depth; set => Set(v => _depth = v, _depth, value); }
		IIfcDirection IIfcExtrudedAreaSolid.ExtrudedDirection { get => Cross.To<IIfcDirection>(ExtrudedDirection); set => ExtrudedDirection = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcExtrudedAreaSolid.Depth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(Depth); set => Depth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
	}

	[ExpressType("IfcFaceBasedSurfaceModel")]
	public partial class IfcFaceBasedSurfaceModel : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface, Xbim.Ifc4.Interfaces.IIfcFaceBasedSurfaceModel
	{
		private ItemSet<Xbim.Ifc2x3.TopologyResource.IfcConnectedFaceSet> _fbsmFaces;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.TopologyResource.IfcConnectedFaceSet> FbsmFaces { get => _fbsmFaces ?? (_fbsmFaces = new ItemSet<Xbim.Ifc2x3.TopologyResource.IfcConnectedFaceSet>(this)); private set => _fbsmFaces = (ItemSet<Xbim.Ifc2x3.TopologyResource.IfcConnectedFaceSet>)value; }
		IItemSet<IIfcConnectedFaceSet> IIfcFaceBasedSurfaceModel.FbsmFaces => Cross.List<IIfcConnectedFaceSet>(FbsmFaces);
	}

	[ExpressType("IfcFacetedBrep")]
	public partial class IfcFacetedBrep : Xbim.Ifc2x3.GeometricModelResource.IfcManifoldSolidBrep, Xbim.Ifc4.Interfaces.IIfcFacetedBrep
	{
	}

	[ExpressType("IfcManifoldSolidBrep")]
	public partial class IfcManifoldSolidBrep : Xbim.Ifc2x3.GeometricModelResource.IfcSolidModel, Xbim.Ifc4.Interfaces.IIfcManifoldSolidBrep
	{
		private Xbim.Ifc2x3.TopologyResource.IfcClosedShell _outer;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.TopologyResource.IfcClosedShell Outer { get => _outer; set => Set(v => _outer = v, _outer, value); }
		IIfcClosedShell IIfcManifoldSolidBrep.Outer { get => Cross.To<IIfcClosedShell>(Outer); set => Outer = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcClosedShell>(value); }
	}

	[ExpressType("IfcSolidModel")]
	public partial class IfcSolidModel : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc2x3.GeometricModelResource.IfcBooleanOperand, Xbim.Ifc4.Interfaces.IIfcSolidModel
	{
	}

	[ExpressType("IfcSweptAreaSolid")]
	public partial class IfcSweptAreaSolid : Xbim.Ifc2x3.GeometricModelResource.IfcSolidModel, Xbim.Ifc4.Interfaces.IIfcSweptAreaSolid
	{
		private Xbim.Ifc2x3.ProfileResource.IfcProfileDef _sweptArea;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.ProfileResource.IfcProfileDef SweptArea { get => _sweptArea; set => Set(v => _sweptArea = v, _sweptArea, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D _position;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D Position { get => _position; set => Set(v => _position = v, _position, value); }
		IIfcProfileDef IIfcSweptAreaSolid.SweptArea { get => Cross.To<IIfcProfileDef>(SweptArea); set => SweptArea = Cross.To<Xbim.Ifc2x3.ProfileResource.IfcProfileDef>(value); }
		IIfcAxis2Placement3D IIfcSweptAreaSolid.Position { get => Cross.To<IIfcAxis2Placement3D>(Position); set => Position = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D>(value); }
	}
}
