using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.CustomObjectBase;

namespace McKM
{
    /// <summary>
    /// Класс реализующий параметрический объект уголка листового горячекатаного. <see cref="KmParametricProfile"/>
    /// </summary>
    [Pelvira.Runtime.CustomEntity("{7398B1DD-9971-4D2D-8F5C-092427323F97}", HandleName = "KmParametricAngle", RegisteredName = "McKM.Resources.Strings.resources/ParametricAngleClsName")]
    public class KmParametricAngle : KmParametricProfile
    {
        /// <summary>
        /// Поля для хранения пар "JUS-параметр"-"рус.наименование"
        /// <para>для равнополочных уголков</para>
        /// </summary>
        private static readonly Dictionary<string, string> s_equalLegsAngleParameterNames;

        /// <summary>
        /// <para>для неравнополочных уголков</para>
        /// </summary>
        private static readonly Dictionary<string, string> s_unequalLegsAngleParameterNames;

        /// <summary>
        /// Set only by CreateInstance and by read; the default constructor used by the class
        /// factory leaves it false until read restores the stored value.
        /// </summary>
        private bool _hasDifferentLegs;

        /// <summary>
        /// Строка с id объекта в базе данных Сортамента для профиля Уголок стальной горячекатаный равнополочный ГОСТ 8509-93
        /// </summary>
        public const long DBID_HotRolledEqualLegsAngle = 5217565357477473518;

        /// <summary>
        /// Строка с id объекта в базе данных Сортамента для профиля Уголок стальной горячекатаный неравнополочный ГОСТ 8510-86
        /// </summary>
        public const long DBID_HotRolledUnequalLegsAngle = 4805777779916763392;

        /// <summary>
        /// Строка с id объекта в базе данных Сортамента для профиля Уголок стальной гнутый равнополочный ГОСТ 30245-2003
        /// </summary>
        public const long DBID_BendedEqualLegsAngle = 5762186981378486077;

        /// <summary>
        /// Строка с id объекта в базе данных Сортамента для профиля Уголок стальной гнутый неравнополочный ГОСТ 30245-2003
        /// </summary>
        public const long DBID_BendedUnequalLegsAngle = 4805777779916763392;

        /// <summary>
        /// Класс параметрического объекта уголка
        /// </summary>
        public const string SubtypeName = "Angle";

        /// <summary>
        /// Parameter name that contained in code and parametric image
        /// </summary>
        public const string ParameterName_Length = "L";

        /// <summary>
        /// Parameter name that contained in code and parametric image
        /// </summary>
        public const string ParameterName_MajorLegWidth = "B";

        /// <summary>
        /// Parameter name that contained in code and parametric image
        /// </summary>
        public const string ParameterName_LegWidth = "b";

        /// <summary>
        /// Parameter name that contained in code and parametric image
        /// </summary>
        public const string ParameterName_Thickness = "s";

        /// <summary>
        /// Both tables are keyed by the parameter names below. The equal-legs table has no "B"
        /// entry because both legs share the single width "b".
        /// </summary>
        static KmParametricAngle()
        {
            s_equalLegsAngleParameterNames = new Dictionary<string, string> {
                { ParameterName_Length, McKM.Resources.Strings.Length },
                { ParameterName_LegWidth, McKM.Resources.Strings.SchematicProfile_FlangeWidth },
                { ParameterName_Thickness, McKM.Resources.Strings.Thickness },
            };

            s_unequalLegsAngleParameterNames = new Dictionary<string, string> {
                { ParameterName_Length, McKM.Resources.Strings.Length },
                { ParameterName_MajorLegWidth, McKM.Resources.Strings.LargerFlangeWidth },
                { ParameterName_LegWidth, McKM.Resources.Strings.SmallerFlangeWidth },
                { ParameterName_Thickness, McKM.Resources.Strings.Thickness },
            };
        }
        /// <summary>
        /// The constructor for use of the MultiCAD class factory
        /// </summary>
        public KmParametricAngle() {
        }

        /// <summary>
        /// This constructor for use inside the .NET when create the object with <code>new</code>
        /// </summary>
        /// <param name="createFlags"></param>
        public KmParametricAngle(Pelvira.DatabaseServices.CreateObjectFlags createFlags)
            : base(createFlags)
        {
        }

        /// <summary>
        /// Возвращает неизменяемые имена параметров для равнополочных уголков
        /// </summary>
        public static IDictionary<string, string> EqualLegsAngleParameterNames
        {
            // A new copy is returned on each call, so a caller editing the result never alters the
            // shared static table.
            get { return new Dictionary<string, string>(KmParametricAngle.s_equalLegsAngleParameterNames); }
        }

        /// <summary>
        /// Возвращает неизменяемые имена параметров для неравнополочных уголков
        /// </summary>
        public static IDictionary<string, string> UnequalLegsAngleParameterNames
        {
            // Returned as a copy for the same reason as the equal-legs table.
            get { return new Dictionary<string, string>(KmParametricAngle.s_unequalLegsAngleParameterNames); }
        }

