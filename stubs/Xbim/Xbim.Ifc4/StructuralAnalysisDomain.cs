// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of StructuralAnalysisDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.StructuralAnalysisDomain
{
	[ExpressType("IfcRelConnectsStructuralMember")]
	public partial class IfcRelConnectsStructuralMember : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelConnectsStructuralMember
	{
		/// <summary>
		/// These four references are typed as IPersistEntity in this stub, so any entity can be set
		/// on them. In Xbim.Ifc4 they are typed as the structural member, connection and condition
		/// classes.
		/// </summary>
		private IPersistEntity _relatingStructuralMember;
		[EntityAttribute(5)]
		public IPersistEntity RelatingStructuralMember { get => _relatingStructuralMember; set => Set(v => _relatingStructuralMember = v, _relatingStructuralMember, value); }
		private IPersistEntity _relatedStructuralConnection;
		[EntityAttribute(6)]
		public IPersistEntity RelatedStructuralConnection { get => _relatedStructuralConnection; set => Set(v => _relatedStructuralConnection = v, _relatedStructuralConnection, value); }
		private IPersistEntity _appliedCondition;
		[EntityAttribute(7, true)]
		public IPersistEntity AppliedCondition { get => _appliedCondition; set => Set(v => _appliedCondition = v, _appliedCondition, value); }
		private IPersistEntity _additionalConditions;
		[EntityAttribute(8, true)]
		public IPersistEntity AdditionalConditions { get => _additionalConditions; set => Set(v => _additionalConditions = v, _additionalConditions, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _supportedLength;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? SupportedLength { get => _supportedLength; set => Set(v => _supportedLength = v, _supportedLength, value); }
		private IIfcAxis2Placement3D _conditionCoordinateSystem;
		[EntityAttribute(10, true)]
		public IIfcAxis2Placement3D ConditionCoordinateSystem { get => _conditionCoordinateSystem; set => Set(v => _conditionCoordinateSystem = v, _conditionCoordinateSystem, value); }
	}
}
