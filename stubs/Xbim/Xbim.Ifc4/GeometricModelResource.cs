// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of GeometricModelResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.GeometricModelResource
{
	public partial interface IfcBooleanOperand : Xbim.Ifc4.Interfaces.IIfcBooleanOperand { }

	[ExpressType("IfcBooleanResult")]
	public partial class IfcBooleanResult : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcBooleanResult, Xbim.Ifc4.GeometricModelResource.IfcBooleanOperand
	{
		/// <summary>
		/// Getters here return the field as it stands, whereas xBIM's generated getters first call
		/// Activate so a lazily loaded entity reads its attributes in.
		/// </summary>
		private Xbim.Ifc4.Interfaces.IfcBooleanOperator _operator;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IfcBooleanOperator Operator { get => _operator; set => Set(v => _operator = v, _operator, value); }
		private Xbim.Ifc4.Interfaces.IIfcBooleanOperand _firstOperand;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IIfcBooleanOperand FirstOperand { get => _firstOperand; set => Set(v => _firstOperand = v, _firstOperand, value); }
		private Xbim.Ifc4.Interfaces.IIfcBooleanOperand _secondOperand;
		[EntityAttribute(3)]
		public Xbim.Ifc4.Interfaces.IIfcBooleanOperand SecondOperand { get => _secondOperand; set => Set(v => _secondOperand = v, _secondOperand, value); }
	}

	[ExpressType("IfcExtrudedAreaSolid")]
	public partial class IfcExtrudedAreaSolid : Xbim.Ifc4.GeometricModelResource.IfcSweptAreaSolid, IIfcExtrudedAreaSolid
	{
		private IIfcDirection _extrudedDirection;
		[EntityAttribute(3)]
		public IIfcDirection ExtrudedDirection { get => _extrudedDirection; set => Set(v => _extrudedDirection = v, _extrudedDirection, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _depth;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Depth { get => _depth; set => Set(v => _depth = v, _depth, value); }
	}

	[ExpressType("IfcFaceBasedSurfaceModel")]
	public partial class IfcFaceBasedSurfaceModel : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcFaceBasedSurfaceModel, Xbim.Ifc4.GeometryResource.IfcSurfaceOrFaceSurface
	{
		private ItemSet<IIfcConnectedFaceSet> _fbsmFaces;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcConnectedFaceSet> FbsmFaces { get => _fbsmFaces ?? (_fbsmFaces = new ItemSet<IIfcConnectedFaceSet>(this)); private set => _fbsmFaces = (ItemSet<IIfcConnectedFaceSet>)value; }
	}

	[ExpressType("IfcFacetedBrep")]
	public partial class IfcFacetedBrep : Xbim.Ifc4.GeometricModelResource.IfcManifoldSolidBrep, IIfcFacetedBrep
	{
	}

	[ExpressType("IfcManifoldSolidBrep")]
	public partial class IfcManifoldSolidBrep : Xbim.Ifc4.GeometricModelResource.IfcSolidModel, IIfcManifoldSolidBrep
	{
		/// <summary>
		/// IfcManifoldSolidBrep, IfcSolidModel and IfcSweptAreaSolid lack the abstract modifier
		/// here and can be created directly, whereas xBIM declares them abstract as the schema
		/// does.
		/// </summary>
		private IIfcClosedShell _outer;
		[EntityAttribute(1)]
		public IIfcClosedShell Outer { get => _outer; set => Set(v => _outer = v, _outer, value); }
	}

	[ExpressType("IfcSolidModel")]
	public partial class IfcSolidModel : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcSolidModel, Xbim.Ifc4.GeometricModelResource.IfcBooleanOperand
	{
	}

	[ExpressType("IfcSweptAreaSolid")]
	public partial class IfcSweptAreaSolid : Xbim.Ifc4.GeometricModelResource.IfcSolidModel, IIfcSweptAreaSolid
	{
		private IIfcProfileDef _sweptArea;
		[EntityAttribute(1)]
		public IIfcProfileDef SweptArea { get => _sweptArea; set => Set(v => _sweptArea = v, _sweptArea, value); }
		private IIfcAxis2Placement3D _position;
		[EntityAttribute(2, true)]
		public IIfcAxis2Placement3D Position { get => _position; set => Set(v => _position = v, _position, value); }
	}
}