        /// <summary>
        /// Uniq id for object type.
        /// Return guid associated with <c>KmParametricAngle</c> class declared in assembly.
        /// Can be passed as a parameter to any MultiCAD functions needed id of object type.
        /// </summary>
        /// <returns>Object type id</returns>
        public new static Guid TypeID { get { return McCustomBase.GetTypeID(typeof(KmParametricAngle)); } }

        /// <summary>
        /// Имеет ли разные полки
        /// </summary>
        public bool HasDifferentLegs { get { return _hasDifferentLegs; } }

        /// <summary>
        /// Метод для создания экземпляра создает KmParametricAngle
        /// </summary>
        /// <param name="objectDbId"></param>
        /// <param name="parameterNames"></param>
        /// <param name="hasDifferentLegs"></param>
        /// <returns></returns>
        public static KmParametricAngle CreateInstance(long objectDbId, IDictionary<string, string> parameterNames, bool hasDifferentLegs) {
            // The parameterless constructor is used here, the same one the class factory calls.
            var instance = new KmParametricAngle();
            // When Initialize fails the caller receives null, so every Create* factory can return
            // null.
            var isInitalized = instance.Initialize(objectDbId, parameterNames, true);
            if (!isInitalized) {
                return null;
            }

            // The flag is set only after a successful Initialize, so a half-built instance is
            // never returned.
            instance._hasDifferentLegs = hasDifferentLegs;
            return instance;
        }

        /// <summary>
        /// Создаёт равнополочный уголок горячекатаный
        /// </summary>
        /// <returns></returns>
        public static KmParametricAngle CreateHotRolledEqualLegsAngle() => 
            CreateInstance(DBID_HotRolledEqualLegsAngle, EqualLegsAngleParameterNames, false);

        /// <summary>
        /// <para>Создаёт неравнополочный уголок горячекатаный</para>
        /// </summary>
        /// <returns></returns>
        public static KmParametricAngle CreateHotRolledUnequalLegsAngle() =>
            CreateInstance(DBID_HotRolledUnequalLegsAngle, UnequalLegsAngleParameterNames, true);

        /// <summary>
        /// <para>Создаёт равнополочный уголок гнутый</para>
        /// </summary>
        /// <returns></returns>
        public static KmParametricAngle CreateBendedEqualLegsAngle() =>
            CreateInstance(DBID_BendedEqualLegsAngle, EqualLegsAngleParameterNames, false);

        /// <summary>
        /// <para>Создаёт неравнополочный уголок гнутый</para>
        /// </summary>
        /// <returns></returns>
        public static KmParametricAngle CreateBendedUnequalLegsAngle() =>
            CreateInstance(DBID_BendedUnequalLegsAngle, UnequalLegsAngleParameterNames, true);

        /// <summary>
        /// Say <c>true</c> if support new streamed serialization Save/Load methods
        /// Say <c>false</c> if not support streamed Save/Load methods
        /// </summary>
        /// <returns></returns>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }
        /// <summary>
        /// New streamed writing a class data to a <c>Multicad.McStream</c> byte storage.
        /// </summary>
        /// <param name="stream">Stream usd to writing object data</param>
        /// <returns></returns>
        public override Pelvira.hresult write(Pelvira.McStream stream)
        {
            // Version 1.0. read rejects any major version other than 1, so a change in layout has
            // to keep this version in step with read.
            stream.WriteVersionBlockStart(1, 0);
            base.write(stream);
            // The flag is written after the base data, and read must take it back in that same
            // order.
            stream.PutBool(_hasDifferentLegs);
            stream.WriteVersionBlockEnd();
            return Pelvira.hresult.s_Ok;
        }
        /// <summary>
        /// New streamed reading a class data from a <c>Multicad.McStream</c> byte storage
        /// </summary>
        /// <param name="stream">Stream usd to reading object data</param>
        /// <returns></returns>
        public override Pelvira.hresult read(Pelvira.McStream stream)
        {
            short version;
            short subversion;
            // Fails before any field is touched when the version block header cannot be read.
            if (!stream.ReadVersionBlockStart(out version, out subversion))
                return Pelvira.hresult.e_Fail;
            // Получить версию записанных данных
            if (version != 1)
                return Pelvira.hresult.e_Fail;            
            // Прочитать унаследованные данные
            if (!base.read(stream).IsSuccess())
                return Pelvira.hresult.e_Fail;            
            // Считать признак разных полок
            stream.GetBool(out this._hasDifferentLegs);

            // The closing marker has to match the block opened above, or the load is reported as
            // failed.
            if (!stream.ReadVersionBlockEnd())
                return Pelvira.hresult.e_Fail;
            return Pelvira.hresult.s_Ok;
        }
    }
}
