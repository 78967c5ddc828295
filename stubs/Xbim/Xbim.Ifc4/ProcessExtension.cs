// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ProcessExtension with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ProcessExtension
{
	[ExpressType("IfcRelSequence")]
	public partial class IfcRelSequence : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelSequence
	{
		private IIfcProcess _relatingProcess;
		[EntityAttribute(5)]
		public IIfcProcess RelatingProcess { get => _relatingProcess; set => Set(v => _relatingProcess = v, _relatingProcess, value); }
		private IIfcProcess _relatedProcess;
		[EntityAttribute(6)]
		public IIfcProcess RelatedProcess { get => _relatedProcess; set => Set(v => _relatedProcess = v, _relatedProcess, value); }
		/// <summary>
		/// TimeLag is typed as IPersistEntity here, so any entity can be assigned, unlike
		/// Xbim.Ifc4, where the attribute is typed as IfcLagTime.
		/// </summary>
		private IPersistEntity _timeLag;
		[EntityAttribute(7, true)]
		public IPersistEntity TimeLag { get => _timeLag; set => Set(v => _timeLag = v, _timeLag, value); }
		private Xbim.Ifc4.Interfaces.IfcSequenceEnum? _sequenceType;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.Interfaces.IfcSequenceEnum? SequenceType { get => _sequenceType; set => Set(v => _sequenceType = v, _sequenceType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedSequenceType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedSequenceType { get => _userDefinedSequenceType; set => Set(v => _userDefinedSequenceType = v, _userDefinedSequenceType, value); }
	}

	[ExpressType("IfcTask")]
	public partial class IfcTask : Xbim.Ifc4.Kernel.IfcProcess, IIfcTask
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _status;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Status { get => _status; set => Set(v => _status = v, _status, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _workMethod;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? WorkMethod { get => _workMethod; set => Set(v => _workMethod = v, _workMethod, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _isMilestone;
		[EntityAttribute(10)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean IsMilestone { get => _isMilestone; set => Set(v => _isMilestone = v, _isMilestone, value); }
		private Xbim.Ifc4.MeasureResource.IfcInteger? _priority;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcInteger? Priority { get => _priority; set => Set(v => _priority = v, _priority, value); }
		/// <summary>
		/// TaskTime is typed as IPersistEntity here, so any entity can be assigned, unlike
		/// Xbim.Ifc4, where the attribute is typed as IfcTaskTime.
		/// </summary>
		private IPersistEntity _taskTime;
		[EntityAttribute(12, true)]
		public IPersistEntity TaskTime { get => _taskTime; set => Set(v => _taskTime = v, _taskTime, value); }
		private Xbim.Ifc4.Interfaces.IfcTaskTypeEnum? _predefinedType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.Interfaces.IfcTaskTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}
}
