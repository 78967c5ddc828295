/*
 * Defines the sloped roof variant of the shared slab base. It supplies the roof's designation and
 * marks path, and fills display defaults from the parameter manager with a slope angle of 30. It
 * opens the common slab edit dialog through a roof-specific view model. On save it writes the
 * base-class state followed by its own version pair; on load it reads that state back and accepts
 * only a matching major version. CreateAndPlace is the entry point that builds a roof with
 * undefined flags and starts the inherited interactive placement.
 */
using System;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Multicad.Serialization;
using McEntity = Pelvira.DatabaseServices.McEntity;

namespace Pelvira.Architecture
{
    [CustomEntity(clsid = "C8F759B2-4DF4-4441-ACF7-98EE8410D9A2",
        UIName = "Roof",
        classCaption = "Multicad.Architecture.Properties.Resources.resources/RoofClassName")]
    public class McRoof : McSlabBase
    {
        /// <summary>
        /// Parameter identifiers that InitDefaultParameters reads for the default layer, color,
        /// line weight and line type. They are public, so other code can query the same parameters.
        /// </summary>
        public const int LayerPropertyId = 28400;
        public const int ColorPropertyId = 28401;
        public const int LineWeightPropertyId = 28402;
        public const int LineTypePropertyId = 28403;

        /// <summary>
        /// This pair is written by OnMcSerialization and checked on load. A stored major version
        /// above 1 yields E_NOT_IMPLEMENTED, exactly 1 yields S_OK, and anything lower yields
        /// E_FAIL.
        /// </summary>
        private const int MajorVersion = 1;
        private const int MinorVersion = 0;

        public McRoof()
            : this(CreateObjectFlags.Undefined)
        { }

        public McRoof(CreateObjectFlags flags)
            : base(flags)
        { }

        public static Guid TypeID
        {
            get
            {
                return McCustomBase.GetTypeID(typeof(McRoof));
            }
        }

        /// <summary>
        /// Returns true, whereas McSlab returns false for the same override.
        /// </summary>
        protected override bool IsSloping
        {
            get { return true; }
        }

        protected override string LocalizedDesignation
        {
            get { return Resources.Roof; }
        }

        protected override string MarksDbPath
        {
            get { return "Architecture\\Roof_Marks"; }
        }

        #region Операции

        /// <summary>
        /// The result of PlaceObject is discarded, so callers cannot tell whether placement was
        /// cancelled.
        /// </summary>
        public static void CreateAndPlace()
        {
            var roof = new McRoof();
            roof.PlaceObject();
        }

        #endregion

        protected override void InitDefaultParameters()
        {
            DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
            DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

            // параметры отображения объекта по умолчанию
            DbEntity.Layer = McParamManager.GetStringParam(LayerPropertyId);
            DbEntity.Color = McParamManager.GetColorParam(ColorPropertyId);
            DbEntity.LineWeight = McParamManager.GetInt32Param(LineWeightPropertyId);
            // Only a string value changes the line type. An empty string selects ByObject, any
            // other string is used as a line type name, and a non-string value leaves the current
            // line type as it is.
            object paramValue = McParamManager.GetParam(LineTypePropertyId);
            if (paramValue is string)
            {
                string tmp = paramValue as string;
                if (Util.IsEmpty(tmp))
                    DbEntity.LineType = LineTypes.ByObject;
                else
                    DbEntity.LineTypeName = tmp;
            }

            // Set after all display defaults, so every new roof starts with a slope angle of 30.
            SlopeAngle = 30;
        }

        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            // The view model keeps a reference to this roof. The finally block clears it whether
            // the dialog returns normally or throws.
            var editViewModel = new RoofEditDialogViewModel(this);

            hresult result = hresult.S_OK;
            try
            {
                // A false result from ShowDialog turns into E_ABORT; any other outcome leaves
                // S_OK.
                if (!DialogManager.Instance.ShowDialog<SlabEditDialog>(McContext.MainWindow().Handle, editViewModel))
                {
                    result = hresult.E_ABORT;
                }
            }
            finally
            {
                editViewModel.Slab = null;
            }
            return result;

        }

        public override hresult OnMcSerialization(Pelvira.McSerializationInfo info)
        {
            // The base state goes in first under the key "McSlabBase". OnMcDeserialization reads
            // it back with the same key and type before it checks the version.
            info.Add("McSlabBase", this, typeof(McSlabBase));
            info.AddVersion(MajorVersion, MinorVersion);
            return hresult.S_OK;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            info.GetObject("McSlabBase", this, typeof(McSlabBase));

            int majorVer, minorVer;
            if (!info.GetVersion(out majorVer, out minorVer))
                return hresult.E_FAIL;
            if (majorVer > MajorVersion)
                return hresult.E_NOT_IMPLEMENTED;
            // Version 1 stores nothing beyond the base state, so no further values are read.
            if (majorVer == MajorVersion)
            {
                return hresult.S_OK;
            }
            return hresult.E_FAIL;
        }
    }
}
