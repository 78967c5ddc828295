using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using McKM.Resources;

namespace McKM
{
	/// <summary>
	/// Класс "объект конструирования" структурного проекта. Умеет работать с McPrjNode 'kmobj'
	/// </summary>
	public partial class KmObject : IKmGenericObj
    {
        /// <summary>
        /// проектный узел этого объекта
        /// </summary>
        protected McPrjNode m_McPrjNode = null;

        /// <summary>
        /// Лимит длины для спецификации
        /// </summary>
        public const double с_dLengthLimit = 50000;//mm

        /// <summary>
        /// Each lookup is kept as a forward map and a reverse map. The reverse maps are built from
        /// the forward ones in _initStaticDicts, so the two directions always hold the same pairs.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Pelvira.Objects.McParametricObject.ViewType, string> _s_MapParametricViewTypeToStr = new System.Collections.Generic.Dictionary<McParametricObject.ViewType, string>();
        private static System.Collections.Generic.Dictionary<string, McParametricObject.ViewType> _s_MapStrToParametricViewType = new System.Collections.Generic.Dictionary<string, McParametricObject.ViewType>();
        private static System.Collections.Generic.Dictionary<KmCompositeSectionType, string> _s_MapSectionTypeToStr = new System.Collections.Generic.Dictionary<KmCompositeSectionType, string>();
        private static System.Collections.Generic.Dictionary<string, KmCompositeSectionType> _s_MapStrToSectionType = new System.Collections.Generic.Dictionary<string, KmCompositeSectionType>();
        private static System.Collections.Generic.Dictionary<KmPresentType, string> _s_MapPresentTypeToStr = new System.Collections.Generic.Dictionary<KmPresentType, string>();
        private static System.Collections.Generic.Dictionary<string, KmPresentType> _s_MapStrToPresentType = new System.Collections.Generic.Dictionary<string, KmPresentType>();
        private static System.Collections.Generic.Dictionary<KmAlignmentType, string> _s_MapAlignTypeToStr = new System.Collections.Generic.Dictionary<KmAlignmentType, string>();
        private static System.Collections.Generic.Dictionary<string, KmAlignmentType> _s_MapStrToAlignType = new System.Collections.Generic.Dictionary<string, KmAlignmentType>();
        private static System.Collections.Generic.Dictionary<KmMarkNoteType, string> _s_MapMarkNoteTypeToStr = new System.Collections.Generic.Dictionary<KmMarkNoteType, string>();
        private static System.Collections.Generic.Dictionary<string, KmMarkNoteType> _s_MapStrToMarkNoteType = new System.Collections.Generic.Dictionary<string, KmMarkNoteType>();
        private static System.Collections.Generic.Dictionary<KmMarkContentType, string> _s_MapMarkContentTypeToStr = new System.Collections.Generic.Dictionary<KmMarkContentType, string>();
        private static System.Collections.Generic.Dictionary<string, KmMarkContentType> _s_MapStrToMarkContentType = new System.Collections.Generic.Dictionary<string, KmMarkContentType>();


