/*
 * Defines the flat slab variant of the shared slab base and adds a SlabType value on top of it.
 * That value is serialized after the base state and version. It is also exposed as an enum dynamic
 * property that the slab cross-section reuses. Display defaults come from fixed parameter
 * identifiers, and no slope is set. Editing opens the common slab dialog through a slab-specific
 * view model. CreateAndPlace builds a slab and starts the inherited placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using McEntity = Pelvira.DatabaseServices.McEntity;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Multicad.DynamicProperties;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Multicad.Serialization;

namespace Pelvira.Architecture
{
    [CustomEntity(clsid = "B03BAB08-646B-4A8E-9D8F-6D1AFD315570",
       UIName = "Slab",
       classCaption = "Multicad.Architecture.Properties.Resources.resources/SlabClassName")]
    public class McSlab : McSlabBase
    {
        /// <summary>
        /// Key for the slab type in the serialized data. TypeDynamicProperty.PropertyName uses the
        /// same text.
        /// </summary>
        public const string TypePropertyName = "SlabType";

        private const int MajorVersion = 1;
        private const int MinorVersion = 0;

        /// <summary>
        /// Outside deserialization it changes only through the Type setter. OnMcDeserialization
        /// assigns it directly, without TryModify.
        /// </summary>
        private SlabType _type;

        public McSlab()
            : this(CreateObjectFlags.Undefined)
        { }
        public McSlab(CreateObjectFlags flags)
            : base(flags)
        { }

        public static Guid TypeID
        {
            get
            {
                return McCustomBase.GetTypeID(typeof(McSlab));
            }
        }

        /// <summary> Тип плиты </summary>
        [Browsable(false)]
        public SlabType Type
        {
            get { return _type; }
            // An equal value returns early, so no modification is started. If TryModify refuses,
            // the old type silently stays.
            set
            {
                if (_type == value)
                    return;
                if (!TryModify())
                    return;
                _type = value;
            }
        }

        /// <summary>
        /// Returns false, whereas McRoof returns true.
        /// </summary>
        protected override bool IsSloping
        {
            get { return false; }
        }

        protected override string LocalizedDesignation
        {
            get { return Resources.Slab; }
        }

        protected override string MarksDbPath
        {
            get { return "Architecture\\Slab_Marks"; }
        }

        public static void CreateAndPlace()
        {
            var plate = new McSlab();
            plate.PlaceObject();
        }

        /// <summary>
        /// Appends the slab-type property to the list from the base class. If the base returns
        /// null, null is passed on and nothing is added.
        /// </summary>
        protected override List<McDynamicProperty> CreateDynamicProperties()
        {
            List<McDynamicProperty> dynamicProperties = base.CreateDynamicProperties();
            if (dynamicProperties != null)
            {
                dynamicProperties.Add(new TypeDynamicProperty(this));
            }
            return dynamicProperties;
        }

        protected override void InitDefaultParameters()
        {
            DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
            DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;

            // параметры отображения объекта по умолчанию
            DbEntity.Color = McParamManager.GetColorParam(28232);
            DbEntity.LineWeight = McParamManager.GetInt32Param(28233);
            DbEntity.Layer = McParamManager.GetStringParam(28231);
            // As in McRoof, an empty string selects ByObject, other strings become a line type
            // name, and non-string values change nothing.
            object paramValue = McParamManager.GetParam(28234);
            if (paramValue is string)
            {
                var tmp = paramValue as string;
                if (Util.IsEmpty(tmp))
                    DbEntity.LineType = LineTypes.ByObject;
                else
                    DbEntity.LineTypeName = tmp;
            }
        }

        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            // Uses the same SlabEditDialog as McRoof, only with SlabEditDialogViewModel; the view
            // model's reference is cleared in finally.
            var editViewModel = new SlabEditDialogViewModel(this);

            hresult result = hresult.S_OK;
            try
            {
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

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            // The base state is read before the version, mirroring the write order in
            // OnMcSerialization.
            info.GetObject("McSlabBase", this, typeof(McSlabBase));

            int majorVer, minorVer;
            if (!info.GetVersion(out majorVer, out minorVer))
                return hresult.E_FAIL;
            if (majorVer > MajorVersion)
                return hresult.E_NOT_IMPLEMENTED;
            if (majorVer == MajorVersion)
            {
                object typeObj;
                // In version 1 the type entry is required, and a missing entry fails the whole
                // load.
                if (!info.GetValue(TypePropertyName, out typeObj))
                    return hresult.E_FAIL;
                // An unboxing cast: the stored object must be a boxed SlabType, otherwise an
                // InvalidCastException is thrown.
                _type = (SlabType) typeObj;
                return hresult.S_OK;
            }
            return hresult.E_FAIL;
        }

        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            info.Add("McSlabBase", this, typeof(McSlabBase));
            info.AddVersion(MajorVersion, MinorVersion);
            // Written after the version pair, which matches the read order in OnMcDeserialization.
            info.Add(TypePropertyName, Type);
            return hresult.S_OK;
        }

        #region Свойства активного редактирования

        /// <summary>
        /// Exposes Type as an editable enum. Setting it goes through the Type setter, so TryModify
        /// and the equality check apply. McSlabBaseCrossSection also picks this property out of the
        /// slab's list.
        /// </summary>
        internal class TypeDynamicProperty : EnumDynamicProperty<McSlab, SlabType>
        {
            public const string PropertyName = "SlabType";
            public TypeDynamicProperty(McSlab owner)
                : base(owner, PropertyName, Resources.TypeProperty_DisplayName)
            {}

            /// <summary>
            /// Flags the property with DoNotAddToListPropEdit.
            /// </summary>
            public override Pelvira.ExAttributesProperties ExtendedAtributes
            {
                get { return Pelvira.ExAttributesProperties.DoNotAddToListPropEdit; }
            }

            protected override SlabType GetValueBase()
            {
                return Owner.Type;
            }

            protected override void SetValueBase(SlabType value)
            {
                Owner.Type = value;
            }
        }

        #endregion
    }
}
