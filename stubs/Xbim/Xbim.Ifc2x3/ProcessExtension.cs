// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ProcessExtension with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ProcessExtension
{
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
		/// <summary>
		/// Priority is held as double? in this stub, while the schema declares it INTEGER and Xbim
		/// exposes it as an integral nullable.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcTask.Status { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Status); set => Status = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcTask.WorkMethod { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(WorkMethod); set => WorkMethod = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcTask.IsMilestone { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(IsMilestone); set => IsMilestone = Cross.To<bool>(value); }
		Xbim.Ifc4.MeasureResource.IfcInteger? IIfcTask.Priority { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcInteger?>(Priority); set => Priority = Cross.To<double?>(value); }
		IPersistEntity IIfcTask.TaskTime { get => default; set { } }
		Xbim.Ifc4.Interfaces.IfcTaskTypeEnum? IIfcTask.PredefinedType { get => default; set { } }
	}
}