        /// <summary>
        /// Fills all the lookup maps once. Every public conversion method calls this first, so a
        /// conversion never sees an empty map.
        /// </summary>
        private static void _initStaticDicts()
        {
            // The section map is filled first, so a non-empty section map is taken to mean that
            // every map is filled.
            if (_s_MapSectionTypeToStr.Count > 0)
                return;//инициализация выполнена

            // These Russian literals are the stored and displayed names of the section types.
            // StringToSectionType matches them exactly, so renaming one breaks the reading of any
            // value already saved under the old name.
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1DoubleTee] = "Двутавр";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1Tee] = "Тавр";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1Channel] = "Швеллер";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1AngleDiff] = "Уголок неравнополочный";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1AngleEqual] = "Уголок равнополочный";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1Rectangular] = "Труба прямоугольная";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1Square] = "Труба квадратная";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1Circular] = "Труба круглая";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k1BentProfile] = "Гнутый профиль";

            _s_MapSectionTypeToStr[KmCompositeSectionType.k2SolidClosedChannels] = "Прямоугольное сечение из двух швеллеров";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2OpenedChannels] = "Сечение из двух швеллеров";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2SolidClosedAngles] = "Прямоугольное сечение из двух уголков";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2OpenedEqualAngles] = "Сечение из равнополочных уголков";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2OpenedDiffShortAngles] = "Сечение из неравнополочных уголков по короткой полке";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2OpenedDiffLongAngles] = "Сечение из неравнополочных уголков по длинной полке";
            _s_MapSectionTypeToStr[KmCompositeSectionType.k2CrossEqualAngles] = "Крестовое сечение из равнополочных уголков";

            // Present, view, note and alignment names come from localized resources. A string
            // saved under one UI language therefore converts back only while the same resources
            // are loaded.
            _s_MapPresentTypeToStr[KmPresentType.kSchematic] = Strings.ObjPresentType_Schematic; //"Схематичное";
            _s_MapPresentTypeToStr[KmPresentType.kSimple] = Strings.ObjPresentType_Simple; //"Упрощенное";
            _s_MapPresentTypeToStr[KmPresentType.kExact] = Strings.ObjPresentType_Exact; //"Точное";


            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Front] = Strings.ViewOrientName_Front;//"Спереди";
            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Back] = Strings.ViewOrientName_Rear;//"Сзади";
            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Section] = Strings.Section;//"Сечение";
            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Top] = Strings.ViewOrientName_Top;//"Cверху";
            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Bottom] = Strings.ViewOrientName_Bottom;//"Снизу";
            _s_MapParametricViewTypeToStr[McParametricObject.ViewType.Right] = Strings.ViewOrientName_Right;//"Справа";

            _s_MapMarkNoteTypeToStr[KmMarkNoteType.kNone] = Strings.None;
            _s_MapMarkNoteTypeToStr[KmMarkNoteType.kPositionNote] = Strings.PositionNote;
            _s_MapMarkNoteTypeToStr[KmMarkNoteType.kLinearMarkNote] = Strings.LinearConstructionNote;
            _s_MapMarkNoteTypeToStr[KmMarkNoteType.kOnlyTextNote] = Strings.PileNoteOnlyText;

            _s_MapMarkContentTypeToStr[KmMarkContentType.kPosition] = Strings.Position;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kDimensionType] = Strings.DimensionType;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kDesignation] = Strings.Designation;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kStandard] = Strings.Standard;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kThickness] = Strings.Thickness;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kDenomination] = Strings.Denomination;
            // Combined content types are built as "A/B" from two resource strings. The result must
            // not equal any other entry, or the reverse map will throw.
            _s_MapMarkContentTypeToStr[KmMarkContentType.kPosAndDimType] = Strings.Position + "/" + Strings.DimensionType;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kPosAndMaterial] = Strings.Position + "/" + Strings.Material;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kDimTypeAndMaterial] = Strings.DimensionType + "/" + Strings.Material;
            _s_MapMarkContentTypeToStr[KmMarkContentType.kMark] = Strings.Mark;

            

            _s_MapAlignTypeToStr[KmAlignmentType.kCenter] = Strings.Center; //"центрирование";
            _s_MapAlignTypeToStr[KmAlignmentType.kLeftTop] = Strings.LeftTop; //"выравнивание по левой верхней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kLeftMiddle] = Strings.LeftCenter; //"выравнивание по левой средней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kLeftBottom] = Strings.LeftBottom; //"выравнивание по левой нижней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kRightTop] = Strings.RightTop; //"выравнивание по правой верхней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kRightMiddle] = Strings.RightCenter; //"выравнивание по правой средней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kRightBottom] = Strings.RightBottom; //"выравнивание по правой нижней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kTopMiddle] = Strings.TopCenter; //"выравнивание по верхней средней границе";
            _s_MapAlignTypeToStr[KmAlignmentType.kBottomMiddle] = Strings.BottomCenter; //"выравнивание по нижней средней границе";

            _s_MapAlignTypeToStr[KmAlignmentType.kOnCenter] = Strings.OnCenter; //"по центру";
            _s_MapAlignTypeToStr[KmAlignmentType.kInternal] = Strings.AlongInternalEdge; //"по внутренней грани";
            _s_MapAlignTypeToStr[KmAlignmentType.kExternal] = Strings.AlongExternalEdge; //"по внешней грани";
            _s_MapAlignTypeToStr[KmAlignmentType.kCustBottom] = Strings.PileBottom; //"нижняя точка сваи";
            _s_MapAlignTypeToStr[KmAlignmentType.kCustTop] = Strings.PileTop; //"верхняя точка сваи";


            // Add throws on a duplicate key. Every display string within one map must therefore be
            // unique, or the first conversion call fails partway through the maps.
            foreach(KeyValuePair<KmCompositeSectionType, string> pair in _s_MapSectionTypeToStr)
                _s_MapStrToSectionType.Add(pair.Value, pair.Key);

            foreach (KeyValuePair<McParametricObject.ViewType, string> pair in _s_MapParametricViewTypeToStr)
                _s_MapStrToParametricViewType.Add(pair.Value, pair.Key);


            foreach (KeyValuePair<KmPresentType, string> pair in _s_MapPresentTypeToStr)
                _s_MapStrToPresentType.Add(pair.Value, pair.Key);


            foreach (KeyValuePair<KmMarkNoteType, string> pair in _s_MapMarkNoteTypeToStr)
                _s_MapStrToMarkNoteType.Add(pair.Value, pair.Key);

            foreach (KeyValuePair<KmMarkContentType, string> pair in _s_MapMarkContentTypeToStr)
                _s_MapStrToMarkContentType.Add(pair.Value, pair.Key);

            foreach (KeyValuePair<KmAlignmentType, string> pair in _s_MapAlignTypeToStr)
                _s_MapStrToAlignType.Add(pair.Value, pair.Key);
        }


        #region Схематичные параметры гнутых профилей
        // Названия гнутых профилей в системном перечне
        // Для профилей, которых не знает это приложение, схематичные параметры получают значения по умолчанию


        /// <summary>
        /// Признак схематичного(!) параметра, предложенного в дефолтах. Для некоторых типов профилей должны быть специальные значения!
        /// Передается или только имя параметра, или имя параметра, ID кода размерного параметрического объекта, и имя класса параметрического объекта
        /// </summary>
        /// <param name="name"></param>
        /// <param name="DimTypeID"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public static double GetSchematicBentProfileDefValue(string name, string DimTypeID, string className)
        {
            // Only the Z-profile height and wall parameters have per-class defaults. Any other
            // name returns -1.0, which marks "no special value" for the caller.
            if ((name != KmProject._SchematicProfile_Params.SP_Z_H_Height) &&
                (name != KmProject._SchematicProfile_Params.SP_Z_W_Wall))
                return -1.0;

            // These are the fallbacks when the class is unknown or unlisted: height 10, wall 4.
            double _defValue;
            if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                _defValue = 10.0;
            else
                _defValue = 4.0;

            // When no class name is given, it is taken from the parametric object that DimTypeID
            // resolves to. If parsing fails, the generic fallback stays in place.
            if (string.IsNullOrEmpty(className))
            {
                McParametricObject _pObj = null;
                if ((KmProject.DimTypeID_Parse(DimTypeID, out _pObj)) && (_pObj != null))
                    className = _pObj.ClassName;
            }

            if (!string.IsNullOrEmpty(className))
            {
                // Class names must match exactly and are case-sensitive. Any class not listed here
                // keeps the fallback from above.
                switch (className)
                {
                    case "PN-SP-2001":// Реальный класс параметрического объекта для параметрического профиля типа PN
                    case "PS-SP-2001"://То же для профиля типа PS
                    case "PN28-SP-2001"://То же для профиля типа PN28
                        // For these classes both parameters get 10.
                        _defValue = 10.0;
                        break;
                    case "PU-SP-2001"://Реальный класс параметрического объекта для параметрического профиля типа PU
                        // For this class both height and wall get 5.
                        _defValue = 5.0;
                        break;
                    case "PP-SP-2001"://Реальный класс параметрического объекта для параметрического профиля типа PP
                        // This class swaps the generic pair: height 4 and wall 10.
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 4.0;
                        else
                            _defValue = 10.0;
                        break;
                    case "PGS":
                    case "PGS Sigma":
                    case "PP":
                    case "PS":
                        // These values equal the generic fallback. They are listed so the set of
                        // known classes stays explicit.
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 10.0;
                        else
                            _defValue = 4.0;
                        break;
                    case "PSH":
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 5.0;
                        else
                            _defValue = 8.0;
                        break;
                    case "PSH 40":
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 4.0;
                        else
                            _defValue = 12.0;
                        break;
                    case "PZ-105":
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 10.0;
                        else
                            _defValue = 9.0;
                        break;
                    case "PZ-H":
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 10.0;
                        else
                            _defValue = 8.0;
                        break;
                    case "Unequal angle":
                        if (name == KmProject._SchematicProfile_Params.SP_Z_H_Height)
                            _defValue = 4.0;
                        else
                            _defValue = 5.0;
                        break;
                    case "Equal angle":
                        // Equal angles use 5 for both height and wall.
                        _defValue = 5.0;
                        break;
                    default:
                        break;
                }

            }
            return _defValue;
        }


        /// <summary>
        /// Разбиение полного имени параметрического профиля на документ и сам тип профиля
        /// Выполняется безошибочно, если параметрический профиль задан именем вида prtSP_Z_H:PSH
        /// </summary>
        /// <param name="sFullName"></param>
        /// <param name="sTypeName">тип профиля без документа</param>
        /// <returns>документ БСС</returns>
        public static string GetBentProfileSplitName(string sFullName, out string sTypeName)
        {
            // sTypeName is always assigned, so callers get "" rather than a stale value on any
            // failure path.
            sTypeName = "";
            if (string.IsNullOrEmpty(sFullName))
                return "";

            // Exactly one ':' is required. For example, "prtSP_Z_H:PSH" returns "prtSP_Z_H" with
            // sTypeName "PSH", while "a:b:c" or a name without ':' returns "" for both.
            string[] splitString = sFullName.Split(':');
            if (splitString.Length==2)
            {
                sTypeName = splitString[1];
                return splitString[0];
            }
            return "";
		}


        /// <summary>
        /// Получение перечня типов гнутых профилей, известных MCKM
        /// </summary>
        /// <returns></returns>
        public static List<string> GetBentProfilesSysNames()
        {
            // This list must stay in step with the cases in GetSchematicBentProfileDefValue. A
            // class that appears only in the switch never gets its per-type parameter names
            // generated.
            return new List<string>()
            {
                "PGS",
                "PGS Sigma",
                "PP",
                "PS",
                "PSH",
                "PSH 40",
                "PZ-105",
                "PZ-H",
                "Unequal angle",
                "Equal angle",
                "PN-SP-2001",
                "PN28-SP-2001",
                "PP-SP-2001",
                "PS-SP-2001",
                "PU-SP-2001"
            };
        }

        /// <summary>
        /// Получение полного перечня имен схематичных параметров для всех известных профилей
        /// </summary>
        /// <returns></returns>
        public static List<string> GetBentProfilesSchematicParamSysNames()
        {
            // Produces two names per known profile, so 15 profiles give 30 entries, ordered
            // profile by profile.
            List<string> listRes = new List<string>();
            foreach (string s in GetBentProfilesSysNames())
                listRes.AddRange(GetBentProfilesSchematicParamSysNames(s));
            return listRes;
        }

        /// <summary>
        /// Получение имен схематичных параметров, соответствующих заданному системному имени <paramref name="sTypeName"/> профиля
        /// </summary>
        /// <param name="sTypeName"></param>
        /// <returns></returns>
        public static string[] GetBentProfilesSchematicParamSysNames(string sTypeName)
        {
            // The slots are indexed by SPPos, so the height name and the wall name always sit at
            // fixed positions whatever the enum order.
            string[] res = new string[2];
            StringBuilder sb = new StringBuilder();
            sb.Append(KmProject._SchematicProfile_Params.SP_Z_H_Height);
            sb.Append(":");
            sb.Append(sTypeName);
            res[(int)KmProject._SchematicProfile_Params.SPPos.eHeight] = sb.ToString();
            sb.Clear();
            sb.Append(KmProject._SchematicProfile_Params.SP_Z_W_Wall);
            sb.Append(":");
            sb.Append(sTypeName);
            res[(int)KmProject._SchematicProfile_Params.SPPos.eWidth] = sb.ToString();
            return res;
        }
		#endregion

		/// <summary>
		/// Получение системных имен схематичных параметров, используемых в составном сечении <paramref name="t"/>
		/// Для гнутых профилей - дополнительно получаем имена размерных схематичных параметров для всех известных гнутых профилей
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static List<string> GetSchematicParamSysNames(KmCompositeSectionType t)
		{
			// Unknown or kUndef section types give an empty list, not null.
			List<string> listRes = new List<string>();
			switch (t)
			{
				case KmCompositeSectionType.k1DoubleTee:
					listRes.Add(KmProject._SchematicProfile_Params.SP_DT_FW_FlangeWidth);
					listRes.Add(KmProject._SchematicProfile_Params.SP_DT_WH_WallHeight);
					break;
				case KmCompositeSectionType.k1Tee:
					listRes.Add(KmProject._SchematicProfile_Params.SP_T_FW_FlangeWidth);
					listRes.Add(KmProject._SchematicProfile_Params.SP_T_WH_WallHeight);
					break;
				case KmCompositeSectionType.k1Channel:
					listRes.Add(KmProject._SchematicProfile_Params.SP_C_FW_FlangeWidth);
					listRes.Add(KmProject._SchematicProfile_Params.SP_C_WH_WallHeight);
					break;
				case KmCompositeSectionType.k1AngleDiff:
					listRes.Add(KmProject._SchematicProfile_Params.SP_L_W1);
					listRes.Add(KmProject._SchematicProfile_Params.SP_L_W2);
					break;
				case KmCompositeSectionType.k1AngleEqual:
					listRes.Add(KmProject._SchematicProfile_Params.SP_L_WE_Width);
					break;
				case KmCompositeSectionType.k1Rectangular:
					listRes.Add(KmProject._SchematicProfile_Params.SP_RT_W_Width);
					listRes.Add(KmProject._SchematicProfile_Params.SP_RT_H_Height);
					break;
				case KmCompositeSectionType.k1Square:
					listRes.Add(KmProject._SchematicProfile_Params.SP_ST_S_Height);
					break;
				case KmCompositeSectionType.k1Circular:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CT_D_Diameter);
					break;
				case KmCompositeSectionType.k1BentProfile:
					//гнутые профили
					listRes.AddRange(GetBentProfilesSchematicParamSysNames());
					break;

				// составные сечения из двух уголков или двух швеллеров
				case KmCompositeSectionType.k2SolidClosedChannels:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCC_FW_FlangeWidth);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCC_WH_WallHeight);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCC_O_Offset);
					break;
				case KmCompositeSectionType.k2OpenedChannels:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSC_FW_FlangeWidth);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSC_WH_WallHeight);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSC_O_Offset);
					break;
				case KmCompositeSectionType.k2SolidClosedAngles:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCLE_WE);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCLE_O);
					break;
				case KmCompositeSectionType.k2OpenedEqualAngles:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLE_WE);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLE_O);
					break;
				case KmCompositeSectionType.k2OpenedDiffShortAngles:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD1_W1);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD1_W2);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD1_O);
					break;
				case KmCompositeSectionType.k2OpenedDiffLongAngles:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD2_W1);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD2_W2);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSLD2_O);
					break;
				case KmCompositeSectionType.k2CrossEqualAngles:
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCrLE_WE);
					listRes.Add(KmProject._SchematicProfile_Params.SP_CSCrLE_O);
					break;
				default:
					break;
			}
			return listRes;
		}

		/// <summary>
		/// Получение локализованного имени схематичного параметра по его системному имени
		/// </summary>
		/// <param name="sParamSysName"></param>
		/// <returns></returns>
		public static string GetSchematicParamLocName(string sParamSysName)
		{
			// The constant names of some cases differ from their group, such as WE under
			// FlangeWidth. The returned label follows the case grouping, not the constant name.
			// Unknown names return "".
			switch (sParamSysName)
			{
				//FlangeWidth group
				case KmProject._SchematicProfile_Params.SP_DT_FW_FlangeWidth:
				case KmProject._SchematicProfile_Params.SP_T_FW_FlangeWidth:
				case KmProject._SchematicProfile_Params.SP_C_FW_FlangeWidth:
				case KmProject._SchematicProfile_Params.SP_CSCC_FW_FlangeWidth:
				case KmProject._SchematicProfile_Params.SP_CSLE_WE:
				case KmProject._SchematicProfile_Params.SP_CSC_FW_FlangeWidth:
				case KmProject._SchematicProfile_Params.SP_CSCLE_WE:
				case KmProject._SchematicProfile_Params.SP_CSCrLE_WE:
					return McKM.Resources.Strings.SchematicProfile_FlangeWidth; //"Ширина полки";
				//WallHeight group
				case KmProject._SchematicProfile_Params.SP_DT_WH_WallHeight:
				case KmProject._SchematicProfile_Params.SP_T_WH_WallHeight:
				case KmProject._SchematicProfile_Params.SP_C_WH_WallHeight:
				case KmProject._SchematicProfile_Params.SP_CSC_WH_WallHeight:
					return McKM.Resources.Strings.SchematicProfile_WallHeight; // "Высота стенки";
				case KmProject._SchematicProfile_Params.SP_CSCC_WH_WallHeight:
					return McKM.Resources.Strings.ChannelHeight; //"Высота швеллера";
				case KmProject._SchematicProfile_Params.SP_L_W1:
					return McKM.Resources.Strings.SchematicProfile_Width + " 1"; //"Ширина 1";
				case KmProject._SchematicProfile_Params.SP_CSLD1_W1:
				// In the long-flange-pair section, W2 is the smaller flange and W1 the larger, the
				// reverse of the short-flange-pair section.
				case KmProject._SchematicProfile_Params.SP_CSLD2_W2:
					return McKM.Resources.Strings.SmallerFlangeWidth; //"Ширина меньшей полки";
				case KmProject._SchematicProfile_Params.SP_CSLD1_W2:
				case KmProject._SchematicProfile_Params.SP_CSLD2_W1:
					return McKM.Resources.Strings.LargerFlangeWidth; //"Ширина большей полки";
				case KmProject._SchematicProfile_Params.SP_L_W2:
					return McKM.Resources.Strings.SchematicProfile_Width + " 2"; //"Ширина 2";
				case KmProject._SchematicProfile_Params.SP_RT_W_Width:
				case KmProject._SchematicProfile_Params.SP_L_WE_Width:
				case KmProject._SchematicProfile_Params.SP_ST_S_Height:
				case KmProject._SchematicProfile_Params.SP_Z_W_Wall:
					return McKM.Resources.Strings.SchematicProfile_Width; //"Ширина";
				//Height
				case KmProject._SchematicProfile_Params.SP_RT_H_Height:
				case KmProject._SchematicProfile_Params.SP_Z_H_Height:
					return McKM.Resources.Strings.SchematicProfile_Height; //"Высота";
				case KmProject._SchematicProfile_Params.SP_CT_D_Diameter:
					return McKM.Resources.Strings.SchematicProfile_Diameter; //"Диаметр";
				case KmProject._SchematicProfile_Params.SP_CSC_O_Offset:
				case KmProject._SchematicProfile_Params.SP_CSCLE_O:
				case KmProject._SchematicProfile_Params.SP_CSLD1_O:
				case KmProject._SchematicProfile_Params.SP_CSLD2_O:
				case KmProject._SchematicProfile_Params.SP_CSCC_O_Offset:
				case KmProject._SchematicProfile_Params.SP_CSLE_O:
				case KmProject._SchematicProfile_Params.SP_CSCrLE_O:
					return McKM.Resources.Strings.Offset; //"Смещение";
				default:
					return "";
			}
		}

		/// <summary>
		/// Параметры с именами SysName относятся к двойным профилям, видимым в ширину - для них поле Ширина становится видимым в случае установки схематичного представления
		/// </summary>
		/// <param name="sParamSysName"></param>
		/// <returns></returns>
		public static bool ParametersNeedWidth(string sParamSysName)
        {
            bool bRes = false;
            // The true cases are the parameters that act as the width of the profile seen from
            // above. Only for them does the schematic width field become visible.
            switch (sParamSysName)
            {
                case KmProject._SchematicProfile_Params.SP_RT_W_Width://прямоугольник
                case KmProject._SchematicProfile_Params.SP_T_FW_FlangeWidth://тавр
                case KmProject._SchematicProfile_Params.SP_C_FW_FlangeWidth://швеллер
                case KmProject._SchematicProfile_Params.SP_CT_D_Diameter://круг
                case KmProject._SchematicProfile_Params.SP_ST_S_Height://квадрат
                case KmProject._SchematicProfile_Params.SP_L_W2://неравнополочный угол
                case KmProject._SchematicProfile_Params.SP_L_WE_Width://равнополочный угол
                //составные 
                case KmProject._SchematicProfile_Params.SP_DT_FW_FlangeWidth:
                case KmProject._SchematicProfile_Params.SP_CSCC_FW_FlangeWidth:
                case KmProject._SchematicProfile_Params.SP_CSLE_WE:
                case KmProject._SchematicProfile_Params.SP_CSC_FW_FlangeWidth:
                case KmProject._SchematicProfile_Params.SP_CSCLE_WE:
                case KmProject._SchematicProfile_Params.SP_CSLD2_W2:
                case KmProject._SchematicProfile_Params.SP_CSLD1_W1:
                case KmProject._SchematicProfile_Params.SP_CSCrLE_WE:
                case KmProject._SchematicProfile_Params.SP_Z_W_Wall:
                    bRes= true;
                    break;

                default:
                    break;
            }
            return bRes;
        }



        /// <summary>
        /// Получение значений по умолчанию для схематичных параметров
        /// </summary>
        public static double GetSchematicParamDefValue(string sParamSysName)
        {
			switch (sParamSysName)
			{
				// height
				case KmProject._SchematicProfile_Params.SP_DT_WH_WallHeight: // "prtSP_DT_WH":
				case KmProject._SchematicProfile_Params.SP_T_WH_WallHeight:  // "prtSP_T_WH":
				case KmProject._SchematicProfile_Params.SP_C_WH_WallHeight:  // "prtSP_C_WH":
				case KmProject._SchematicProfile_Params.SP_RT_W_Width://"prtSP_RT_W":
				case KmProject._SchematicProfile_Params.SP_CT_D_Diameter://"prtSP_CT_D":
				case KmProject._SchematicProfile_Params.SP_ST_S_Height://"prtSP_ST_S":
				case KmProject._SchematicProfile_Params.SP_CSCC_WH_WallHeight://"prtSP_CSCC_WH":
				case KmProject._SchematicProfile_Params.SP_CSC_WH_WallHeight://"prtSP_CSC_WH":
				case KmProject._SchematicProfile_Params.SP_Z_H_Height://"prtSP_Z_H":
					return 10.0;
				case KmProject._SchematicProfile_Params.SP_RT_H_Height://"prtSP_RT_H":
					return 7.0;
				// width
				case KmProject._SchematicProfile_Params.SP_DT_FW_FlangeWidth://"prtSP_DT_FW":
				case KmProject._SchematicProfile_Params.SP_T_FW_FlangeWidth://"prtSP_T_FW":
				case KmProject._SchematicProfile_Params.SP_L_W1://"prtSP_L_W1":
				case KmProject._SchematicProfile_Params.SP_L_WE_Width://"prtSP_L_WE":
				case KmProject._SchematicProfile_Params.SP_CSCC_FW_FlangeWidth://"prtSP_CSCC_FW":
				case KmProject._SchematicProfile_Params.SP_CSLE_WE://"prtSP_CSLE_WE":
				case KmProject._SchematicProfile_Params.SP_CSC_FW_FlangeWidth://"prtSP_CSC_FW":
				case KmProject._SchematicProfile_Params.SP_CSCLE_WE://"prtSP_CSCLE_WE":
				case KmProject._SchematicProfile_Params.SP_CSLD1_W2://"prtSP_CSLD1_W2":
				case KmProject._SchematicProfile_Params.SP_CSLD2_W1://"prtSP_CSLD2_W1":
				case KmProject._SchematicProfile_Params.SP_CSCrLE_WE://"prtSP_CSCrLE_WE":
					return 5.0;
				case KmProject._SchematicProfile_Params.SP_L_W2://"prtSP_L_W2":
					return 3.0;
				case KmProject._SchematicProfile_Params.SP_C_FW_FlangeWidth://"prtSP_C_FW":
				case KmProject._SchematicProfile_Params.SP_CSLD1_W1://"prtSP_CSLD1_W1":
				case KmProject._SchematicProfile_Params.SP_CSLD2_W2://"prtSP_CSLD2_W2":
					return 2.5;
				//offset
				case KmProject._SchematicProfile_Params.SP_CSCC_O_Offset:
					return 2.0;
				//two angles or2 channels offset
				case KmProject._SchematicProfile_Params.SP_CSC_O_Offset://"prtSP_CSC_O":
				case KmProject._SchematicProfile_Params.SP_CSCLE_O://"prtSP_CSCLE_O":
				case KmProject._SchematicProfile_Params.SP_CSLD1_O://"prtSP_CSLD1_O":
				case KmProject._SchematicProfile_Params.SP_CSLD2_O://"prtSP_CSLD2_O":
				case KmProject._SchematicProfile_Params.SP_CSLE_O://"prtSP_CSLE_O":
				case KmProject._SchematicProfile_Params.SP_CSCrLE_O://"prtSP_CSCrLE_O":
					return 1.0;
				case KmProject._SchematicProfile_Params.SP_Z_W_Wall:
					return 4.0;
				default:
					return 1.0;
			}
		}


		/// <summary>
		/// Получить строку, отображающую тип сечения <paramref name="sectionType"/> для объекта конструирования
		/// </summary>
		/// <param name="sectionType"></param>
		/// <returns></returns>
		public static string SectionTypeToString(KmCompositeSectionType sectionType)
        {
            _initStaticDicts();
            string strRet;
            // A section type missing from the map, such as kUndef, returns "".
            if (_s_MapSectionTypeToStr.TryGetValue(sectionType, out strRet))
                return strRet;
            return "";
        }
        /// <summary>
        /// Получить тип сечения из строки, отображающей тип сечения.
        /// </summary>
        /// <param name="strST"></param>
        /// <returns></returns>
        public static KmCompositeSectionType StringToSectionType(string strST)
        {
            _initStaticDicts();
            KmCompositeSectionType ret;
            // Lookup is exact and case-sensitive. Any text that is not one of the registered names
            // gives kUndef.
            if (_s_MapStrToSectionType.TryGetValue(strST, out ret))
                return ret;
            return KmCompositeSectionType.kUndef;
        }

        /// <summary>
        /// Получить тип сечения из некотороого объекта, возможно отображающего тип сечения:
        /// string, KmCompositeSectionType, int
        /// </summary>
        public static KmCompositeSectionType ObjectToSectionType(Object objST)
        {
            // Accepts a display string, the enum itself, or its int value. Anything else,
            // including other numeric types, gives kUndef.
            _initStaticDicts();
            if (objST == null)
                return KmCompositeSectionType.kUndef;

            if (objST is string)
                return StringToSectionType(objST as string);

            if (objST is KmCompositeSectionType)
                return (KmCompositeSectionType)objST;

            // The bounds are exclusive, so only 1 to 16 convert. 0 and 17 (kUndefMax) fall through
            // to kUndef.
            if ((objST is int) && ((int)objST > (int)KmCompositeSectionType.kUndef) && ((int)objST < (int)KmCompositeSectionType.kUndefMax))
                return (KmCompositeSectionType)((int)objST);

            return KmCompositeSectionType.kUndef;
        }

        /// <summary>
        /// Получить строку, отображающую тип представления pt для объекта конструирования
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static string PresentTypeToString(KmPresentType pt)
        {
            _initStaticDicts();
            string strRet;
            if (_s_MapPresentTypeToStr.TryGetValue(pt, out strRet))
                return strRet;
            return "";
        }

        /// <summary>
        /// Получить тип представления из строки, отображающей тип представления
        /// </summary>
        /// <param name="strPT"></param>
        /// <returns></returns>
        public static KmPresentType StringToPresentType(string strPT)
        {
            _initStaticDicts();
            KmPresentType ret;
            // An unknown text maps to kUndef, unlike the view, note and content conversions, which
            // map to a concrete default.
            if (_s_MapStrToPresentType.TryGetValue(strPT, out ret))
                return ret;
            return KmPresentType.kUndef;
        }


        /// <summary>
        /// Получение описания требуемого вида объекта, соответствующего перечислению <paramref name="vt"/>
        /// </summary>
        /// <param name="vt"></param>
        /// <returns></returns>
        public static string ParametricViewTypeToString(McParametricObject.ViewType vt)
        {
            _initStaticDicts();
            string strRet;
            if (_s_MapParametricViewTypeToStr.TryGetValue(vt, out strRet))
                return strRet;
            return "";
        }

        /// <summary>
        /// Перевод наименования вида параметрического объекта в его константу
        /// </summary>
        /// <param name="strVT"></param>
        /// <returns></returns>
        public static McParametricObject.ViewType StringToParametricViewType(string strVT)
        {
            _initStaticDicts();
            McParametricObject.ViewType ret;
            if (_s_MapStrToParametricViewType.TryGetValue(strVT, out ret))
                return ret;
            // Unknown text yields Front, so a caller cannot tell an unknown name from an explicit
            // Front.
            return McParametricObject.ViewType.Front;//значение по умолчанию
        }

        /// <summary>
        /// Получить строку, отображающую Тип примечания для объекта конструирования
        /// </summary>
        /// <param name="noteType"></param>
        /// <returns></returns>
        public static string MarkNoteTypeToString(KmMarkNoteType noteType)
        {
            _initStaticDicts();
            string strRet;
            if (_s_MapMarkNoteTypeToStr.TryGetValue(noteType, out strRet))
                return strRet;
            return "";
        }
        /// <summary>
        /// Получить Тип примечания из строки, отображающей тип примечания
        /// </summary>
        /// <param name="strNT"></param>
        /// <returns></returns>
        public static KmMarkNoteType StringToMarkNoteType(string strNT)
        {
            _initStaticDicts();
            KmMarkNoteType ret;
            if (_s_MapStrToMarkNoteType.TryGetValue(strNT, out ret))
                return ret;
            // Unknown text yields kNone, not kUndef.
            return KmMarkNoteType.kNone;
        }

        /// <summary>
        /// Получить строку, отображающую Содержание примечания для объекта конструирования
        /// </summary>
        /// <param name="contenttype"></param>
        /// <returns>Описание тила примечания</returns>
        public static string MarkContentTypeToString(KmMarkContentType contenttype)
        {
            _initStaticDicts();
            string strRet;
            if (_s_MapMarkContentTypeToStr.TryGetValue(contenttype, out strRet))
                return strRet;
            return "";
        }
        /// <summary>
        /// Получить Содержание примечания из строки, отображающей содержание примечания
        /// </summary>
        /// <param name="strCT"></param>
        /// <returns>Тип примечания</returns>
        public static KmMarkContentType StringToMarkContentType(string strCT)
        {
            _initStaticDicts();
            KmMarkContentType ret;
            if (_s_MapStrToMarkContentType.TryGetValue(strCT, out ret))
                return ret;
            // Unknown text yields kPosition, the same as an explicit position.
            return KmMarkContentType.kPosition;
        }

        /// <summary>
        /// Возвращает Тип привязки по описанию привязки
        /// </summary>
        /// <param name="strAT"></param>
        /// <returns></returns>
        public static KmAlignmentType StringToAlignType(string strAT)
        {
            _initStaticDicts();
            KmAlignmentType ret;
            if (_s_MapStrToAlignType.TryGetValue(strAT, out ret))
                return ret;
            // Only the 14 mapped types convert. kUndef covers both unknown text and the undefined
            // type.
            return KmAlignmentType.kUndef;
        }

        /// <summary>
        /// Возвращает строку описания привязки по Типу привязки 
        /// </summary>
        /// <param name="at"></param>
        /// <returns></returns>
        public static string AlignTypeToString(KmAlignmentType at)
        {
            _initStaticDicts();
            string strRet;
            if (_s_MapAlignTypeToStr.TryGetValue(at, out strRet))
                return strRet;
            return "";
        }



        /// <summary>
        /// Конструктор экземпляра из триады, добавленной в проект
        /// </summary>
        /// <param name="prjNode"></param>
        public KmObject(McPrjNode prjNode)
        {
            //проверим, что это узел ожидаемого нами типа
            if ((prjNode != null) && (KmProject.ProjectFromNode(prjNode) == null))
                prjNode = null;

            // A node outside a project or of another type is dropped. The instance then exists but
            // IsValid is false, and most members return neutral values.
            if ((prjNode != null) && (prjNode.NodeType != KmPrjItem.с_strPrjItemType_Kmobj))
                prjNode = null;

            m_McPrjNode = prjNode;
        }


        /// <summary>
        /// Инициализация нового несохраненного объекта
        /// </summary>
        /// <param name="bIsColumn"></param>
        /// <param name="strObjTypeId"></param>
        public bool InitNew(bool bIsColumn, string strObjTypeId)
        {
            // This writes to the node directly. It expects a valid node and throws if the
            // constructor rejected the input.
            m_McPrjNode.ObjectProperties["isColumn"] = bIsColumn;
            // When no type is given, it is derived from the column flag: Column for columns,
            // Profile_1 otherwise.
            if (strObjTypeId == null)
            {
                strObjTypeId = KmUtil.DefBeamID;//"Profile_1"
                if (bIsColumn)
                    strObjTypeId = KmUtil.ColumnTypeID; //"Column";
            }
            m_McPrjNode.ObjectProperties["objType"] = strObjTypeId;


            return true;
        }

        /// <summary>
        /// Сравнение объектов
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Identity is the project node ID. Two wrappers of the same node are equal, and two
            // invalid wrappers are also equal.
            KmObject _other = obj as KmObject;
            if (_other == null)
                return false;
            McPrjNode _thisNode = this.m_McPrjNode;
            McPrjNode _otherNode = _other.m_McPrjNode;
            if ((_thisNode == null) && (_otherNode == null))
                return true;
            if ((_thisNode == null) || (_otherNode == null))
                return false;

            return _thisNode.ID.Equals(_otherNode.ID);
        }
        /// <summary>
        /// Оператор равенства объектов
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator ==(KmObject obj1, KmObject obj2)
        {
            // Casts to object keep these null checks from recursing into this operator.
            if (((object)obj1 == null) && ((object)obj2 == null))
                return true;
            if ((((object)obj1 == null) && ((object)obj2 != null)) || (((object)obj1 != null) && ((object)obj2 == null)))
                return false;

            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Оператор неравенства объектов
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator !=(KmObject obj1, KmObject obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Хэш-код объекта
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Invalid objects hash as Guid.Empty. This stays consistent with Equals treating all
            // null-node objects as equal.
            Guid idGuid = Guid.Empty;
            if (m_McPrjNode != null)
                idGuid = m_McPrjNode.ID;
            return idGuid.GetHashCode();
        }

        /// <summary>
        /// Получить тип объекта конструирования
        /// Соответствует свойству "Тип профиля"
        /// </summary>
        public string ObjType
        {
            get
            {
                if (m_McPrjNode == null)
                    return "";
                else
                    return (string)(m_McPrjNode.ObjectProperties.GetValueEx("objType", ""));
            }
        }

        /// <summary>
        /// Установить тип объекта конструирования; возвращает результат
        /// Если запрошено, то пытается уведомить MetaObject объекта, применив его там
        /// </summary>
        public bool SetObjType(string newLocalizedType, bool bNotifyMetaobject)
        {
            // When a metaobject exists, its result is returned as is and nothing below runs. The
            // node and the insertions are updated here only when there is no metaobject or no
            // notification is requested.
            if (bNotifyMetaobject)
            {
                KmMetaObject meta = MetaObject;
                if (meta != null)
                    return meta.SetObjectType(newLocalizedType);
            }

            if ((m_McPrjNode == null) || (newLocalizedType == null) || (newLocalizedType.Length == 0))
                return false;

            KmProject prj = Project;
            if (prj == null)
                return false;

            // The type must be known to the project by its localized name. The stored value is the
            // subtype ID, not the localized name.
            if (!prj.HasObjectTypeByLocalizedName(newLocalizedType))
                return false;

            string strTypeSDT = prj.GetSubTypeIDByLocalisedObjNameType(newLocalizedType);
            m_McPrjNode.ObjectProperties["objType"] = strTypeSDT;

            //Меняем свойство объекта
            foreach (McInsertionNode ins in GetInsertions())
            {
                // Every object node of every insertion gets the same type ID, so the instances
                // stay in step with the project node.
                foreach (McObjNode obj in ins.GetObjects())
                {
                    obj.ObjectProperties["objType"] = strTypeSDT;
                }
            }

            return true;
        }


        /// <summary>
        /// Получить признак "включить в ведомость", хранящийся в инсерте этого объекта
        /// </summary>
        /// <returns></returns>
        public bool GetIncludeIncalc()
        {
            // The flag counts as set if any insertion has it. An exception, such as a non-bool
            // value, gives false.
            try
            {
                foreach (McInsertionNode pIns in GetInsertions())
                {
                    if ((bool)(pIns.ObjectProperties.GetValueEx(KmProject.PropertyName_IncludeInCalc, false)))
                        return true;
                }
            }
            catch { }
            return false;
        }



        #region Реализация интерфейса IKmGenericObj 

        /// <summary>
        /// Объект корректен?
        /// </summary>
        public bool IsValid
        {
            get { return m_McPrjNode != null; }
        }

        /// <summary>
        /// Доступ к проектному узлу объекта
        /// </summary>
        public McPrjNode PrjNode
        {
            get { return m_McPrjNode; }
        }

        /// <summary>
        /// Доступ к проекту
        /// </summary>
        public KmProject Project
        {
            get { return KmProject.ProjectFromNode(m_McPrjNode); }
        }

        /// <summary>
        /// Доступ к группе - родительскому объекту
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;

                    // The group is the grandparent of the node. Any failure to build it, such as a
                    // missing parent, gives null.
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch { }

                return null;
            }
        }


        /// <summary>
        /// Свойство профиля «Точка начала профиля в АСК»
        /// Доступ на чтение (получение начала профиля)
        /// </summary>
        public Point3d Start_acs
        {
            get //get_acs_Start
            {
                try
                {
                    // A missing or unreadable value reads as the origin, so a failure cannot be
                    // told apart from a real point at 0,0,0.
                    return KmUtil.GetPtProp(m_McPrjNode, KmProject.PropertyName_spt, Point3d.Origin);
                }
                catch { }
                return Point3d.Origin;
            }
            set //put_acs_Start
            {
                try
                {
                    // The value is written to the first object node, not to the project node. A
                    // missing object node is silently ignored.
                    m_McPrjNode.GetFirstObjectNode().ObjectProperties[KmProject.PropertyName_spt] = value;
                }
                catch { }
            }

        }


        /// <summary>
        /// Признак "штучка" отсечена плоскостью
        /// </summary>
        public bool IsShowCutGrips
        {
            get
            {
                if (m_McPrjNode == null)
                    return false;

                try
                {
                    // The stored key is "showCutGrps". Any rename must keep that exact key so
                    // saved projects still read.
                    return (bool)(m_McPrjNode.ObjectProperties.GetValueEx("showCutGrps", false));
                }
                catch { }
                return false;
            }
            set
            {
                if (m_McPrjNode != null)
                    m_McPrjNode.ObjectProperties["showCutGrps"] = value;
            }
        }


        /// <summary>
        /// Свойство профиля «Точка конца профиля в АСК»
        /// Доступ на чтение (получение конца профиля)
        /// </summary>
        public Point3d End_acs
        {
            get //get_acs_End
            {
                try
                {
                    return KmUtil.GetPtProp(m_McPrjNode, KmProject.PropertyName_ept, Point3d.Origin);
                }
                catch { }
                return Point3d.Origin;
            }
            set //put_acs_End
            {
                try
                {
                    m_McPrjNode.GetFirstObjectNode().ObjectProperties[KmProject.PropertyName_ept] = value;
                }
                catch { }
            }
        }


        /// <summary>
        /// Корректирующее смешение объекта, свойство «Смещение» (как вектор)
        /// </summary>
        public Vector3d CorrOffset
        {
            get
            {
                try
                {
                    // The offset is stored as a point and turned into a vector. The setter writes
                    // origin plus the vector, so both sides use the same encoding.
                    Point3d vector = (Point3d)(m_McPrjNode.ObjectProperties.GetValueEx(KmProject.PropertyName_Offset, Point3d.Origin));
                    return vector.GetAsVector();
                }
                catch { }
                // On failure this returns Vector3d.Identity, the same value the alignment methods
                // return for "no shift".
                return Vector3d.Identity;
            }
            set
            {
                try
                {
                    m_McPrjNode.ObjectProperties[KmProject.PropertyName_Offset] = Point3d.Origin + value;
                }
                catch { }
            }
        }


        /// <summary>
        /// Корректирующий угол поворота объекта, свойство «Поворот»
        /// </summary>
        public double CorrRotAng
        {
            get
            {
                try
                {
                    return (double)(m_McPrjNode.ObjectProperties.GetValueEx(KmProject.PropertyName_Rotation, 0.0));
                }
                catch { }
                return 0.0;
            }
            set
            {
                try
                {
                    m_McPrjNode.ObjectProperties[KmProject.PropertyName_Rotation] = value;
                }
                catch { }
            }
        }


        /// <summary>
        /// Метод, возвращающий метаобъект по проектной ноде
        /// Отработка ссылок между объектом и его метаобъектом.
        /// </summary>
        /// <param name="KmObjNode"></param>
        /// <returns></returns>
        public static McPrjNode GetMetaObjectNodeByProjectLinks(McPrjNode KmObjNode)
        {
            if (KmObjNode == null)
                return null;

            // The metaobject is the parent of the group formed by the "BoundKmObjs" links.
            List<McNodeGroup> _groups = KmObjNode.GroupedBy(KmProject.PropertyName_BoundKmObjs); // "BoundKmObjs"

            if (_groups != null)
            {
                // Exactly one such group is required. More than one only logs a debug message and
                // returns null, and none returns null silently.
                if (_groups.Count != 1)
                {
                    if (_groups.Count > 1)
                        KmUtil.DbgErrMsg("Count of 'Grouped by' is expected to be 1");
                }
                else
                {
                    McPrjNode par = _groups[0].Parent;
                    if (par != null)
                        return par;
                }
            }
            return null;
        }


        /// <summary>
        /// Создание экземпляра объекта по проектному узлу (интерфейс IKmGenericObj)
        /// </summary>
        /// <param name="prjNode"></param>
        /// <returns></returns>
        public IKmGenericObj CreateNewKmObject(McPrjNode prjNode)
        {
            return (new KmObject(prjNode));
        }

        /// <summary>
        /// метаобъект, интерфейс IKmGenericObj
        /// </summary>
        public IKmGenericMetaObj MetaObj
        {
            get { return this.MetaObject; }
        }

        /// <summary>
        /// метаобъект
        /// </summary>
        public KmMetaObject MetaObject
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;

                    McPrjNode metaObjNode = GetMetaObjectNodeByProjectLinks(m_McPrjNode);
                    if (metaObjNode != null)
                        return new KmMetaObject(metaObjNode);

                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Первый McPrjNode вставок объекта
        /// </summary>
        /// <returns></returns>
        public McInsertionNode GetFirstInsertion()
        {
            if (m_McPrjNode != null)
            {
                // Only insertions tagged "pri" are considered, so the first insertion can differ
                // from the first entry of GetInsertions.
                List<McInsertionNode> vIns = m_McPrjNode.GetInsertions(false, "pri");
                if (vIns.Count > 0)
                {
                    return vIns[0];
                }
            }
            return null;
        }


        /// <summary>
        /// McPrjNode вставок объекта
        /// </summary>
        /// <returns></returns>
        public List<McInsertionNode> GetInsertions()
        {
            if (m_McPrjNode != null)
                return m_McPrjNode.GetInsertions(false);
            return new List<McInsertionNode>();
        }


        /// <summary>
        /// Первый экземпляр объекта
        /// </summary>
        /// <param name="bOpenDocs"></param>
        /// <returns></returns>
        private KmObjectInstance GetFirstInstance(bool bOpenDocs)
        {
            try
            {
                McInsertionNode pIns = GetFirstInsertion();
                if (pIns == null)
                    return null;

                // Only the first object node of an insertion is used as its instance.
                List<McObjNode> vObjNodes = pIns.GetObjects();
                if (vObjNodes.Count == 0)
                    return null;
                McObjectId mIdDbObjInst = vObjNodes[0].GetObjectId(bOpenDocs);

                object dbObjInst = mIdDbObjInst.GetObject();
                return dbObjInst as KmObjectInstance;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Получение экземпляров объекта во всех вставках
        /// </summary>
        /// <param name="bOpenDocs"></param>
        /// <returns></returns>
        public List<KmObjectInstance> GetInstances(bool bOpenDocs)
        {
            List<KmObjectInstance> retVal = new List<KmObjectInstance>();
            // Insertions without objects, or whose object is not a KmObjectInstance, are skipped.
            // An exception stops the scan and returns what was collected so far.
            try
            {
                List<McInsertionNode> vInsertions = GetInsertions();
                foreach (McInsertionNode pIns in vInsertions)
                {
                    List<McObjNode> vObjNodes = pIns.GetObjects();
                    if (vObjNodes.Count == 0)
                        continue;
                    McObjectId mIdDbObjInst = vObjNodes[0].GetObjectId(bOpenDocs);

                    object dbObjInst = mIdDbObjInst.GetObject();
                    KmObjectInstance objIns = dbObjInst as KmObjectInstance;
                    if (objIns != null)
                        retVal.Add(objIns);
                }
            }
            catch
            { }
            return retVal;
        }

        /// <summary>
        /// Полное удаление объекта и всех его триад
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;

                // Insertions are erased before the node itself, while the node can still list
                // them.
                foreach (McInsertionNode pIns in GetInsertions())
                {
                    pIns.Erase(true);
                }

                m_McPrjNode.Erase(false);

                // Clearing the node makes the wrapper invalid after deletion.
                m_McPrjNode = null;
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Сброс суммарной длины в 0
        /// </summary>
        public void ResetTotalLen()
        {
            KmMetaObject meta = MetaObject;
            if (meta != null)
                meta.ResetTotalLen();
        }


        /// <summary>
        /// Длина объекта
        /// </summary>
        public double Length
        {
            get
            {
                KmMetaObject meta = MetaObject;
                if (meta == null)
                    return 0.0;

                return meta.GetLength();
            }
        }

        /// <summary>
        /// Вычисляет длину этого экземпляра. Использует координаты расположения этого экземпляра в АСК
        /// </summary>
        /// <returns></returns>
        public double GetLengthOfThisObject()
        {
            if (m_McPrjNode == null)
                return 0.0;

            // This is the straight-line distance between the stored start and end. If either point
            // is unreadable, the origin is used in its place.
            return Start_acs.DistanceTo(End_acs);
        }

        /// <summary>
        /// Перерасчет массы. 
        /// Необходимо вызвать после изменения свойств, связанных с значениями сортамента, используя модифицированный для этого экземпляр KmObjectInstance
        /// objInstFrom - источник для перерасчета. Если null - то берется первый из возможных
        /// </summary>
        public void UpdateMass(KmObjectInstance objInstFrom)
        {
            if (m_McPrjNode == null)
                return;

            // Without an explicit source, the first instance found is used. With no instances,
            // nothing is recalculated and the old mass stays.
            if (objInstFrom == null)
            {
                List<KmObjectInstance> allInsts = GetInstances(false);
                if (allInsts.Count == 0)
                    return;
                objInstFrom = allInsts[0];
            }

            McProperties props = m_McPrjNode.ObjectProperties;

            //check cached length
            KmMetaObject meta = this.MetaObject;
            if (meta != null)
            {
                // An overridden length is never recached. Otherwise the cache is filled only from
                // the instance it was set from, or from any instance when none is recorded yet.
                if (!meta.IsLengthOverriden)
                {
                    //Загружаем кэш только из выбранного экземпляра или из экземпляра по умолчанию 
                    if (meta.IdActualObjInstLengthIsSetFrom.IsNull || (meta.IdActualObjInstLengthIsSetFrom == objInstFrom.ID))
                    {
                        // Can throw, and nothing here catches it, so the exception reaches the
                        // caller.
                        meta._CacheLength(objInstFrom);//throws
                    }
                }
            }
 
            //для массы метраж объекта не должен быть переопределен
            //иначе, сброс кэша длин
            if (meta != null)
            {
                // For running-meter items the total length is reset before the mass is computed,
                // unless the length was overridden.
                if (meta.IsLinearMeters && !meta.IsLengthOverriden)
                    meta.ResetTotalLen();

                // Mass is stored only when a metaobject exists. Without one, the property keeps
                // its previous value.
                double mass = objInstFrom.CalculateMass(meta.IsLinearMeters);
                props["Mass"] = mass;
            }
        }

        /// <summary>
        /// Масса штучки.
        /// </summary>
        public double Mass
        {
            get
            {
                if (m_McPrjNode == null)
                    return 0.0;

                return (double)(m_McPrjNode.ObjectProperties.GetValueEx("Mass", 0.0));
            }
        }

        /// <summary>
        /// Явялется ли объект колонной, а не балкой, в соответствии с классификаций "Тип сечения модели" в АСС
        /// </summary>
        public bool IsColumn
        {
            get
            {
                try
                {
                    // Three states: 1 means explicitly a column, -1 explicitly not, 0 means no
                    // stored flag. An explicit flag wins over the object type.
                    int iOverride = 0;//не переопределен
                    if (m_McPrjNode != null)
                    {
                        McProperty objProp = m_McPrjNode.ObjectProperties.GetProperty("isColumn");
                        if (objProp == null)
                            iOverride = 0;
                        else
                            iOverride = (((bool)(objProp.GetValue())) ? 1 : -1);
                    }

                    if (iOverride != 0)
                        return (iOverride > 0);


                    // Without a stored flag, only the built-in Column type counts as a column.
                    string strObjType = ObjType;
                    return (strObjType == KmProject._BuildInTypes.Column);
                }
                catch { }
                return false;
            }
        }


        /// <summary>
        /// Высотная привязка по оси Z.
        /// По флагу AtStart определяет, что имеется в виду: начало или конец объекта.
        /// Если объект изображен схематично, то возвращается уровень BtmLevel или TopLevel,
        /// иначе - координата Z точки объекта, пересчитанная из СК группы в ГСК
        /// </summary>
        /// <param name="AtStart"></param>
        /// <returns></returns>
        protected double _getLvlProp(bool AtStart)
        {
            try
            {
                // Levels are read from the first object node. In a schematic view they come from
                // the stored levels. Otherwise they come from the Z of the stored point, converted
                // from group coordinates to world coordinates.
                McObjNode pNode = m_McPrjNode.GetFirstObjectNode();

                bool isViewSchematic = false;
                KmObjectInstance ins = pNode.GetObject(false).Entity as KmObjectInstance;
                if (ins != null)
                {
                    KmViewInstance vInst = ins.HostViewInst;
                    if ((vInst != null) && (vInst.IsSchematic))
                        isViewSchematic = true;
                }

                if (AtStart)
                {
                    double BtmLevel = (double)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_BtmLevel, 0.0));
                    if (isViewSchematic)
                        return BtmLevel;

                    Point3d ptStartRef = (Point3d)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_spt, Point3d.Origin));
                    // Any failure here, such as a missing group or node, makes the method return
                    // 0.0.
                    return this.HostGroup.AsmToWld(ptStartRef).Z;
                }

                double TopLevel = (double)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_TopLevel, 0.0));
                if (isViewSchematic)
                    return TopLevel;

                Point3d ptProfRef = (Point3d)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_ept, Point3d.Origin));
                return this.HostGroup.AsmToWld(ptProfRef).Z;
            }
            catch { }

            return 0.0;
        }

        /// <summary>
        /// Установка высотной привязки по оси Z.
        /// по флагу AtStart определяет, что требуется установить: начало или конец объекта.
        /// Перед установкой значения выполняет проверку на равенство с уже имеющимся: если требуется установить такое же значение, то операция считается завершенной успешно
        /// </summary>
        /// <param name="NewVal"></param>
        /// <param name="AtStart"></param>
        /// <returns></returns>
        protected bool _setLvlProp(double NewVal, bool AtStart)
        {
            try
            {
                McObjNode pNode = m_McPrjNode.GetFirstObjectNode();

                // в зависимости от режима, изображать деталь обычной или ее схематичным представлением:
                // если isViewSchematic==true, то устанавливаем только btmLevel и topLevel
                bool isViewSchematic = false;
                KmObjectInstance ins = pNode.GetObject(false).Entity as KmObjectInstance;
                if (ins != null)
                {
                    KmViewInstance vInst = ins.HostViewInst;
                    if ((vInst != null) && (vInst.IsSchematic))
                        isViewSchematic = true;
                }

                KmGroup objGroup = HostGroup;

                if (AtStart)
                {
                    // The new start must stay strictly below the current end, within the tolerance
                    // of FGE. Equal or higher values are refused and nothing is written.
                    double OldTopLevel = GetEndLevel();
                    if (Pelvira.Util.FGE(NewVal, OldTopLevel))
                        return false;

                    // The level property is written before the schematic check, so it is kept up
                    // to date in both display modes.
                    pNode.ObjectProperties[KmProject.PropertyName_BtmLevel] = NewVal;

                    if (isViewSchematic)
                        return true;

                    Point3d ptAnchor = (Point3d)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_spt, Point3d.Origin)); //point in ASM
                    Point3d ptWorld = objGroup.AsmToWld(ptAnchor);//point in WCS
                    // If the point already has this world Z, nothing is rewritten. For example, a
                    // start point at world Z 3000 with NewVal 3000 returns true unchanged.
                    if (KmUtil.Equ(ptWorld.Z, NewVal))//already equals - no modifications required
                        return true;
                    // Only the world Z changes. X and Y keep their world values before the point
                    // is converted back to group coordinates.
                    ptWorld.Z = NewVal;
                    ptAnchor = objGroup.WldToAsm(ptWorld);
                    pNode.ObjectProperties[KmProject.PropertyName_spt] = ptAnchor;
                }
                else
                {
                    double OldBtmLevel = GetStartLevel();
                    // The new end must stay strictly above the current start, within the tolerance
                    // of FLE.
                    if (Pelvira.Util.FLE(NewVal, OldBtmLevel))
                        return false;

                    pNode.ObjectProperties[KmProject.PropertyName_TopLevel] = NewVal;

                    if (isViewSchematic)
                        return true;

                    Point3d ptAnchor = (Point3d)(pNode.ObjectProperties.GetValueEx(KmProject.PropertyName_ept, Point3d.Origin));
                    Point3d ptWorld = objGroup.AsmToWld(ptAnchor);
                    if (KmUtil.Equ(ptWorld.Z, NewVal))
                        return true;
                    ptWorld.Z = NewVal;
                    ptAnchor = objGroup.WldToAsm(ptWorld);
                    pNode.ObjectProperties[KmProject.PropertyName_ept] = ptAnchor;
                }

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Получение начальной привязки профиля в ГСК
        /// </summary>
        /// <returns></returns>
        public double GetStartLevel()
        {
            return _getLvlProp(true);
        }

        /// <summary>
        /// Установка начальной привязки профиля в ГСК
        /// </summary>
        /// <param name="newLevel"></param>
        /// <returns></returns>
        public bool SetStartLevel(double newLevel)
        {
            return _setLvlProp(newLevel, true);
        }

        /// <summary>
        /// Получение конечной привязки профиля в ГСК
        /// </summary>
        /// <returns></returns>
        public double GetEndLevel()
        {
            return _getLvlProp(false);
        }

        /// <summary>
        /// Установка конечной привязки профиля в ГСК
        /// </summary>
        /// <param name="newLevel"></param>
        /// <returns></returns>
        public bool SetEndLevel(double newLevel)
        {
            return _setLvlProp(newLevel, false);
        }
        #endregion

        
        /// <summary>
        /// Получить ассоциативные ссылки в объекте
        /// </summary>
        /// <returns></returns>
        public bool HasAssocLinks()
        {
            return HasAssocLinksAt(true, true, true);
        }

        /// <summary>
        /// Получить ассоциативные ссылки в объекте
        /// </summary>
        /// <returns></returns>
        public bool HasAssocLinksAt(bool bCheckAtStart, bool bCheckOnAxis, bool bCheckAtEnd)
        {
            try
            {
                // Unlike GetInsertions, this passes true to GetInsertions. Only insertions with
                // exactly one object node are checked for link flags.
                List<McInsertionNode> vInsNodes = PrjNode.GetInsertions(true);
                foreach (McInsertionNode i in vInsNodes)
                {
                    List<McObjNode> vObjNodes = i.GetObjects();
                    if (vObjNodes.Count == 1)
                    {
                        McProperties objProps = vObjNodes[0].ObjectProperties;
                        bool bHasLinks = false;
                        // Checks stop at the first set flag, in the order start, axis, end.
                        if (bCheckAtStart)
                            bHasLinks = (bool)(objProps.GetValueEx("AssocLinkAtStart", false));
                        if (!bHasLinks && bCheckOnAxis)
                            bHasLinks = (bool)(objProps.GetValueEx("AssocLinkOnAxis", false));
                        if (!bHasLinks && bCheckAtEnd)
                            bHasLinks = (bool)(objProps.GetValueEx("AssocLinkAtEnd", false));
                        if (bHasLinks)
                            return true;
                    }
                }
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Возвращает POSITION
        /// </summary>
        public string PartNumber
        {
            get
            {
                if (MetaObject == null)
                    return "";
                return MetaObject.PartNumber;
            }
        }

        /// <summary>
        /// Возвращает DESIGNATION
        /// </summary>
        public string PartDesignation
        {
            get
            {
                if (MetaObject == null)
                    return "";
                return MetaObject.PartDesignation;
            }
        }

        /// <summary>
        /// Возвращает PART_POSITION
        /// </summary>
        public string PartPosition
        {
            get
            {
                if (MetaObject == null)
                    return "";
                return MetaObject.PartPosition;
            }
        }

        /// <summary>
        /// Получить Designation из оболочки, в которую завёрнут параметрический объект
        /// </summary>
        /// <param name="objP"></param>
        /// <returns></returns>
        public static string GetDesignation4ParametricObject(McParametricObject objP)
        {
            if (objP == null)
                return "";

            // The public parameter is preferred. The protected one is read only when the public
            // one is undefined.
            ExValue exDesignation = objP.Public.GetOrDefault(KmProject.PropertyName_Designation);
            if (exDesignation.IsUndefined)
                exDesignation = objP.Protected.GetOrDefault(KmProject.PropertyName_Designation);
            if (exDesignation.IsUndefined)
                return "";

            string strRetVal = exDesignation.AsString;
            if (strRetVal == null)
                return "";
            else
                return strRetVal;
        }



        /// <summary>
        /// Суммарная проекция поверхности всех выделенных объектов KmObject в проекции Top (SchematicSvr_U)
        /// </summary>
        /// <returns></returns>
        public static double GetAllSelectedArea()
        {
            KmProject prj = KmProject.TryGetCurrent();
            // The sum is computed once per session. Later calls in the same session return the
            // stored area without reading the selection again.
            if ((prj != null) && (prj.SessionForCalcAreaProfiles == McObjectManager.CurrentSession))
                return prj.AreaAllSelectedProfiles;

            List<McObjectId> curSel = McObjectManager.SelectionSet.CurrentSelection;
            Double areaRet = 0.0;
            foreach (McObjectId idObj in curSel)
            {
                // Only profile and plate instances add to the sum. Other selected objects are
                // ignored.
                if (idObj.IdentifiesObjectOfType<KmObjectInstance>())
                {
                    KmObjectInstance objInst = idObj.GetObjectOfType<KmObjectInstance>();
                    if (objInst != null)
                        areaRet += objInst.GetProfileArea();
                }
                else if (idObj.IdentifiesObjectOfType<KmPlateInstance>())
                {
                    KmPlateInstance plateInst = idObj.GetObjectOfType<KmPlateInstance>();
                    if (plateInst != null)
                        areaRet += plateInst.GetPlateArea();
                }
            }

            if (prj != null)
            {
                prj.SessionForCalcAreaProfiles = McObjectManager.CurrentSession;
                prj.AreaAllSelectedProfiles = areaRet;
            }

            return areaRet;
        }


        #region Поддержка привязок (размещения) объектов на представлениях
        /// <summary>
        /// Метод определения привязки, наиболее близкой к точке ptOrigin (заданной в ГСК) для объекта, описанного параметром bounds
        /// Габариты bounds задаются в ГСК, при условии, что представление находится в плоскости XZ (или видится в виде этой плоскости)
        /// </summary>
        /// <param name="ptOrigin">точка в ГСК</param>
        /// <param name="bounds">контейнер объекта в ГСК</param>
        /// <param name="rSizeX">выходной аргумент, отражающий ширину объекта</param>
        /// <param name="rSizeY">выходной аргумент, отражающий высоту объекта</param>
        /// <returns></returns>
        public static KmAlignmentType GetPointToBoundsAlignment(Point3d ptOrigin, BoundBlock bounds, out double rSizeX, out double rSizeY)
        {
            rSizeX = rSizeY = 0.0;

            // Index 0 is taken as the minimum corner and index 1 as the maximum. The sizes are X
            // and Y extents.
            Point3d[] vBoundPoints = bounds.GetMinMaxPoints();
            Point3d leftBottom = vBoundPoints[0];
            Point3d rightTop = vBoundPoints[1];            
            // Example: bounds (0,0) to (100,40) give center (50,20), rSizeX 100 and rSizeY 40.
            Point3d center = leftBottom + (rightTop - leftBottom) * 0.5;
            rSizeX = rightTop.X - leftBottom.X;
            rSizeY = rightTop.Y - leftBottom.Y;


            // рассчитываем расстояние до 9 наиболее значимых "узловых" точек
            // и запоминаем, до какой из них расстояние было наименьшим
            Dictionary<KmAlignmentType, double> mapData= new Dictionary<KmAlignmentType, double>();

            // The two corners and the center keep their Z from the bounds. The six other anchors
            // take the Z of the center, so ptOrigin is best given in the plane of the bounds.
            mapData[KmAlignmentType.kLeftBottom] = ptOrigin.DistanceTo(leftBottom);
            mapData[KmAlignmentType.kRightTop] = ptOrigin.DistanceTo(rightTop);
            mapData[KmAlignmentType.kCenter] = ptOrigin.DistanceTo(center);
            mapData[KmAlignmentType.kLeftTop] = ptOrigin.DistanceTo(new Point3d(leftBottom.X, rightTop.Y, center.Z));
            mapData[KmAlignmentType.kLeftMiddle] = ptOrigin.DistanceTo(new Point3d(leftBottom.X, center.Y, center.Z));
            mapData[KmAlignmentType.kRightMiddle] = ptOrigin.DistanceTo(new Point3d(rightTop.X, center.Y, center.Z));
            mapData[KmAlignmentType.kRightBottom] = ptOrigin.DistanceTo(new Point3d(rightTop.X, leftBottom.Y, center.Z));
            mapData[KmAlignmentType.kTopMiddle] = ptOrigin.DistanceTo(new Point3d(center.X, rightTop.Y, center.Z));
            mapData[KmAlignmentType.kBottomMiddle] = ptOrigin.DistanceTo(new Point3d(center.X, leftBottom.Y, center.Z));

            // Despite the name, this holds a plain distance, not a squared one.
            double curMinDistSquare = Double.MaxValue;
            KmAlignmentType ret = KmAlignmentType.kUndef;
            foreach (KeyValuePair<KmAlignmentType, double> pair in mapData)
            {
                // The comparison is strict, so when two anchors are equally close the first one
                // enumerated is kept.
                if (Util.FLT(pair.Value, curMinDistSquare))
                {
                    curMinDistSquare = pair.Value;
                    ret = pair.Key;
                }
            }
            return ret;
        }

        /// <summary>
        /// Метод возвращает сдвиг активной привязки для профиля в плоскости типа представления, относительно привязки в его центр xz
        /// </summary>
        /// <param name="viewType">тип вида в AlignmentList.cs</param>
        /// <param name="alignFrom">текущее положение привязки</param>
        /// <param name="alignTo">требуемое положение привязки</param>
        /// <param name="rSizeX">по размеру делим отрезок ровно пополам и получаем точку привязки в центр xz</param>
        /// <param name="rSizeY"></param>
        /// <returns></returns>
        public static Vector3d GetAlignmentProfileOffset(McParametricObject.ViewType viewType, KmAlignmentType alignFrom, KmAlignmentType alignTo, double rSizeX, double rSizeY)
        {
            // Undefined anchors or a non-positive size give no shift.
            if ((alignFrom == KmAlignmentType.kUndef) || (alignTo == KmAlignmentType.kUndef) || 
                (Util.FLE(rSizeX, 0.0)) || (Util.FLE(rSizeY, 0.0)))
                return Vector3d.Identity;

            //Если привязка из позиции в позицию, то не смещаем ничего
            if (alignFrom == alignTo)
                return Vector3d.Identity;

            //по размеру делим отрезок ровно пополам и получаем точку привязки в центр xz
            Vector3d moveFrom = GetAlignmentOffsetToCenterPoint(viewType, alignFrom, rSizeX, rSizeY);

            Vector3d moveTo = GetAlignmentOffsetToCenterPoint(viewType, alignTo, rSizeX, rSizeY);

            // Example with sizes 100 x 40 in a Section view: from kLeftTop (50,-20) to
            // kRightBottom (-50,20) gives (-100,40).
            return moveTo - moveFrom;

        }

        /// <summary>
        /// Метод возвращает сдвиг активной привязки для профиля в плоскости типа представления, относительно привязки в его центр
        /// </summary>
        /// <param name="viewType">тип вида в AlignmentList.cs</param>
        /// <param name="alignFrom">действующее положение привязки вида</param>
        /// <param name="rSizeX">по размеру делим отрезок ровно пополам и получаем точку привязки в центр xz</param>
        /// <param name="rSizeY"></param>
        /// <returns></returns>
        public static Vector3d GetAlignmentOffsetToCenterPoint(McParametricObject.ViewType viewType, KmAlignmentType alignFrom, double rSizeX, double rSizeY)
        {
            if ((alignFrom == KmAlignmentType.kUndef) ||
                (Util.FLE(rSizeX, 0.0)) || (Util.FLE(rSizeY, 0.0)))
                return Vector3d.Identity;

            if (alignFrom == KmAlignmentType.kCenter)
                return Vector3d.Identity;// Не смещать - остаться в центре

            //Если относимся к сечению или виду справа,
            //то получаем значения смещения
            if ((viewType == McParametricObject.ViewType.Section) || (viewType == McParametricObject.ViewType.Right))
            {
                switch (alignFrom)
                {
                    case KmAlignmentType.kLeftTop:
                        // This is the vector from the anchor to the box center. For example,
                        // kLeftTop with sizes 100 x 40 gives (50,-20).
                        return new Vector3d(rSizeX * 0.5, -rSizeY * 0.5, 0.0);
                    case KmAlignmentType.kLeftMiddle:
                        return new Vector3d(rSizeX * 0.5, 0.0, 0.0);
                    case KmAlignmentType.kLeftBottom:
                        return new Vector3d(rSizeX * 0.5, rSizeY * 0.5, 0.0);
                    case KmAlignmentType.kRightTop:
                        return new Vector3d(-rSizeX * 0.5, -rSizeY * 0.5, 0.0);
                    case KmAlignmentType.kRightMiddle:
                        return new Vector3d(-rSizeX * 0.5, 0.0, 0.0);
                    case KmAlignmentType.kRightBottom:
                        return new Vector3d(-rSizeX * 0.5, rSizeY * 0.5, 0.0);
                    case KmAlignmentType.kTopMiddle:
                        return new Vector3d(0.0, -rSizeY * 0.5, 0.0);
                    case KmAlignmentType.kBottomMiddle:
                        return new Vector3d(0.0, rSizeY * 0.5, 0.0);
                    default:
                        break;
                }
            }

            return Vector3d.Identity;
        }
        /// <summary>
        /// Метод приводит к единому положению относительно вида позицию модификатора картирования конструкций
        /// alignInstance - значение параметра модификатора, например, типа со значением "На центральной оси"
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="alignInstance"></param>
        /// <returns></returns>
        public static KmAlignmentType GetAlignmentInstanceAtView(McParametricObject.ViewType viewType, KmAlignmentType alignInstance)
        {
            KmAlignmentType calcAlign = KmAlignmentType.kUndef;
            //Если представление фасадное, то
            if ((viewType == McParametricObject.ViewType.Front) || (viewType == McParametricObject.ViewType.Back))
            {
                //варианты привязки в модификаторе
                switch (alignInstance)
                {
                    // в комментах - ключевые точки параметрического объекта
                    case KmAlignmentType.kLeftTop:
                    case KmAlignmentType.kRightTop://#вНВ
                    case KmAlignmentType.kTopMiddle:
                        calcAlign = KmAlignmentType.kLeftTop;
                        break;

                    case KmAlignmentType.kCenter://#вНВ
                    case KmAlignmentType.kLeftMiddle://#Л
                    case KmAlignmentType.kRightMiddle://#П

                        calcAlign = KmAlignmentType.kLeftMiddle;
                        break;
                    case KmAlignmentType.kLeftBottom:
                    case KmAlignmentType.kRightBottom://#Н
                    case KmAlignmentType.kBottomMiddle:

                        calcAlign = KmAlignmentType.kLeftBottom;
                        break;
                    default:
                        break;
                }
            }
            else if ((viewType == McParametricObject.ViewType.Bottom) || (viewType == McParametricObject.ViewType.Top))
            {
                switch (alignInstance)
                {
                    case KmAlignmentType.kLeftTop://#ЛВ
                    case KmAlignmentType.kLeftMiddle://#Л
                    case KmAlignmentType.kLeftBottom://#ЛН

                        calcAlign = KmAlignmentType.kLeftTop;
                        break;
                    case KmAlignmentType.kCenter://#вНВ
                    case KmAlignmentType.kTopMiddle://#ВВ
                    case KmAlignmentType.kBottomMiddle://#ВН

                        calcAlign = KmAlignmentType.kLeftMiddle;
                        break;
                    case KmAlignmentType.kRightTop://#ПВ
                    case KmAlignmentType.kRightMiddle://#П
                    case KmAlignmentType.kRightBottom://#П
                        calcAlign = KmAlignmentType.kLeftBottom;
                        break;
                    default:
                        break;
                }
            }
            return calcAlign;
        }
        /// <summary>
        /// Метод рассчитывает смещение для активной привязки профиля в плоскости типа представления относительно оси
        /// Для потребности, где смешение не меняется
        /// </summary>
        /// <param name="viewType">тип вида</param>
        /// <param name="alignStdPartAtView">действующее положение привязки вида</param>
        /// <param name="alignInstance">требуемое положение привязки</param>
        /// <param name="rSizeY">по размеру делим отрезок ровно пополам и получаем точку привязки в позицию оси</param>
        /// <returns></returns>
        public static Vector3d GetAlignmentAxisOffset(McParametricObject.ViewType viewType, KmAlignmentType alignStdPartAtView, KmAlignmentType alignInstance, double rSizeY)
        {
            if ((alignStdPartAtView == KmAlignmentType.kUndef) || (Util.FLE(rSizeY, 0.0)))
                return Vector3d.Identity;

            //Приводим к единому положению относительно вида позицию модификатора картирования конструкций
            //alignStdPartAtView - тип, возвращаемый в функции GetPointToBoundsAlignment
            //alignInstance - значение параметра модификатора, например, типа - на центральной оси
            KmAlignmentType calcAlign = GetAlignmentInstanceAtView(viewType, alignInstance);

            // No shift when the modifier value has no mapping for this view, or already equals the
            // current anchor.
            if ((calcAlign == KmAlignmentType.kUndef) || (calcAlign == alignStdPartAtView))
                return Vector3d.Identity;

            Vector3d moveFrom = GetAlignmentOffsetToCenterAxis(alignStdPartAtView, rSizeY);

            Vector3d moveTo = GetAlignmentOffsetToCenterAxis(calcAlign, rSizeY);

            // Only Y moves. For example, with rSizeY 40, going from kLeftTop (0,-20) to
            // kLeftBottom (0,20) gives (0,40).
            return moveTo - moveFrom;
        }


        /// <summary>
        /// Метод рассчитывает смещение для активной привязки профиля в плоскости типа представления 
        /// </summary>
        /// <param name="alignFrom">текущее положение привязки</param>
        /// <param name="rSizeY">по размеру делим отрезок ровно пополам и получаем точку привязки в позицию оси</param>
        /// <returns></returns>
        public static Vector3d GetAlignmentOffsetToCenterAxis(KmAlignmentType alignFrom, double rSizeY)
        {
            if ((alignFrom == KmAlignmentType.kUndef) || (Util.FLE(rSizeY, 0.0)))
                return Vector3d.Identity;
            // Middle anchors and kCenter return Vector3d.Identity, meaning no shift to the axis.
            switch (alignFrom)
            {
                case KmAlignmentType.kLeftTop:
                case KmAlignmentType.kRightTop:
                case KmAlignmentType.kTopMiddle:
                    return new Vector3d(0.0, -rSizeY * 0.5, 0.0);
                case KmAlignmentType.kLeftBottom:
                case KmAlignmentType.kRightBottom:
                case KmAlignmentType.kBottomMiddle:
                    return new Vector3d(0.0, rSizeY * 0.5, 0.0);
                default:
                    break;
            }
            return Vector3d.Identity;
        }
        #endregion


        /// <summary>
        /// Правило выбора строки таблицы элемента базы данных: условия отбора элементов и имена столбцов для выбора
        /// </summary>
        public class SelRule
        {
            /// <summary>
            /// Filters decide whether a catalogue element is covered. The columns fix the order in
            /// which values narrow the table rows.
            /// </summary>
            private List<ExValue> m_FilterVars = new List<ExValue>();
            private List<string> m_ColumnNames = new List<string>();

            /// <summary>
            /// Разбор правила из строки вида "Имя=Значение;...;Cols=Столбец1,Столбец2"
            /// </summary>
            /// <param name="strData"></param>
            public SelRule(string strData)
            {
                try
                {
                    if (strData != null)
                    {
                        char[] trimChars = new char[] { ' ', '\t', '"' };
                        // Example: "Type=A; Cols=H,B" gives the filter Type=A and the columns H
                        // and B. Spaces, tabs and double quotes are trimmed.
                        string[] vPairs = strData.Split(';');
                        if (vPairs.Length != 0)
                        {
                            foreach (string strPair in vPairs)
                            {
                                string[] vKeyVal = strPair.Trim(trimChars).Split('=');
                                // A part with no '=', more than one '=', or an empty side is
                                // skipped silently.
                                if ((vKeyVal.Length == 2) && (vKeyVal[0].Length > 0) && (vKeyVal[1].Length > 0))
                                {
                                    string strKey = vKeyVal[0].Trim(trimChars);
                                    string strVal = vKeyVal[1].Trim(trimChars);
                                    // Only the exact key "Cols" names columns. Any other key, even
                                    // in another letter case, becomes a filter.
                                    if (strKey.CompareTo("Cols") == 0)
                                    {
                                        foreach (string strCol in strVal.Split(','))
                                            m_ColumnNames.Add(strCol.Trim(trimChars));
                                    }
                                    else
                                    {
                                        ExValue filterVar = new ExValue(strKey, strVal);
                                        m_FilterVars.Add(filterVar);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any parse exception clears both lists, so a partly parsed rule always ends
                    // up invalid.
                    m_FilterVars = new List<ExValue>();
                    m_ColumnNames = new List<string>();
                }
            }

            /// <summary>
            /// Правило корректно?
            /// </summary>
            public bool IsValid
            {
                // A rule needs at least one filter and one column. Without filters it would fit
                // every element.
                get { return (m_FilterVars != null) && (m_FilterVars.Count > 0) && (m_ColumnNames != null) && (m_ColumnNames.Count > 0); }
            }

            /// <summary>
            /// Подходит ли параметрический объект под условия правила
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public bool DoesFit(McParametricObject obj)
            {
                foreach (ExValue filterVar in m_FilterVars)
                {
                    // Every filter must match. A missing parameter rejects the element, and values
                    // compare as strings, exactly and case-sensitively.
                    ExValue objVal = obj.Public.GetOrDefault(filterVar.Name);
                    if (objVal.IsUndefined)
                        return false;
                    if (objVal.AsString != filterVar.AsString)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Получение кода параметра (ID таблицы:ID строки) по значениям всех столбцов правила
            /// </summary>
            /// <param name="elt"></param>
            /// <param name="inputVals"></param>
            /// <param name="strParamCode"></param>
            /// <returns></returns>
            public bool GetParamCode(Element elt, List<object> inputVals, out string strParamCode)
            {
                strParamCode = "";
                try
                {
                    if ((elt == null) || (inputVals == null) || !IsValid)
                        return false;
                    // A value is required for every rule column, in the same order.
                    if (inputVals.Count != m_ColumnNames.Count)
                        return false;

                    DBTable table = elt.GetDataTable(0);
                    if (table == null)
                        return false;
                    if (!table.LoadAll())
                        return false;
                    // Sorting is reset so that row indices follow the stored table order.
                    table.ResetSorting();

                    int rowsCount = table.RowsCount;
                    List<int> rowIndices = new List<int>(rowsCount);
                    for (int iRow = 0; iRow < rowsCount; iRow++)
                        rowIndices.Add(iRow);

                    for (int iCol = 0; iCol < m_ColumnNames.Count; iCol++)
                    {
                        int colIdx = table.GetColIdxByName(m_ColumnNames[iCol]);
                        if (colIdx < 0)
                            return false;

                        List<int> fitRows = new List<int>();
                        foreach (int iRow in rowIndices)
                        {
                            // Matching uses object.Equals, so the value must have the same type as
                            // the cell. For example, an int 100 does not match a cell holding a
                            // double 100.0.
                            if (object.Equals(table.GetCell(iRow, colIdx), inputVals[iCol]))
                                fitRows.Add(iRow);
                        }
                        rowIndices = fitRows;
                    }

                    if (rowIndices.Count == 0)
                    {
                        KmUtil.DbgErrMsg("rowIndices.Count == 0");
                        return false;
                    }
                    // With several matching rows, the first one in table order is used and only a
                    // warning is logged.
                    if (rowIndices.Count > 1)
                        KmUtil.DbgWarnMsg("rowIndices.Count > 1");

                    int rowID = table.GetRowID(rowIndices[0]);
                    // The code has the form "<tableID>:<rowID>", for example "12:345".
                    strParamCode = table.TableID.ToString() + ":" + rowID.ToString();
                    return true;
                }
                catch { }
                return false;
            }

            /// <summary>
            /// Получение возможных значений следующего столбца по уже заданным значениям предыдущих столбцов
            /// </summary>
            /// <param name="elt"></param>
            /// <param name="inputVals"></param>
            /// <returns></returns>
            public List<object> SelectValues(Element elt, List<object> inputVals)
            {
                List<object> listRes = new List<object>();
                try
                {
                    if ((elt == null) || (inputVals == null) || !IsValid)
                        return listRes;

                    DBTable table = elt.GetDataTable(0);
                    if (table == null)
                        return listRes;
                    if (!table.LoadAll())
                        return listRes;
                    table.ResetSorting();

                    int rowsCount = table.RowsCount;
                    List<int> rowIndices = new List<int>(rowsCount);
                    for (int iRow = 0; iRow < rowsCount; iRow++)
                        rowIndices.Add(iRow);

                    for (int iCol = 0; iCol < m_ColumnNames.Count; iCol++)
                    {
                        int colIdx = table.GetColIdxByName(m_ColumnNames[iCol]);
                        if (colIdx < 0)
                            return listRes;

                        List<int> fitRows = new List<int>();
                        foreach (int iRow in rowIndices)
                        {
                            object cellVal = table.GetCell(iRow, colIdx);
                            // Columns before the count of given values filter rows. The column at
                            // that position collects its distinct values, and the loop then stops.
                            if (iCol < inputVals.Count)
                            {
                                if (object.Equals(cellVal, inputVals[iCol]))
                                    fitRows.Add(iRow);
                            }
                            else
                            {
                                bool bFound = false;
                                foreach (object val in listRes)
                                {
                                    if (object.Equals(val, cellVal))
                                        bFound = true;
                                }
                                if (!bFound)
                                    listRes.Add(cellVal);
                            }
                        }

                        // Example with columns H, B, S and inputVals [200]: rows are filtered by H
                        // = 200, then the distinct B values of those rows are returned. With as
                        // many values as columns, the result is empty.
                        if (iCol == inputVals.Count)
                            break;
                        rowIndices = fitRows;
                    }
                }
                catch { }
                return listRes;
            }

            /// <summary>
            /// Заданы ли значения для всех столбцов правила
            /// </summary>
            /// <param name="inputVals"></param>
            /// <returns></returns>
            public bool IsValuesCountEnough(List<object> inputVals)
            {
                if ((inputVals != null) && (inputVals.Count == m_ColumnNames.Count))
                    return true;
                return false;
            }

            /// <summary>
            /// Количество столбцов правила
            /// </summary>
            /// <returns></returns>
            public int GetColumnsCount()
            {
                return m_ColumnNames.Count;
            }

            /// <summary>
            /// Получение описаний столбцов правила в таблице элемента
            /// </summary>
            /// <param name="elt"></param>
            /// <returns></returns>
            public List<DBTableColumnInfo> GetColumnsInfo(Element elt)
            {
                // An empty list means invalid input or an unreadable table. Null means a rule
                // column is missing or has no description.
                List<DBTableColumnInfo> listRes = new List<DBTableColumnInfo>();
                if ((elt == null) || !IsValid)
                    return listRes;

                DBTable table = elt.GetDataTable(0);
                if (table == null)
                    return listRes;
                if (!table.LoadAll())
                    return listRes;
                table.ResetSorting();

                foreach (string strColName in m_ColumnNames)
                {
                    int colIdx = table.GetColIdxByName(strColName);
                    if (colIdx < 0)
                        return null;

                    DBTableColumnInfo colInfo = table.getColData(colIdx);
                    if (colInfo == null)
                        return null;
                    listRes.Add(colInfo);
                }
                return listRes;
            }
        }

        /// <summary>
        /// Набор правил выбора строк таблиц элементов базы данных
        /// </summary>
        public class SelRules
        {
            private List<SelRule> m_rules = new List<SelRule>();

            private bool IsValid
            {
                get { return m_rules.Count > 0; }
            }

            /// <summary>
            /// Чтение правил для профилей и пластин из кэша параметрических объектов
            /// </summary>
            /// <returns></returns>
            public static SelRules ReadFromTechCache()
            {
                List<int> vSectionIndices = new List<int>();
                // Multi-object sections are skipped. The loop runs from k1DoubleTee up to
                // kUndefMax, so k1BentProfile is included.
                for (int iSection = (int)KmCompositeSectionType.k1DoubleTee; iSection < (int)KmCompositeSectionType.kUndefMax; iSection++)
                {
                    if (!CompositeSection.IsMutiObjectSection((KmCompositeSectionType)iSection))
                        vSectionIndices.Add(iSection);
                }
                // Plate rules are read from their own filter index alongside the profile sections.
                vSectionIndices.Add(KmPlateInstance.TechFilterIndex);

                SelRules rules = new SelRules();
                foreach (int iSection in vSectionIndices)
                {
                    foreach (KeyValuePair<long, KmDbElementInfo> pair in KmMain.ParametricCache.GetElements4Section(iSection, false))
                    {
                        SelRule rule = new SelRule(pair.Value.Rule);
                        if (rule.IsValid)
                            rules.m_rules.Add(rule);
                    }
                }

                // Returns null rather than an empty set when no valid rule was read.
                if (rules.IsValid)
                    return rules;
                return null;
            }

            /// <summary>
            /// Чтение правил для свай из кэша параметрических объектов
            /// </summary>
            /// <returns></returns>
            public static SelRules ReadPilesFromTechCache()
            {
                SelRules rules = new SelRules();
                List<int> vSectionIndices = new List<int>() { KmPileInst.TechFilterIndex_Pile_M, KmPileInst.TechFilterIndex_Pile_RF };
                foreach (int iSection in vSectionIndices)
                {
                    foreach (KeyValuePair<long, KmDbElementInfo> pair in KmMain.ParametricCache.GetElements4Section(iSection, false))
                    {
                        SelRule rule = new SelRule(pair.Value.Rule);
                        if (rule.IsValid)
                            rules.m_rules.Add(rule);
                    }
                }

                if (rules.IsValid)
                    return rules;
                return null;
            }

            /// <summary>
            /// Получение элементов папки, имеющих таблицу, с подходящими для них правилами (или null)
            /// </summary>
            /// <param name="dbFolder"></param>
            /// <returns></returns>
            public Dictionary<Element, SelRule> GetFilteredElementsInFolder(Folder dbFolder)
            {
                Dictionary<Element, SelRule> mapRes = new Dictionary<Element, SelRule>();
                if (dbFolder != null)
                {
                    try
                    {
                        foreach (Element elt in dbFolder.GetElements())
                        {
                            // Elements without a data table are left out. Elements whose
                            // parametric object fails to initialize are also left out.
                            if (elt.GetDataTable(0) == null)
                                continue;

                            McParametricObject pObj = new McParametricObject();
                            if (!pObj.Initialize(elt.ID))
                                continue;

                            SelRule fitRule = null;
                            // The first fitting rule in read order wins, so the order of sections
                            // and cache entries decides ties.
                            foreach (SelRule rule in m_rules)
                            {
                                if (rule.DoesFit(pObj))
                                {
                                    fitRule = rule;
                                    break;
                                }
                            }
                            // Elements with no fitting rule are still added with a null value. An
                            // exception stops the scan and returns the partial map.
                            mapRes.Add(elt, fitRule);
                        }
                    }
                    catch { }
                }
                return mapRes;
            }

            /// <summary>
            /// Получение правила, подходящего для элемента с идентификатором <paramref name="elementID"/>
            /// </summary>
            /// <param name="elementID"></param>
            /// <returns></returns>
            public SelRule GetRuleForElement(long elementID)
            {
                SelRule fitRule = null;
                McParametricObject pObj = new McParametricObject();
                // Returns null if the element cannot be initialized or no rule fits.
                if (pObj.Initialize(elementID))
                {
                    foreach (SelRule rule in m_rules)
                    {
                        if (rule.DoesFit(pObj))
                        {
                            fitRule = rule;
                            break;
                        }
                    }
                }
                return fitRule;
            }

            /// <summary>
            /// Получение правила, подходящего для элемента <paramref name="e"/>
            /// </summary>
            /// <param name="e"></param>
            /// <returns></returns>
            public SelRule GetRuleForElement(Element e)
            {
                if (e != null)
                    return GetRuleForElement(e.ID);
                return null;
            }
        }

        /// <summary>
        /// Тип привязки
        /// </summary>
        public enum KmAlignmentType : int
        {
            /// <summary>
            /// Values 1 to 9 are box anchors used by the placement methods. Values 10 to 14 are
            /// modifier values, and kUndefMax marks the end of the range.
            /// </summary>
            kUndef = 0,
            kCenter = 1,
            kLeftTop = 2,
            kLeftMiddle = 3,
            kLeftBottom = 4,
            kRightTop = 5,
            kRightMiddle = 6,
            kRightBottom = 7,
            kTopMiddle = 8,
            kBottomMiddle = 9,
            kOnCenter = 10,
            kInternal = 11,
            kExternal = 12,
            kCustBottom = 13,
            kCustTop = 14,
            kUndefMax = 15,
        }

        /// <summary>
        /// Тип сечения
        /// </summary>
        public enum KmCompositeSectionType : int
        {
            /// <summary>
            /// ObjectToSectionType accepts only 1 to 16 as ints, and the rule loops run up to
            /// kUndefMax. New types must go before kUndefMax and need names in _initStaticDicts.
            /// </summary>
            kUndef = 0,
            k1DoubleTee = 1,
            k1Tee = 2,
            k1Channel = 3,
            k1AngleDiff = 4,
            k1AngleEqual = 5,
            k1Rectangular = 6,
            k1Square = 7,
            k1Circular = 8,
            k2SolidClosedChannels = 9,
            k2OpenedChannels = 10,
            k2SolidClosedAngles = 11,
            k2OpenedEqualAngles = 12,
            k2OpenedDiffShortAngles = 13,
            k2OpenedDiffLongAngles = 14,
            k2CrossEqualAngles = 15,
            /// <summary>
            /// This is numbered after the two-part sections, so ranges over the k1 values alone do
            /// not include it.
            /// </summary>
            k1BentProfile = 16,
            kUndefMax = 17,
        }

        /// <summary>
        /// Содержание примечания
        /// </summary>
        public enum KmMarkContentType : int
        {
            kUndef = 0,
            kPosition = 1,
            kDimensionType = 2,
            kDesignation = 3,
            kStandard = 4,
            kThickness = 5,
            kDenomination = 6,
            kPosAndDimType = 7,
            kPosAndMaterial = 8,
            kDimTypeAndMaterial = 9,
            kMark = 10,
            kUndefMax = 11,
        }

        /// <summary>
        /// Тип примечания
        /// </summary>
        public enum KmMarkNoteType : int
        {
            kUndef = 0,
            kNone = 1,
            kPositionNote = 2,
            kLinearMarkNote = 3,
            kOnlyTextNote = 4,
            kUndefMax = 5,
        }

        /// <summary>
        /// Тип представления
        /// </summary>
        public enum KmPresentType : int
        {
            kUndef = 0,
            kSchematic = 1,
            kSimple = 2,
            kExact = 3,
            kUndefMax = 4,
        }

        /// <summary>
        /// Тип схематичного изображения
        /// </summary>
        public enum KmSchematicDrawType : int
        {
            kUndef = 0,
            kLine = 1,
            kProfile = 2,
        }

    }
}
