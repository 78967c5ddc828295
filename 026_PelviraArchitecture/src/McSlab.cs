/*
 * A flat slab entity built on McSlabBase that adds one persisted value, its SlabType. SlabType is
 * exposed to property panels through a dynamic property that reads and writes the Type property.
 * On creation, InitDefaultParameters takes scale from the current style and reads layer, colour,
 * line weight and line type from the parameter manager. Serialization writes the base state, then
 * version 1.0, then "SlabType". Deserialization reads them back in the same order and fails if the
 * type is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.Architecture 
{
	/// <summary>
	/// Slab
	/// </summary>
	[CustomEntity("B03BAB08-646B-4A8E-9D8F-6D1AFD315570", "Slab", "Multicad.Architecture.Properties.Resources.resources/SlabClassName")]
	public class McSlab : McSlabBase
	{
		/// <summary>
		/// Public copy of the dynamic property's name, so callers can look the property up without
		/// reaching the internal TypeDynamicProperty class.
		/// </summary>
		public static class DynamicPropertyNames
		{
			public const string Type = TypeDynamicProperty.PropertyName;
		}

		public static class PropertyIds
		{
			public const int Layer = 28231;
			public const int Color = 28232;
			public const int LineWeight = 28233;
			public const int LineType = 28234;
		}

		/// <summary>
		/// Reads and writes through Owner.Type, so an edit from a property panel goes through the
		/// setter's change check and TryModify.
		/// </summary>
		internal class TypeDynamicProperty : EnumDynamicProperty<McSlab, SlabType>
		{
			public const string PropertyName = "SlabType";

			public TypeDynamicProperty(McSlab owner)
				: base(owner, PropertyName, Resources.TypeProperty_DisplayName)
			{
			}

			public override ExAttributesProperties ExtendedAtributes
			{
				get
				{
					return ExAttributesProperties.Multiply;
				}
			}

			protected override SlabType GetValueBase()
			{
				return Owner.Type;
			}

			protected override bool SetValueBase(SlabType value)
			{
				Owner.Type = value;
				return true;
			}
		}

		/// <summary>
		/// Backing field for Type; OnMcDeserialization writes it directly, so loading skips the
		/// TryModify call in the setter.
		/// </summary>
		SlabType _type;
		private const int MajorVersion = 1;
		private const int MinorVersion = 0;

		/// <summary>
		/// Default contructor
		/// </summary>
		public McSlab()
			: this(CreateObjectFlags.None)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="flags"></param>
		public McSlab(CreateObjectFlags flags)
			: base(flags)
		{
			
		}

		///<summary>Идентификатор типа объекта</summary>
		public static Guid TypeID
		{
			get { return GetTypeID(typeof(McSlab)); }
		}

		/// <summary>
		/// Type
		/// </summary>
		[Browsable(false)]
		public SlabType Type
		{
			get
			{
				return _type;
			}
			set
			{
				// Only a real change is applied; if TryModify refuses, the setter returns quietly
				// and the old type stays.
				if (_type != value)
				{
					if (!TryModify())
					{
						return;
					}
					_type = value;
				}
			}
		}

		/// <summary>
		/// IsSloping
		/// </summary>
		protected override bool IsSloping
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// LocalizedDesignation
		/// </summary>
		protected override string LocalizedDesignation
		{
			get
			{
				return Pelvira.Architecture.Properties.Resources.Slab;
			}
		}

		/// <summary>
		/// MarksDbPath
		/// </summary>
		protected override string MarksDbPath
		{
			get
			{
				return @"Architecture\Slab_Marks";
			}
		}

		/// <summary>
		/// CreateAndPlace
		/// </summary>
		public static void CreateAndPlace()
		{
			McSlab slab = new McSlab();
			slab.PlaceObject();
		}

		/// <summary>
		/// CreateDynamicProperties
		/// </summary>
		/// <returns></returns>
		protected override List<McDynamicProperty> CreateDynamicProperties()
		{
			// The Type property is appended only when the base returns a list; a null from the
			// base is passed on unchanged.
			var dynamicProperties = base.CreateDynamicProperties();
			if (dynamicProperties != null)
			{
				 dynamicProperties.Add(new TypeDynamicProperty(this));
			}
			return dynamicProperties;
		}

		/// <summary>
		/// InitDefaultParameters
		/// </summary>
		protected override void InitDefaultParameters()
		{
			var dbEntity = DbEntity;
			dbEntity.Scale = McObjectManager.CurrentStyle.Scale;
			dbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

			dbEntity.Color = McParamManager.GetColorParam(PropertyIds.Color);
			dbEntity.LineWeight = McParamManager.GetInt32Param(PropertyIds.LineWeight);
			dbEntity.Layer = McParamManager.GetStringParam(PropertyIds.Layer);

			var lineType = McParamManager.GetStringParam(PropertyIds.LineType);
			// An empty line-type parameter falls back to ByObject; any other value is applied by
			// name.
			if (Util.IsEmpty(lineType))
			{
				dbEntity.LineType = LineTypes.ByObject;
			}
			else
			{
				dbEntity.LineTypeName = lineType;
			}
		}

		/// <summary>
		/// OnEdit
		/// </summary>
		/// <param name="pnt"></param>
		/// <param name="editFlags"></param>
		/// <returns></returns>
		public override hresult OnEdit(Point3d pnt, EditFlags editFlags)
		{
			var viewModel = new SlabEditDialogViewModel(this);
			return OnEditCore(viewModel, pnt, editFlags);
		}

		/// <summary>
		/// OnMcDeserialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			// The base state is restored first, under the same key that OnMcSerialization writes.
			info.GetObject("McSlabBase", this, typeof(McSlabBase));

			int majorVersion, minorVersion;
			if (!info.GetVersion(out majorVersion, out minorVersion))
			{
				return hresult.e_Fail;
			}
			if (majorVersion > MajorVersion)
			{
				return hresult.e_NotImplemented;
			}

			if (majorVersion == 1)
			{
				object type;
				// The "SlabType" key must match OnMcSerialization; if it is missing, loading
				// returns e_Fail after the base state has already been read.
				if (!info.GetValue("SlabType", out type))
				{
					return hresult.e_Fail;
				}
				// The stored value comes back as object and is cast to SlabType.
				_type = (SlabType)type;

				return hresult.s_Ok;
			}
			return hresult.e_Fail;
		}

		/// <summary>
		/// OnMcSerialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			info.Add("McSlabBase", this, typeof(McSlabBase));

			info.AddVersion(MajorVersion, MinorVersion);
			// The type is written after the version, in the same order OnMcDeserialization reads
			// it.
			info.Add("SlabType", Type);

			return hresult.s_Ok;
		}
	}
}
