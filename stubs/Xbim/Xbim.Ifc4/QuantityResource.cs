// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of QuantityResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.QuantityResource
{
	[ExpressType("IfcPhysicalComplexQuantity")]
	public partial class IfcPhysicalComplexQuantity : Xbim.Ifc4.QuantityResource.IfcPhysicalQuantity, IIfcPhysicalComplexQuantity
	{
		/// <summary>
		/// The set is created on first read in this stub, whereas Xbim creates it in the entity's
		/// constructor.
		/// </summary>
		private ItemSet<IIfcPhysicalQuantity> _hasQuantities;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcPhysicalQuantity> HasQuantities { get => _hasQuantities ?? (_hasQuantities = new ItemSet<IIfcPhysicalQuantity>(this)); private set => _hasQuantities = (ItemSet<IIfcPhysicalQuantity>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel _discrimination;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Discrimination { get => _discrimination; set => Set(v => _discrimination = v, _discrimination, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _quality;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Quality { get => _quality; set => Set(v => _quality = v, _quality, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _usage;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Usage { get => _usage; set => Set(v => _usage = v, _usage, value); }
	}

	[ExpressType("IfcPhysicalQuantity")]
	public partial class IfcPhysicalQuantity : PersistEntity, IIfcPhysicalQuantity
	{
		/// <summary>
		/// Xbim declares IfcPhysicalQuantity abstract, as the schema does, so only concrete
		/// quantities can be created there. This stub class is not abstract and can be instantiated
		/// directly.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		[EntityAttribute(-1, inverseOf: "HasQuantities")]
		public IEnumerable<IIfcPhysicalComplexQuantity> PartOfComplex => Inverse<IIfcPhysicalComplexQuantity>(r => r.HasQuantities.Contains(this));
	}

	[ExpressType("IfcPhysicalSimpleQuantity")]
	public partial class IfcPhysicalSimpleQuantity : Xbim.Ifc4.QuantityResource.IfcPhysicalQuantity, IIfcPhysicalSimpleQuantity
	{
		/// <summary>
		/// IfcPhysicalSimpleQuantity is abstract in Xbim, so only concrete subtypes such as
		/// IfcQuantityLength can be created there. This stub class is not abstract and can be
		/// instantiated directly.
		/// </summary>
		private IIfcNamedUnit _unit;
		[EntityAttribute(3, true)]
		public IIfcNamedUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
	}

	[ExpressType("IfcQuantityArea")]
	public partial class IfcQuantityArea : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityArea
	{
		private Xbim.Ifc4.MeasureResource.IfcAreaMeasure _areaValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcAreaMeasure AreaValue { get => _areaValue; set => Set(v => _areaValue = v, _areaValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}

	[ExpressType("IfcQuantityCount")]
	public partial class IfcQuantityCount : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityCount
	{
		private Xbim.Ifc4.MeasureResource.IfcCountMeasure _countValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcCountMeasure CountValue { get => _countValue; set => Set(v => _countValue = v, _countValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}

	[ExpressType("IfcQuantityLength")]
	public partial class IfcQuantityLength : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityLength
	{
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure _lengthValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure LengthValue { get => _lengthValue; set => Set(v => _lengthValue = v, _lengthValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}

	[ExpressType("IfcQuantityTime")]
	public partial class IfcQuantityTime : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityTime
	{
		private Xbim.Ifc4.MeasureResource.IfcTimeMeasure _timeValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcTimeMeasure TimeValue { get => _timeValue; set => Set(v => _timeValue = v, _timeValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}

	[ExpressType("IfcQuantityVolume")]
	public partial class IfcQuantityVolume : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityVolume
	{
		private Xbim.Ifc4.MeasureResource.IfcVolumeMeasure _volumeValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcVolumeMeasure VolumeValue { get => _volumeValue; set => Set(v => _volumeValue = v, _volumeValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}

	[ExpressType("IfcQuantityWeight")]
	public partial class IfcQuantityWeight : Xbim.Ifc4.QuantityResource.IfcPhysicalSimpleQuantity, IIfcQuantityWeight
	{
		private Xbim.Ifc4.MeasureResource.IfcMassMeasure _weightValue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcMassMeasure WeightValue { get => _weightValue; set => Set(v => _weightValue = v, _weightValue, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _formula;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get => _formula; set => Set(v => _formula = v, _formula, value); }
	}
}
