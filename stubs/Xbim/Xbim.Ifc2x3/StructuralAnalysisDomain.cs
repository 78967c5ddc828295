// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of StructuralAnalysisDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.StructuralAnalysisDomain
{
	[ExpressType("IfcRelConnectsStructuralElement")]
	public partial class IfcRelConnectsStructuralElement : Xbim.Ifc2x3.Kernel.IfcRelConnects
	{
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatingElement;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		/// <summary>
		/// Takes any entity in this stub, whereas Xbim types it as IfcStructuralMember.
		/// </summary>
		private IPersistEntity _relatedStructuralMember;
		[EntityAttribute(6)]
		public IPersistEntity RelatedStructuralMember { get => _relatedStructuralMember; set => Set(v => _relatedStructuralMember = v, _relatedStructuralMember, value); }
	}

	[ExpressType("IfcRelConnectsStructuralMember")]
	public partial class IfcRelConnectsStructuralMember : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelConnectsStructuralMember
	{
		/// <summary>
		/// These four take any entity in this stub, whereas Xbim types each one to its schema
		/// class, such as IfcStructuralMember.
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
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _supportedLength;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? SupportedLength { get => _supportedLength; set => Set(v => _supportedLength = v, _supportedLength, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D _conditionCoordinateSystem;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D ConditionCoordinateSystem { get => _conditionCoordinateSystem; set => Set(v => _conditionCoordinateSystem = v, _conditionCoordinateSystem, value); }
		IPersistEntity IIfcRelConnectsStructuralMember.RelatingStructuralMember { get => Cross.To<IPersistEntity>(RelatingStructuralMember); set => RelatingStructuralMember = Cross.To<IPersistEntity>(value); }
		IPersistEntity IIfcRelConnectsStructuralMember.RelatedStructuralConnection { get => Cross.To<IPersistEntity>(RelatedStructuralConnection); set => RelatedStructuralConnection = Cross.To<IPersistEntity>(value); }
		IPersistEntity IIfcRelConnectsStructuralMember.AppliedCondition { get => Cross.To<IPersistEntity>(AppliedCondition); set => AppliedCondition = Cross.To<IPersistEntity>(value); }
		IPersistEntity IIfcRelConnectsStructuralMember.AdditionalConditions { get => Cross.To<IPersistEntity>(AdditionalConditions); set => AdditionalConditions = Cross.To<IPersistEntity>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcRelConnectsStructuralMember.SupportedLength { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(SupportedLength); set => SupportedLength = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		IIfcAxis2Placement3D IIfcRelConnectsStructuralMember.ConditionCoordinateSystem { get => Cross.To<IIfcAxis2Placement3D>(ConditionCoordinateSystem); set => ConditionCoordinateSystem = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D>(value); }
	}
}
