/*
 * A sloped slab entity built on McSlabBase. It differs from the flat slab only in its sloping
 * flag, its marks path, its defaults and its edit dialog. On creation, InitDefaultParameters takes
 * scale from the current style, reads layer, colour, line weight and line type from the parameter
 * manager, and sets the slope angle to 30. Serialization stores the base slab state under
 * "McSlabBase" and then a 1.0 version. It stores no fields of its own, so deserialization only
 * restores the base state and checks the version.
 */
using System;
using Pelvira;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Roof
	/// </summary>
	[CustomEntity("C8F759B2-4DF4-4441-ACF7-98EE8410D9A2", "Roof", "Multicad.Architecture.Properties.Resources.resources/RoofClassName")]
	public class McRoof : McSlabBase
	{
		/// <summary>
		/// Keys passed to McParamManager in InitDefaultParameters to read this entity's default
		/// layer, colour, line weight and line type.
		/// </summary>
		public static class PropertyIds
		{
			public const int Layer = 28400;
			public const int Color = 28401;
			public const int LineWeight = 28402;
			public const int LineType = 28403;
		}

		/// <summary>
		/// Version written by OnMcSerialization; OnMcDeserialization rejects any stored major
		/// version higher than this one.
		/// </summary>
		private const int MajorVersion = 1;
		private const int MinorVersion = 0;

		/// <summary>
		/// Default contructor
		/// </summary>
		public McRoof()
			: this(CreateObjectFlags.None)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="flags"></param>
		public McRoof(CreateObjectFlags flags)
			: base(flags)
		{ }

		///<summary>Идентификатор типа объекта</summary>
		public static Guid TypeID
		{
			get { return GetTypeID(typeof(McRoof)); }
		}

		/// <summary>
		/// LocalizedDesignation
		/// </summary>
		protected override string LocalizedDesignation
		{
			get
			{
				return Pelvira.Architecture.Properties.Resources.Roof;
			}
		}

		/// <summary>
		/// Returns true, where McSlab returns false for the same override.
		/// </summary>
		protected override bool IsSloping
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// MarksDbPath
		/// </summary>
		protected override string MarksDbPath
		{
			get
			{
				return @"Architecture\Roof_Marks";
			}
		}

		/// <summary>
		/// CreateAndPlace
		/// </summary>
		public static void CreateAndPlace()
		{
			McRoof roof = new McRoof();
			roof.PlaceObject();
		}

		/// <summary>
		/// InitDefaultParameters
		/// </summary>
		protected override void InitDefaultParameters()
		{
			var dbEntity = DbEntity;
			dbEntity.Scale = McObjectManager.CurrentStyle.Scale;
			dbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

			dbEntity.Layer = McParamManager.GetStringParam(PropertyIds.Layer);
			dbEntity.Color = McParamManager.GetColorParam(PropertyIds.Color);
			dbEntity.LineWeight = McParamManager.GetInt32Param(PropertyIds.LineWeight);

			// An empty line-type parameter falls back to ByObject; any other value is applied by
			// name through LineTypeName.
			var lineType = McParamManager.GetStringParam(PropertyIds.LineType);
			if (Util.IsEmpty(lineType))
			{
				dbEntity.LineType = LineTypes.ByObject;
			}
			else
			{
				dbEntity.LineTypeName = lineType;
			}

			// The slope angle is assigned last, after all the style and parameter defaults.
			SlopeAngle = 30;
		}

		/// <summary>
		/// OnEdit
		/// </summary>
		/// <param name="pnt"></param>
		/// <param name="editFlags"></param>
		/// <returns></returns>
		public override hresult OnEdit(Point3d pnt, EditFlags editFlags)
		{
			var viewModel = new RoofEditDialogViewModel(this);
			return OnEditCore(viewModel, pnt, editFlags);
		}

		/// <summary>
		/// OnMcSerialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// The base state goes first, under the same "McSlabBase" key that OnMcDeserialization
			// reads back.
			info.Add("McSlabBase", this, typeof(McSlabBase));

			info.AddVersion(MajorVersion, MinorVersion);

			return hresult.s_Ok;
		}

		/// <summary>
		/// OnMcDeserialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			// The base state is restored before the version is checked, so it is already loaded
			// even when this method then returns a failure.
			info.GetObject("McSlabBase", this, typeof(McSlabBase));

			int majorVersion, minorVersion;
			// No version gives e_Fail, a newer major gives e_NotImplemented, major 1 gives
			// success, and any lower major such as 0 falls through to e_Fail.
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
				return hresult.s_Ok;
			}
			return hresult.e_Fail;
		}
	}
}
