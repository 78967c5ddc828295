// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of QuantityResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.QuantityResource
{
	[ExpressType("IfcPhysicalComplexQuantity")]
	public partial class IfcPhysicalComplexQuantity : Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity, Xbim.Ifc4.Interfaces.IIfcPhysicalComplexQuantity
	{
		private ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity> _hasQuantities;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity> HasQuantities { get => _hasQuantities ?? (_hasQuantities = new ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity>(this)); private set => _hasQuantities = (ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _discrimination;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Discrimination { get => _discrimination; set => Set(v => _discrimination = v, _discrimination, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _quality;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Quality { get => _quality; set => Set(v => _quality = v, _quality, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _usage;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Usage { get => _usage; set => Set(v => _usage = v, _usage, value); }
		IItemSet<IIfcPhysicalQuantity> IIfcPhysicalComplexQuantity.HasQuantities => Cross.List<IIfcPhysicalQuantity>(HasQuantities);
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcPhysicalComplexQuantity.Discrimination { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Discrimination); set => Discrimination = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPhysicalComplexQuantity.Quality { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Quality); set => Quality = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPhysicalComplexQuantity.Usage { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Usage); set => Usage = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcPhysicalQuantity")]
	public partial class IfcPhysicalQuantity : PersistEntity, Xbim.Ifc4.Interfaces.IIfcPhysicalQuantity
	{
		/// <summary>
		/// The getter returns the field directly. The real class first activates the entity so that
		/// its attributes load lazily from the model, and this stub has no such step.
		/// </summary>
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		[EntityAttribute(-1, inverseOf: "HasQuantities")]
		public IEnumerable<Xbim.Ifc2x3.QuantityResource.IfcPhysicalComplexQuantity> PartOfComplex => Inverse<Xbim.Ifc2x3.QuantityResource.IfcPhysicalComplexQuantity>(r => r.HasQuantities.Contains(this));
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcPhysicalQuantity.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcPhysicalQuantity.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		IEnumerable<IIfcPhysicalComplexQuantity> IIfcPhysicalQuantity.PartOfComplex => PartOfComplex.OfType<IIfcPhysicalComplexQuantity>();
	}

	[ExpressType("IfcPhysicalSimpleQuantity")]
	public partial class IfcPhysicalSimpleQuantity : Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity, Xbim.Ifc4.Interfaces.IIfcPhysicalSimpleQuantity
	{
		private Xbim.Ifc2x3.MeasureResource.IfcNamedUnit _unit;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNamedUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		IIfcNamedUnit IIfcPhysicalSimpleQuantity.Unit { get => Cross.To<IIfcNamedUnit>(Unit); set => Unit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNamedUnit>(value); }
	}

	[ExpressType("IfcQuantityArea")]
	public partial class IfcQuantityArea : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityArea
	{
		private Xbim.Ifc2x3.MeasureResource.IfcAreaMeasure _areaValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcAreaMeasure AreaValue { get => _areaValue; set => Set(v => _areaValue = v, _areaValue, value); }
		Xbim.Ifc4.MeasureResource.IfcAreaMeasure IIfcQuantityArea.AreaValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcAreaMeasure>(AreaValue); set => AreaValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcAreaMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityArea.Formula { get => default; set { } }
	}

	[ExpressType("IfcQuantityCount")]
	public partial class IfcQuantityCount : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityCount
	{
		private Xbim.Ifc2x3.MeasureResource.IfcCountMeasure _countValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcCountMeasure CountValue { get => _countValue; set => Set(v => _countValue = v, _countValue, value); }
		Xbim.Ifc4.MeasureResource.IfcCountMeasure IIfcQuantityCount.CountValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcCountMeasure>(CountValue); set => CountValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcCountMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityCount.Formula { get => default; set { } }
	}

	[ExpressType("IfcQuantityLength")]
	public partial class IfcQuantityLength : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityLength
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure _lengthValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure LengthValue { get => _lengthValue; set => Set(v => _lengthValue = v, _lengthValue, value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure IIfcQuantityLength.LengthValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(LengthValue); set => LengthValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityLength.Formula { get => default; set { } }
	}

	[ExpressType("IfcQuantityTime")]
	public partial class IfcQuantityTime : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityTime
	{
		private Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure _timeValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure TimeValue { get => _timeValue; set => Set(v => _timeValue = v, _timeValue, value); }
		Xbim.Ifc4.MeasureResource.IfcTimeMeasure IIfcQuantityTime.TimeValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcTimeMeasure>(TimeValue); set => TimeValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityTime.Formula { get => default; set { } }
	}

	[ExpressType("IfcQuantityVolume")]
	public partial class IfcQuantityVolume : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityVolume
	{
		private Xbim.Ifc2x3.MeasureResource.IfcVolumeMeasure _volumeValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcVolumeMeasure VolumeValue { get => _volumeValue; set => Set(v => _volumeValue = v, _volumeValue, value); }
		Xbim.Ifc4.MeasureResource.IfcVolumeMeasure IIfcQuantityVolume.VolumeValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcVolumeMeasure>(VolumeValue); set => VolumeValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcVolumeMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityVolume.Formula { get => default; set { } }
	}

	[ExpressType("IfcQuantityWeight")]
	public partial class IfcQuantityWeight : Xbim.Ifc2x3.QuantityResource.IfcPhysicalSimpleQuantity, Xbim.Ifc4.Interfaces.IIfcQuantityWeight
	{
		private Xbim.Ifc2x3.MeasureResource.IfcMassMeasure _weightValue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcMassMeasure WeightValue { get => _weightValue; set => Set(v => _weightValue = v, _weightValue, value); }
		Xbim.Ifc4.MeasureResource.IfcMassMeasure IIfcQuantityWeight.WeightValue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcMassMeasure>(WeightValue); set => WeightValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcMassMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcQuantityWeight.Formula { get => default; set { } }
	}
}
