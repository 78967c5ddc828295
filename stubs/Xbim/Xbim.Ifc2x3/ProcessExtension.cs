// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ProcessExtension with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ProcessExtension
{
	[ExpressType("IfcSequenceEnum")]
	public enum IfcSequenceEnum { START_START, START_FINISH, FINISH_START, FINISH_FINISH, NOTDEFINED }

	[ExpressType("IfcRelSequence")]
	public partial class IfcRelSequence : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelSequence
	{
		private Xbim.Ifc2x3.Kernel.IfcProcess _relatingProcess;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.Kernel.IfcProcess RelatingProcess { get => _relatingProcess; set => Set(v => _relatingProcess = v, _relatingProcess, value); }
		private Xbim.Ifc2x3.Kernel.IfcProcess _relatedProcess;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.Kernel.IfcProcess RelatedProcess { get => _relatedProcess; set => Set(v => _relatedProcess = v, _relatedProcess, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure _timeLag;
		[EntityAttribute(7)]
		public Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure TimeLag { get => _timeLag; set => Set(v => _timeLag = v, _timeLag, value); }
		private Xbim.Ifc2x3.ProcessExtension.IfcSequenceEnum _sequenceType;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.ProcessExtension.IfcSequenceEnum SequenceType { get => _sequenceType; set => Set(v => _sequenceType = v, _sequenceType, value); }
		IIfcProcess IIfcRelSequence.RelatingProcess { get => Cross.To<IIfcProcess>(RelatingProcess); set => RelatingProcess = Cross.To<Xbim.Ifc2x3.Kernel.IfcProcess>(value); }
		IIfcProcess IIfcRelSequence.RelatedProcess { get => Cross.To<IIfcProcess>(RelatedProcess); set => RelatedProcess = Cross.To<Xbim.Ifc2x3.Kernel.IfcProcess>(value); }
		IPersistEntity IIfcRelSequence.TimeLag { get => Cross.To<IPersistEntity>(TimeLag); set => TimeLag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure>(value); }
		Xbim.Ifc4.Interfaces.IfcSequenceEnum? IIfcRelSequence.SequenceType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcSequenceEnum?>(SequenceType); set => SequenceType = Cross.To<Xbim.Ifc2x3.ProcessExtension.IfcSequenceEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRelSequence.UserDefinedSequenceType { get => default; set { } }
	}

	[ExpressType("IfcTask")]
	public partial class IfcTask : Xbim.Ifc2x3.Kernel.IfcProcess, Xbim.Ifc4.Interfaces.IIfcTask
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier _taskId;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier TaskId { get => _taskId; set => Set(v => _taskId = v, _taskId, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _status;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Status { get => _status; set => Set(v => _status = v, _status, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _workMethod;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? WorkMethod { get => _workMethod; set => Set(v => _workMethod = v, _workMethod, value); }
		private bool _isMilestone;
		[EntityAttribute(9)]
		public bool IsMilestone { get => _isMilestone; set => Set(v => _isMilestone = v, _isMilestone, value); }
		private double? _priority;
		[EntityAttribute(10, true)]
		public double? Priority { get => _priority; set => Set(v => _priority = v, _priority, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcTask.Status { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Status); set => Status = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcTask.WorkMethod { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(WorkMethod); set => WorkMethod = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcTask.IsMilestone { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(IsMilestone); set => IsMilestone = Cross.To<bool>(value); }
		Xbim.Ifc4.MeasureResource.IfcInteger? IIfcTask.Priority { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcInteger?>(Priority); set => Priority = Cross.To<double?>(value); }
		IPersistEntity IIfcTask.TaskTime { get => default; set { } }
		Xbim.Ifc4.Interfaces.IfcTaskTypeEnum? IIfcTask.PredefinedType { get => default; set { } }
	}
}
