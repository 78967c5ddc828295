/*
 * Holds the string keys under which KM and Rf objects, views, groups and their parts store
 * properties and attributes, the class-type GUIDs of the custom objects, the shared coordinate
 * tolerance, and a set of static helpers the rest of the module calls. The helpers compare
 * numbers, points and vectors within Tol, read typed values from the first object node of a
 * project node, and turn polylines with holes to and from a compact text form. Others pick the
 * next free position number or designation letter, wrap registry access under the module's key in
 * the current-user hive, and print debug messages tagged with the calling method. Another group
 * builds transforms between entity coordinate systems. Shared state is small: the Tol tolerance,
 * the ActiveCameraOverride camera read by GetLookDir, and two alphabet caches filled on first use
 * by FindFreeChar.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.Text;
using Pelvira.DataServices;
using Pelvira.Projects;
using Pelvira.Objects;
using Pelvira.CustomObjectBase;


using McKM.Resources;

using System.Windows.Forms;

using System.Linq;
using System.Diagnostics;


namespace McKM
{
	/// <summary>
	/// Every member is static, so the class works as one shared table of keys plus helper
	/// functions; nothing in it depends on an instance.
	/// </summary>
	public class KmUtil
	{
		/// <summary>
		/// Both colours come from get-only properties, so callers read them but cannot reassign
		/// them: red for the disabled state, lime for the enabled one.
		/// </summary>
		public static System.Drawing.Color ColorObjDisabled {
			get { return System.Drawing.Color.Red;}
		}
		public static System.Drawing.Color ColorObjEnabled {
			get { return System.Drawing.Color.Lime;}
		}

		/// <summary>
		/// The feature ids are typed short; the trailing comments give another spelling of the same
		/// ids and are not read by the code.
		/// </summary>
		internal const short IdFeature_RF_Present		= 24;	//RF_EXIST=24,
		internal const short IdFeature_RF_Enabled		= 25;	//RF_ENABLE=25,
		internal const short IdFeature_KM_Present		= 26;	//KM_EXIST=26,
		internal const short IdFeature_KM_Enabled		= 27;	//KM_ENABLE=27,

		/// <summary>
		/// From here on the string values, not the C# names, are the keys actually read and
		/// written, so changing a value makes every lookup use a different key, while renaming a
		/// constant does not change stored data.
		/// </summary>
		public const string ProjVerMajor		= "kmProjVerMajor";
		public const string ProjVerMinor		= "kmProjVerMinor";

		/// <summary>
		/// Four root attribute keys, one per branch, each with its own distinct value.
		/// </summary>
		public const string PrjKmRoot			= "kmRoot";
		public const string PrjRfRoot			= "rfRoot";
		public const string PrjAcRoot			= "acRoot";
		public const string PrjKmdRoot			= "kmdRoot";

		public const string ObjTypeAttr			= "objType";
		public const string ObjIsColumnProp		= "isColumn";

		public const string ObjUserTypesProp	= "user_KmObjTypes";
		public const string ActiveGroupNodeIdProp = "activeGrp";
		public const string ObjUserPrxColorsProp = "user_KmObjTypesColors";

		public const string ShowCutGrips		= "showCutGrps";

		/// <summary>
		/// ElementID and ParamCode are property keys; the *TypeID constants after them hold type
		/// names rather than property names, and PlateTypeID_1 and DefBeamID reuse a base type name
		/// with "_1" appended.
		/// </summary>
		public const string ElementID			= "elementID";
		public const string ParamCode			= "PrmCodes";
        public const string ColumnTypeID        = "Column";
        public const string ProfileTypeID       = "Profile";
        public const string PlateTypeID         = "Plate";
        public const string PlateTypeID_1       = "Plate_1";
        public const string PileTypeID          = "Pile";
        public const string FenceTypeID         = "Fence";
        public const string BoltedConnectionTypeID = "BoltedConnection";
        public const string ElementTypeID       = "Element";

		public const string DefBeamID			= "Profile_1";

		public const string PartKm				= "PartKM";
		//атрибуты проекций
		public const string ViewTypeAttr		= "viewType";
		/// <summary>
		/// The vt* values are the view-type strings that can be stored under ViewTypeAttr;
		/// ViewNameAttr and ViewName further down share the value "viewName", so both names address
		/// one key.
		/// </summary>
		public const string ViewNameAttr		= "viewName";
		public const string vt2dSimplProj		= "2dSimpleProj";
		public const string vt2dSchematic		= "2dSchematic";
		public const string vt2dExactProj		= "2dExactProj";
		public const string vt2dExactSection	= "2dExactSect";
		public const string vt3d				= "3dview";
		public const string vt2dJoint			= "2dJoint";


		/// <summary>
		/// Per-view flags and display switches, stored as separate keys on a view.
		/// </summary>
		public const string IsViewLocked = "isLocked";
		public const string VProjAutoUpd = "projAUpd";
		public const string IsAlignVIew = "alignView";
		public const string ProjectionViewSide = "viewSide";

		public const string PVShowHatches = "viewShowHatches";
		public const string PVShowHiddenLines = "viewShowHiddenLines";
		public const string PVShowAxisGrids = "viewShowAxisGrids";
		public const string PVShowBoltedConnection = "viewShowBoltedConnection";
		public const string PVShowWeldedSeam = "viewShowWeldedSeam";
		public const string PVTextStyle = "textStyle";
		public const string PVShowScale = "showScale";
		public const string PVTextSize = "textSize";
		public const string PVShowTextNote = "showText";
		public const string PVShowTangentEdges = "showTangentEdges";

		// имя атрибута объекта проектирования,
		// тк. строку атрибутов проекции можно назначить только владельцу
		public const string ProjectionsData		= "projsData";

		/// <summary>
		/// Keys for the designation bookkeeping kept in ProjectionsData: the next designation, the
		/// ones already used, and a postfix with the property that supplies it.
		/// </summary>
		public const string PrjsD_strNextDes	= "NextDes";
		public const string PrjsD_strUsedDes	= "UsedDes";

		public const string PrjsD_strPostfix	= "strPostFix";
		public const string PrjsD_strPropName4Postfix		= "strPropName";

		//Свойства вида и утилит
		public const string General				= "General";
		public const string Impl3d				= "3dImpl";
		public const string Is3dMode			= "is3D";

		//Эти свойства устанавливаются в 2d виды и трехмерную вьюшку
		//Многие из них также устанавливаются в 3d виды
		//Имена константам дадим совпадающними с именами камерных свойств #CAM3D#
		public const string ViewOriginProp_wcs	= "ViewOrigin";
		/// <summary>
		/// Each _wcs key has an _acs counterpart with a shorter value just below; the two sets are
		/// distinct keys, so code must pick the set that matches the stored data.
		/// </summary>
		public const string ViewDirUProp_wcs	= "ViewDirU";
		public const string ViewDirVProp_wcs	= "ViewDirV";

		public const string ViewOriginProp_acs	= "pt";
		public const string ViewDirUProp_acs	= "vU";
		public const string ViewDirVProp_acs	= "vV";


		/// <summary>
		/// Root is the project name that AreProjectsOk_CurAndFromObject passes to
		/// McProjectManager.GetProject when it looks up the current project.
		/// </summary>
		public const string Root				= "TCM";
		public const string View				= "kmview";
		/// <summary>
		/// Node names of the report types; each value must stay unique among them.
		/// </summary>
		public const string RepSpec				= "km_bill_metal";
		public const string RepEls				= "km_bill_els";
		public const string RepElsSpec          = "km_els_spec";
		public const string RepSendElsSpec      = "km_send_spec";
		public const string RepFasteners		= "km_fast_rep";
        public const string RepSendElsRep       = "km_send_rep";
        public const string RepColoring         = "km_colors_rep";

		public const string Construction		= "kmconstruction";

		/// <summary>
		/// Container names: the plural keys group objects of one kind, and the singular ones below
		/// name a single object or meta object.
		/// </summary>
		public const string Objects				= "kmobjs";
		public const string Plates				= "kmplates";
		public const string Fences				= "kmfences";
		public const string BoltedConnections   = "kmboltedconnections";
		public const string Elements            = "kmelements";
		public const string Piles               = "kmpiles";

		public const string Object				= "kmobj";
		public const string InsPrimary			= "pri";

		public const string MetaObjects			= "kmmetaobjs";
		public const string MetaObject			= "kmmetaobj";
		public const string Joint				= "joint";
		public const string _Plate				= "plate";
		public const string MetaPlate			= "metaplate";
		public const string MetaPlates			= "metaplates";
		public const string PlateObj			= "plateobj";
		public const string FenceObj			= "fenceobj";
		public const string BoltedConnObj       = "boltconnobj";
		public const string MetaElement         = "metaelement";
		public const string MetaElements        = "metaelements";
		public const string ElementObj          = "elementObj";

		/// <summary>
		/// Names of the history keys, one per kind of object.
		/// </summary>
		public const string PO_History			= "po_history";
		public const string Plate_History		= "plate_history";
		public const string Bar_History			= "bar_history";
		public const string RfGrid_History		= "rfGrid_history";

		public const string JointsData			= "kmJointsData";

		public const string MetaFence			= "metafence";
		public const string MetaFences			= "metafences";
        public const string MetaPile            = "metapile";
        public const string MetaPiles           = "metapiles";
        public const string MetaBoltedConnection = "metaboltedconnection";
        public const string MetaBoltedConnections= "metaboltedconnections";
		public const string KmJointView			= "jointView";
		public const string DeletionProhibited  = "blockDel";

		public const string DesnsityProp		= "Density";

		//Эти свойства устанавливаются как в метаобъекты, так и в объекты
		//Имена константам дадим совпадающними с именами камерных свойств #CAM3D#
		//Для meta- изделий эти свойства дублируют параметрические свойства л.о. по-умолчанию
		//Параметрические свойства л.о. должны иметь такие же имена и синхронизированы со значениями свойств а также
		//у meta- изделий есть параметрические свойства с именами как у соответсвующих л.о.
		public const string StartPtProp_wcs	= "StartPt";
		/// <summary>
		/// StartPt/EndPt and their spt/ept counterparts are set both on meta objects and on
		/// objects, as the comment above describes.
		/// </summary>
		public const string EndPtProp_wcs		= "EndPt";

		public const string StartPtProp_acs	= "spt";
		public const string EndPtProp_acs		= "ept";

		/// <summary>
		/// Mass is the key of the mass property; weight values for specific parts use their own
		/// keys further down.
		/// </summary>
		public const string MassProp			= "Mass";

		public const string _BtmLvl				= "BtmLevel";
		public const string _TopLvl				= "TopLevel";


		//Эти свойства устанавливаются только в сборки метаколонн/балок
		//Они определяют нижнюю точку, ось и высоту сборки в глобальной СК.
		public const string AsmOrigin			= "Origin";		//С самой суммарной точкой
		/// <summary>
		/// AsmHeight reuses the short value "H", the same string as Fence_H, so both constants
		/// address one key.
		/// </summary>
		public const string AsmHeight			= "H";


		public const string PublicObjPresentTypeProp	= "PresentaionType";

		public const string IncludeInCalcProp	= "IncludeInCalc";
		public const string IsPlaced			= "IsPlaced";
		public const string IsActive			= "IsActive";
		public const string IsSimple			= "IsSimple";


		/// <summary>
		/// ViewOrientation and the AssocLink* keys name properties that hold associative links and
		/// the view orientation.
		/// </summary>
		public const string ViewOrientation     = "ViewOrientation";		//значение типа GeCS_Orientation
		public const string AssocLinkAtStart	= "AssocLinkAtStart";
		public const string AssocLinkOnAxis		= "AssocLinkOnAxis";
		public const string AssocLinkAtEnd		= "AssocLinkAtEnd";
		public const string AssocViewPlane		= "AssocVP";

		public const string KmIncludedInsertions= "InclKmIns";

		/// <summary>
		/// The Bound* keys name the properties through which placed objects of each kind are
		/// attached.
		/// </summary>
		public const string BoundObjects		= "BoundKmObjs";
		public const string BoundPlates			= "BoundPlates";
		public const string BoundFences			= "BoundFences";
		public const string BoundElements       = "BoundElements";
        public const string BoundPiles          = "BoundPiles";
        public const string BoundBoltedConnections = "BoundBoltedConnections";

		public const string OffsetVecProp		= "Offset";
		public const string RotAngProp			= "Rotation";

		public const string UniqBoE				= "UniqBoE";
		public const string ViewName			= "viewName";
		public const string HorizClearance		= "hClrnc";
		public const string VertClearance		= "vClrnc";
        
        //Объект - метод проходки
		public const string ObjMStandard		= "m_stndrd";
		/// <summary>
		/// Profile-related flags; CreateProfileByObject and Bending_XY are separate keys from
		/// BendByX and BendByY.
		/// </summary>
		public const string ObjIsCutLength		= "cutLen";
		public const string ObjIsShowHatch		= "showHatch";
        public const string UseSyncLengthProfile = "useSyncLength";
		public const string LengthForSync		= "len4Sync";
        public const string HatchProp           = "hatchProp";

        public const string BendByX             = "bend_X";
        public const string BendByY             = "bend_Y";

        public const string CreateProfileByObject = "createByObj";
        public const string Bending_XY = "bend_x_y";

		/// <summary>
		/// Part* keys are the per-part values used for position, count, length, mass and
		/// designation; PartLengthID and PartLengthActialID are two different keys.
		/// </summary>
		public const string PartDimTypeID		= "prtdtid";
		public const string PartSectionType		= "prtSectionType";
		public const string PartPosition		= "prtpos";
		public const string PartNumber			= "prtnumber";
		public const string PartCount			= "prtcount";
		public const string PartLength			= "prtlength";
		public const string PartMass			= "prtmass";
		public const string PartLengthID		= "prtid4length";
		public const string PartLengthActialID	= "prtActualID4length";
		public const string PartDesignation		= "prtdsgn";
		public const string PartMaterial		= "prtmat";
		public const string PartDimType4MarkNote = "prtdt4note";
		public const string PartStandard		= "prtstd";
		public const string PartDimTypeProp		= "prtDymType";
		public const string ObjPropPartLength	= "lengthInBOM";

		/// <summary>
		/// Area totals for profiles, plates and all profiles, each under its own key.
		/// </summary>
		public const string AreaProfiles		= "prflsArea";
		public const string AreaPlates			= "platesArea";
		public const string AllProfilesArea		= "allProfilesArea";

		/// <summary>
		/// Weld property keys; WeldStandart and WeldNote reuse the generic values "Standard" and
		/// "Note".
		/// </summary>
		public const string WeldStandart		= "Standard";
		public const string WeldTypeOfManufacture = "TypeOfManufacture";
		public const string WeldJointType		= "JointType";
		public const string WeldSymbol			= "Symbol";
		public const string WeldLengthType		= "LengthType";
		public const string WeldCalculatedContour = "CalculatedContour";
		public const string WeldShowGrips		= "ShowGrips";
		public const string WeldShowRounding	= "ShowRoundedEnds";
		public const string WeldIncludeInSpecification = "IncludeInSpecification";
		public const string WeldMass			= "WeldMass";
		public const string WeldLeg				= "WeldLeg";
		public const string WeldLength			= "WeldLength";
		public const string WeldPitch			= "WeldPitch";
		public const string InterrWeldLength	= "InterrWeldLength";
		public const string WeldingMethod		= "WeldingMethod";
		public const string WeldNote			= "Note";
		public const string WeldNoteType		= "WeldNoteType";
		public const string WeldDisplayType		= "WeldDisplayType";
		public const string WeldCondType		= "WeldCondType";

		/// <summary>
		/// Group-level keys; GrpTypeName also decides which projection name is read, as its
		/// trailing comment says.
		/// </summary>
		public const string GrpDesignation		= "grpdsgn";
		public const string GrpPosition			= "grppos";
		public const string GrpTypeName			= "grptypename";	//Тип группы - 3d/сечения - отсюда прочитается имя проекции.
		public const string GrpUseCount			= "grpusecount";

		public const string PositionNum			= "_pos";
		public const string ShowPositionNum		= "showPnNm";

		public const string GrpInSpec			= "grpInSpec";
		public const string GrpShowPositionForObjs= "grpShowPosObjs";
		public const string ShowAsmNameIS		= "showAsmNameIS";
		public const string ShowGroupNameIS     = "showGrpNameIS";

		public const string PartNullDimTypeID	= "0!0+0:0+nil";

		/// <summary>
		/// Keys for data kept about erased meta objects, extra erased nodes and transferred ids.
		/// </summary>
		public const string ErasedMetaobjectNodeId		= "ErasedMObjNodeId";
		public const string AdditionallyErasedNodes		= "ErasedCoNodes";
		public const string TransferredIdsInfo			= "IdsTransferInfo";


		//----------------------------
		//свойства в Native-объектах для использования в МС-Строительстве
		public const string StdItem_Material			= "strMaterial";
        /// <summary>
        /// StdItem_Material and StdItem_Standard name string properties of standard items; the rest
        /// of the block follows the same naming.
        /// </summary>
        public const string StdItem_Standard            = "strStandard";
		public const string StdItem_Name				= "rfName";
		public const string StdItem_Designation			= "Designation";
		public const string StdItem_Type				= "rfType";
		/// <summary>
		/// StdItem_Mass and StdItem_Length are read from a parametric object's public values by
		/// CalculateMassOfStdPart to derive mass per 1000 mm; StdItem_Length shares the value "L"
		/// with Fence_L.
		/// </summary>
		public const string StdItem_Mass				= "massa";
		public const string StdItem_Length				= "L";
		public const string StdItem_ObjectDescription	= "ObjectDescription";
		public const string StdItem_StandardMaterial	= "StandardMaterial";
		public const string StdItem_Section				= "strSection";
		public const string StdItem_ProfileType			= "strTheType";
		public const string StdItem_SubType				= "strTheSubType";
		
		public const string StdItem_HideSymAxis			= "hid";
		public const string StdItem_HideHiddenLines		= "bHid";
		public const string StdItem_CenterMassOffsetX	= "CenterMassOffsetX";
		public const string StdItem_CenterMassOffsetY	= "CenterMassOffsetY";
		
		/// <summary>
		/// Thickness and height keys of standard items: "s", "ts" and "h".
		/// </summary>
		public const string StdItem_Thickness			= "s";
		public const string StdItem_TThickness			= "ts";
		public const string StdItem_Height				= "h";

		//Размеры сортамента для расчета массы параметрической сборки имеют такие имена

		public const string PartSchemaProf_DT_FlangeWidth	= "prtSP_DT_FW";
		/// <summary>
		/// Each PartSchemaProf_* pair or triple belongs to one section family named in its
		/// constant; the values all start with "prtSP_" so they do not collide with other keys.
		/// </summary>
		public const string PartSchemaProf_DT_WallHeight	= "prtSP_DT_WH";

		public const string PartSchemaProf_T_FlangeWidth	= "prtSP_T_FW";
		public const string PartSchemaProf_T_WallHeight		= "prtSP_T_WH";

		public const string PartSchemaProf_C_FlangeWidth	= "prtSP_C_FW";
		public const string PartSchemaProf_C_WallHeight		= "prtSP_C_WH";

		public const string PartSchemaProf_L_Width1			= "prtSP_L_W1";
		public const string PartSchemaProf_L_Width2			= "prtSP_L_W2";
		public const string PartSchemaProf_L_WidthE			= "prtSP_L_WE";

		public const string PartSchemaProf_RT_Width			= "prtSP_RT_W";
		public const string PartSchemaProf_RT_Height		= "prtSP_RT_H";

		public const string PartSchemaProf_ST_Size			= "prtSP_ST_S";

		public const string PartSchemaProf_CT_Diameter		= "prtSP_CT_D";

		public const string PartSchemaProf_CSCC_FlangeWidth	= "prtSP_CSCC_FW";
		public const string PartSchemaProf_CSCC_WallHeight	= "prtSP_CSCC_WH";
		public const string PartSchemaProf_CSCC_Offset		= "prtSP_CSCC_O";

		public const string PartSchemaProf_CSC_FlangeWidth	= "prtSP_CSC_FW";
		public const string PartSchemaProf_CSC_WallHeight	= "prtSP_CSC_WH";
		public const string PartSchemaProf_CSC_Offset		= "prtSP_CSC_O";

		public const string PartSchemaProf_CSCLE_Width		= "prtSP_CSCLE_WE";
		public const string PartSchemaProf_CSCLE_Offset		= "prtSP_CSCLE_O";

		public const string PartSchemaProf_CSLE_Width		= "prtSP_CSLE_WE";
		public const string PartSchemaProf_CSLE_Offset		= "prtSP_CSLE_O";

		public const string PartSchemaProf_CSLD1_Width1		= "prtSP_CSLD1_W1";
		public const string PartSchemaProf_CSLD1_Width2		= "prtSP_CSLD1_W2";
		public const string PartSchemaProf_CSLD1_Offset		= "prtSP_CSLD1_O";

		public const string PartSchemaProf_CSLD2_Width1		= "prtSP_CSLD2_W1";
		public const string PartSchemaProf_CSLD2_Width2		= "prtSP_CSLD2_W2";
		public const string PartSchemaProf_CSLD2_Offset		= "prtSP_CSLD2_O";

		public const string PartSchemaProf_CSCrLE_Width		= "prtSP_CSCrLE_WE";
		public const string PartSchemaProf_CSCrLE_Offset	= "prtSP_CSCrLE_O";

		public const string PartSchemaProf_Bent_Width		= "prtSP_Z_W";
		public const string PartSchemaProf_Bent_Height		= "prtSP_Z_H";

		/// <summary>
		/// Turn angle, end offsets and geometry switches of a part's schema.
		/// </summary>
		public const string PartSchemaTurnAngle				= "prtSchemaTurnAngle";
	
		public const string PartSchemaOffsetS				= "prtSchemaOffsetS";
		public const string PartSchemaOffsetE				= "prtSchemaOffsetE";
		public const string PartGeomLength					= "prtGeomLength";
		public const string PartInvisContourLines			= "prtInvisContourLines";
		public const string PartMainCentralAxes				= "prtMainCentralAxes";
		
		/// <summary>
		/// Colour and graphic-type keys; UseAsmColor is a separate flag key.
		/// </summary>
		public const string KmColor         = "KmColor";
		public const string GraphicType		= "graphType";
		public const string AsmConstrType	= "constrType";

		public const string UseAsmColor		= "useAsmColor";

		//----------------------------

		public const string ObjInstPresentType= "objInsPresentType";
		/// <summary>
		/// Keys for presentation, view side, alignment and mark note of an object instance.
		/// </summary>
		public const string ObjInstViewSide		= "objInsViewSide";
		public const string ObjInstAlignType		= "objInsAlignType";
		public const string ObjInstMarkNoteType	= "objInsMarkNoteType";
		public const string ObjInstMarkContentType = "objInsMarkContentType";

		//---------------------------
		//Идентификаторы классов-потомков McObject

		public const string KmViewInstStrClassTypeID							= "{5F8B3973-CD79-4cb3-9C9F-9F74BC96EEC8}";
		/// <summary>
		/// Each string GUID here is parsed into a Guid field further down, so the text must stay a
		/// valid GUID or the type's static initialisation fails.
		/// </summary>
		public const string KmObjectInstanceStrClassTypeID					= "{3310A23F-3487-4774-AC8D-2F74609F0868}";
		public const string KmFenceStrClassTypeID								= "{3310A23F-3487-4774-AC8D-2F74609F0EEE}";
		public const string KmPileStrClassTypeID								= "{3310A23F-3487-4774-AC8D-2F74609F0FFF}";		
		public const string KmAsmOccStrClassTypeID							= "{3310A23F-3487-4774-AC8D-2F74609F0FF1}";
		public const string Km3dViewCubeStrClassTypeID						= "{3310A23F-3487-4774-AC8D-2F74609F0FF2}";
		public const string KmJointMarkStrClassTypeID							= "{147BEAAB-3628-4d36-AC80-ED9821D3A79C}"; //в 2010.sp8 + 2011

		public const string KmOnlyTextNoteStrClassTypeID						= "{147BEAAB-3628-4d36-AC80-ED9821D3A79D}"; //
		public const string KmJointInstanceStrClassTypeID						= "{147BEAAB-3628-4d36-AC80-ED9821D3A59B}"; //- light проекция
		public const string KmJoint3dInstanceStrClassTypeID					= "{8FDDA449-BD0C-47A2-BBA6-B3F6E82E1451}"; //в 2011 - 3d проекция
		public const string KmPlateStrClassTypeID								= "{F9B9530A-887C-4A3F-AFB5-31FE5CF21D8B}";
		public const string KmPrjAdapterStrClassTypeID						= "{E2850875-53EA-47f1-AAD5-0B830EAC402F}";
		public const string KmBoltedConnectionStrClassTypeID					= "{110BB1B8-22B6-4AEE-AABA-04592D27EB26}";

		/// <summary>
		/// Column type and subtype keys.
		/// </summary>
		public const string ColumnType                                          = "ColumnType";
		public const string ColumnSubtype                                       = "ColumnSubtype";

        /// <summary>
        /// Scale and MeasureScale are separate keys; ContourBuilderLastMethod keeps the last
        /// contour-building method.
        /// </summary>
        public const string Scale                                               = "scale";
        public const string MeasureScale                                        = "measScale";
		public const string ContourBuilderLastMethod							= "ContourBuilderLastMethod";

		/// <summary>
		/// Assembly keys: the mass keys hold one object's mass and the total for all objects
		/// respectively, following their names.
		/// </summary>
		public const string AsmInSpec		= "asmInSpec";
		public const string AsmObj			= "asmObj";
		public const string AsmObjMass	    = "asmMass";
		public const string AsmObjMassAll	= "asmAllMass";
		public const string AsmOccs			= "kmAsmOcc";
		public const string AsmOccSyncProp	= "_asmOccSyncProp";

		public const string AsmViewName		= "asmViewId";
		public const string IncludedAsms	= "asms";

		public const string AsmMarkNote     = "asmMarkNote";
		public const string AsmMarkNoteText = "asmMarkText";
		public const string AsmMarkNoteType = "asmMarkType";

        public const string TotalLength     = "totalLen";
        public const string IsTotalLength   = "isTotalLen";

		/// <summary>
		/// Pile keys all start with "pe_" or "pe", except the sync, in-spec and object keys.
		/// </summary>
		public const string PileStdStandard                                     = "pe_SD";

		public const string PileView			= "pe_View";
		public const string PileAlignmentType	= "pe_AlgType";
		public const string PileViewDisplay		= "pe_VwDisplay";

		

		/// <summary>
		/// Pile identification and mark keys.
		/// </summary>
		public const string PileName			= "pe_name";
		public const string PileTypeDim			= "pe_DTP";
		public const string PileMaterial		= "pe_M";
		public const string PileLength			= "pe_Len";
		public const string PileObj				= "pileObj";
		public const string PileInSpec			= "pileInSpec";
		public const string PileSyncProp		= "_pileSyncProp";
		public const string PileMarkNoteType	= "pe_noteT";
		public const string PileMarkContentType= "pe_contT";

		public const string PilePosition		= "pe_pos";
		public const string PileMass			= "pe_mass";	//total mass
		public const string PileMassAllObjs		= "pe_massAll";	//total mass of all objs in group with same position
		public const string PileConditionalType = "peCondType";
		public const string PileTip				= "peTip";
		public const string PileHead			= "peHead";
        public const string PileConElemStd      = "peCnEtStd";
		public const string PileConElemByDes	= "peCnEtDes";
		public const string PileConElemMass		= "peCnEtMass";
		public const string PileConElemCount	= "peCnEtCt";
        public const string PileIsShell         = "peIsShell";
		public const string PileShellStndrd		= "peShellStd";
		public const string PileShellThikness	= "peShellTs";
        public const string PileShell_H         = "peShell_H";
        public const string PileShell_h         = "peShell_h";
        public const string PileDesignation     = "peDesign";
		public const string PileDescription		= "peDescr";
		public const string PileShellMass		= "peShellMass";
		public const string PileConElemPlatesCount	= "peCnEtPlatesCt";
		public const string PileParCodes		 = "peParCod";
        public const string PileFrostRes        = "frostRes";
        /// <summary>
        /// PileFrostResDefValue and PileWaterResDefValue are default values, not keys; they go with
        /// PileFrostRes and PileWaterRes.
        /// </summary>
        public const string PileFrostResDefValue = "F100";
        public const string PileWaterRes        = "waterRes";
        public const string PileWaterResDefValue = "W2";
        public const string PilePosNumber       = "posNum";


		//Специфические свойства объекта - ограждения
		public const string FenceStdStandard                                         = "fe_SD";
		/// <summary>
		/// Fence keys for standard, material, dimension type, section type, length, geometry and
		/// view.
		/// </summary>
		public const string FenceMaterial                                       = "fe_M";
		public const string FenceDimType                                        = "fe_DTP";
		public const string FenceSecType										= "fe_ST";
		public const string FenceLength                                         = "fe_Len";
		public const string FenceGeom                                           = "fe_Geom";
		public const string FenceView											= "fe_View";

		/// <summary>
		/// Fence dimension keys are short single names such as "L", "l1" and "H"; "L" and "H" are
		/// also used by other constants in this class.
		/// </summary>
		public const string Fence_L                                             = "L";
		public const string Fence_l1                                            = "l1";
        public const string Fence_l2                                            = "l2";
        public const string Fence_l3                                            = "l3";
        public const string Fence_l4                                            = "l4";
        public const string Fence_l5                                            = "l5";
        public const string Fence_l6                                            = "l6";
        public const string Fence_l7                                            = "l7";
        public const string Fence_l8                                            = "l8";
		public const string Fence_l9                                            = "l9";
		public const string Fence_H                                             = "H";
        public const string Fence_h1                                            = "h1";
        public const string Fence_hk                                            = "hk";
        public const string Fence_n                                             = "n";
        public const string Fence_board_H                                   = "board_H";
        public const string Fence_board_L                                   = "board_L";
        public const string FenceBoardThickness                           = "boardThcknss";
        public const string FenceBoardStndrt                                 = "boardStndrt";
        public const string FenceBoardMaterial                             = "boardMaterial";
        public const string Fence_isBoard                               = "isBoard";
		/// <summary>
		/// Fence counters, user-typed flags and presentation keys.
		/// </summary>
		public const string Fence_CountElements							= "ctElem";
		public const string FenceLenUserTyped							= "userT";
		public const string FenceBoardUserTyped							= "brdUserT";
		public const string FencePresentType                               = "fe_prsntType";
		public const string FenceCondType									= "fe_condType";
		public const string FenceElementSize                                = "fe_elmntSize";
		public const string FenceStandType                                  = "fe_standType";
		public const string FenceDrawingMethod                             = "fe_drawMethod";
        public const string Fence_IsIntermediateElementOn               = "fe_isIntermediateElementOn";
        /// <summary>
        /// Mark types for each fence part kept under separate keys.
        /// </summary>
        public const string FenceMarkType                                   = "feMarkT";
        public const string FenceHandRailMarkType                           = "hrMarkT";
        public const string FenceStandMarkType                              = "stMarkT";
        public const string FenceIntermediateElementMarkType                = "ieMarkT";
        public const string FenceBoardMarkType                              = "brdMarkT";
		public const string FenceDescription                                = "feDescr";
		public const string FenceDesignation								= "feDesign";
		public const string FenceMassAllObjs								= "fe_MassAll";
		public const string FenceMass										= "fe_Mass";
		public const string FenceInSpec										= "fenceInSpec";
		public const string FenceSyncProp									= "_fenceSyncProp";
		//Специфические свойства объекта - соединения на высокопрочных болтах
		public const string BoltedConnectionSyncProp							= "_boltedConSyncProp";
		/// <summary>
		/// BoltedConnectionSyncProp and BoltedConnectionInSpec match the pattern of the other sync
		/// and in-spec keys.
		/// </summary>
		public const string BoltedConnectionInSpec							= "boltedConInSpec";

        /// <summary>
        /// Counts of nuts, washers and bolts in a connection.
        /// </summary>
        public const string NutsArrCount                                     = "NutsArrCount";
        public const string WashersArrCount                                  = "WashersArrCount";
        public const string BoltsCount                                       = "BoltsCount";

        /// <summary>
        /// Hole diameter and pack thickness of a bolted connection.
        /// </summary>
        public const string BcHoleDiameter                 = "bcHoleDiameter";
        public const string BcPackThickness                = "bcPackThickness";

        /// <summary>
        /// The bolt, nut and washer keys below all end with an underscore.
        /// </summary>
        public const string BcBoltStandard                 = "Standard_Bolt_";
        public const string BcBoltName                     = "Name_Bolt_";
        public const string BcBoltSize                     = "Size_Bolt_";
        public const string BcBoltMass                     = "Mass_Bolt_";
        public const string BcBoltHeadHeight               = "HeadHeight_Bolt_";
        public const string BcBoltDiameter                 = "Diameter_Bolt_";
        public const string BcBoltLength                   = "Length_Bolt_";
        public const string BcBoltSubTypeId                   = "SubType_Bolt_";
        public const string BcBoltPartPosition                = "PartPos_Bolt_";

        public const string BcNutStandard                  = "Standard_Nut_";
        public const string BcNutName                      = "Name_Nut_";
        public const string BcNutSize                      = "Size_Nut_";
        public const string BcNutMass                      = "Mass_Nut_";
        public const string BcNutHeight                    = "Height_Nut_";
        public const string BcNutUpperCount                = "UpperCount_Nut_";
        public const string BcNutLowerCount                = "LowerCount_Nut_";
        public const string BcNutSubTypeId                  = "SubType_Nut_";
        public const string BcNutPartPosition               = "PartPos_Nut_";

        public const string BcWasherStandard               = "Standard_Washer_";
        public const string BcWasherName                   = "Name_Washer_";
        public const string BcWasherHeight                 = "Height_Washer_";
        public const string BcWasherMass                   = "Mass_Washer_";
        public const string BcWasherOuterDiam              = "OuterDiam_Washer_";
        public const string BcWasherUpperCount             = "UpperCount_Washer_";
        public const string BcWasherLowerCount             = "LowerCount_Washer_";
        public const string BcWasherSubTypeId               = "SubType_Washer_";
        public const string BcWasherPartPosition            = "PartPos_Washer_";



		//Свойства сечений, в которых хранятся изделия
		public const string SecWidth										= "secWidth";
		public const string SecHight										= "secHight";
		public const string SecDepthPlus									= "secDepthP";
		public const string SecDepthMinus									= "secDepthM";
		public const string SecName											= "secName";
		public const string SecDirProjType									= "secDirProjTyp";
		public const string SecHightTop                                     = "secH_Top";
        public const string SecHightBtm                                     = "secH_Btm";

		public const string SecType											= "secPresentType";

		public const string ViewCubeType									= "cubeType";

		//Специфические свойства объекта - пластина
		public const string PlateStdStandard                                         = "plateStdStandard";
		/// <summary>
		/// Plate keys; PlateMass and PlateMass1Obj are two separate values, total and per single
		/// object.
		/// </summary>
		public const string PlateMStandard									= "plateMStandard";
		public const string PlateMaterial									= "plateMaterial";
		public const string PlateLength										= "plateLength";
		public const string PlateWidth										= "plateWidth";
		public const string PlateThickness									= "plateThickness";
		public const string PlateMarkNoteThickness							= "plateMarkNoteThickness";
		public const string PlateMarkNotePosition							= "plateMarkNotePosition";
		public const string PlateMass										= "plateMass";
		public const string PlateMass1Obj                                   = "plateMass1Obj";
		public const string PlateArea										= "plateArea";
		public const string PlateDensity									= "plateDensity";
		public const string PlateInSpec										= "plateInSpec";
		public const string PlateView										= "plateView";
		public const string PlateCntType									= "plateCntTyp";
		public const string PlateTypeDim                                    = "plateTypeDim";
		public const string PlateDesignation								= "plateDesignation";
		public const string PlateName										= "plateName";
		public const string PlateMarkNoteType								= "plateMarkNoteType";
		public const string PlateMarkContentType							= "plateMarkContentType";

		/// <summary>
		/// PlateSyncProp follows the "_xxxSyncProp" pattern used by the other sync keys.
		/// </summary>
		public const string PlateSyncProp									= "_plateSyncProp";

		/// <summary>
		/// Short plate keys: standard-part uid, contour geometry, script list number and curve
		/// radius.
		/// </summary>
		public const string PlateUidStdPart		= "stduid";
		public const string PlateContoursGeom	= "geom";
		public const string PlateScriptListNum	= "sclnum";
		public const string PlateCurvedRadius	= "rad";

		public const string PlateDes			= "plDes";

		/// <summary>
		/// Plate display and sync flags.
		/// </summary>
		public const string ShowPlatePfx		= "showPlPfx";
		public const string PlateSynchPos		= "syncPos";
		public const string PlateUnitsMeasure	= "unitsMeas";

		public const string PlateAccountAsType	= "accountAsType";
		public const string PlateGeomLineOnProj	= "lineOnProj";


		//----------------------------
		//свойства для внутреннего использования в МС-СТроительстве
		public const string FillType				= "fillType";
		/// <summary>
		/// Fill keys: fill type, gradient type, two gradient colours and background colour.
		/// </summary>
		public const string TypeGradientFill		= "typeGradientFill";
		public const string GradientColor1			= "color1";
		public const string GradientColor2			= "color2";
		public const string BackColor				= "backClr";

		//----------------------------

		public const string ElementSyncProp									= "_elementSyncProp";


		// индексация групп изделий, заводимых на шарнирное удаление в метафайле
		public const string JsD_NextIndex					= "NextIndex";
		/// <summary>
		/// Indexing keys: the next index, the free indices and the used ones.
		/// </summary>
		public const string JsD_FreeIndices					= "FreeIndices";
		public const string JsD_UsedIndices					= "UsedIndices";

		/// <summary>
		/// Joint keys for index, designation, total mass, count and single joint mass.
		/// </summary>
		public const string JointIndex						= "JointIndex";
		public const string JointDes						= "JointDes";
		public const string JointMass						= "JointMass";
		public const string JointCount						= "JointCount";
		public const string OneJointMass					= "OneJointMass";


		//Эти свойства устанавливаются в метагруппу расчета стоимости
		public const string JsD_strNextDes					= "strNextDes";
		/// <summary>
		/// String forms of the next designation, free indices and used designations.
		/// </summary>
		public const string JsD_strFreeIndices				= "strFreeIndices";
		public const string JsD_strUsedDes					= "strUsedDes";

		/// <summary>
		/// Joint mark and text note keys; TextNoteShowScale shares the value "showScale" with
		/// PVShowScale.
		/// </summary>
		public const string JointTypeBreaks                 = "typeBreaks";
		public const string JointMarkType                   = "markType";
		public const string JointMarkSize                   = "markSize";
		public const string JointNote                       = "note";
		public const string JointMarkTextSize               = "markTSize";
		public const string TextNoteShowPos                 = "showPos";
		public const string TextNoteShowScale               = "showScale";
		public const string TextNoteShowDimType             = "showDimType";
		public const string TextNoteShowMaterial            = "showMaterial";
		public const string TextNoteUpperSize               = "upperSize";
		public const string TextNoteLowerSize               = "lowerSize";
		public const string TextNoteSysParams               = "sysParams";
		public const string TextNoteStyle                   = "style";
		public const string TextNoteScaleType				= "sType";
		public const string TextNoteUpperText				= "UpText";
		public const string TextNoteLowerText				= "lowerText";

		public const string TextNoteMarkPosType				= "markPosType";


		//Команды расчета длин, ...
		public const string CmdColumn          		= "stColumn";
		public const string CmdBeam            		= "stBeam";
		public const string CmdGetLengthFromObjects = "stGetLength";
		/// <summary>
		/// PlatePosPfxRus and the three prefixes below are literal text, not keys.
		/// </summary>
		public const string PlatePosPfxRus			= "Пл";

		//свойства имен для видов различных групп
		public const string  FencePosPfxRus			= "Ог";
		public const string  PilePosPfxRus			= "Св";
		public const string  AsmOccPosPfxRus		= "С";

		//-----------------------------
		//МС-Строительство
		//Параметры для синхронизации с л.о.
		public const string ObjectInfoName						= "infoName";

		//Типы гнутых профилей
		public const string BentProfile_PGS						= "PGS";
		/// <summary>
		/// Bent-profile names are values matched as text, so their spelling, spaces and hyphens
		/// must stay exact.
		/// </summary>
		public const string BentProfile_PGS_Sigma				= "PGS Sigma";
		public const string BentProfile_PP						= "PP";
		public const string BentProfile_PS						= "PS";
		public const string BentProfile_PSH						= "PSH";
		public const string BentProfile_PSH_40					= "PSH 40";
		public const string BentProfile_PZ_105					= "PZ-105";
		public const string BentProfile_PZ_H					= "PZ-H";
		public const string BentProfile_UnEqualAngle			= "Unequal angle";
		public const string BentProfile_EqualAngle				= "Equal angle";

		// Гнутые профили по ПНСТ 303-2017 
		public const string BentProfile_PN							= "PN-SP-2001";
		/// <summary>
		/// Bent profiles of the newer series, matched as text like the ones above.
		/// </summary>
		public const string BentProfile_PN_28						= "PN28-SP-2001";
		public const string BentProfile_PP_SP						= "PP-SP-2001";
		public const string BentProfile_PS_SP						= "PS-SP-2001";
		public const string BentProfile_PU							= "PU-SP-2001";

		//-----------------------------
		//Параметры для расчета длин арматурных стержней
		//Параметры для расчета длин РС
		public const string	RfParamObjSpecIns		= "rfSpecIns";
		/// <summary>
		/// Rf parameter keys for specification insertion, position, quantity and the length
		/// command.
		/// </summary>
		public const string	RfParamObjPosition		= "rfPosition";
		public const string	RfParamObjQuantity		= "Quantity";
		public const string	RfCmdGetLengthFromObjects = "rfGetLength";
		//-----------------------------



		//-----------------------------
		//Общие параметры объектов принадлежащих метафайлу РС

		//Идентификаторы типов узлов соответствующих спецификациям
		public const string	RfSpecificationNode			= "rf_specification";
		/// <summary>
		/// Node type ids for specifications and lists.
		/// </summary>
		public const string	RfElsSpecNode				= "rf_els_spec";
		public const string	RfGroupSpecNode				= "rf_group_spec";
		public const string	RfGroupSpecForm8Node		= "rf_group_spec_f8";
		public const string RfSleelLstNode				= "rf_steel_list";
		public const string RfDetsLstNode				= "rf_details_list";

		//Имя атрибута проекта, у него значение - тип объекта
		//возможные значения определены в RF_BriefObjectType
		public const string RfObjTypeAttr				= "rfObjType";
		/// <summary>
		/// Rf sub-type id key, stored next to RfObjTypeAttr.
		/// </summary>
		public const string RfSubTypeId					= "rfSubTypeId";

		/// <summary>
		/// Keys for the meta-class id, insertion counter and use-in-specification flag.
		/// </summary>
		public const string RfMetaClassIdAttr			= "rfMetaClassId"; //Идентификатор класса метаобъекта
		public const string RfInsCounterAttr			= "rfInsCounter";
		public const string RfUseInSpecification		= "rfUseInSpec";

		//Имя атрибута объекта проектирования,
		//тк. строку атрибутов проекции можно назначить только владельцу
		public const string RfMetaObjects				= "rfmetaobjs";
		/// <summary>
		/// RfObjects is the object counterpart of RfMetaObjects.
		/// </summary>
		public const string RfObjects					= "rfobjs";

		//Свойство, через которое размещаемые н.о. грид и фрейм цепляются к группе
		public const string RfBoundObjects				= "BoundRfObjs";
		/// <summary>
		/// RfBoundGroupObjects is the group-level counterpart of RfBoundObjects.
		/// </summary>
		public const string RfBoundGroupObjects			= "BoundRfGroupObjs";

		//Эти свойства устанавливаются как в метаобъекты, так и в объекты
		//Имена константам дадим совпадающими с именами камерных свойств #CAM3D#
		//------------------------------------------------------------------------------
		//Для meta- объектов эти свойства дублируют параметрические свойства л.о. по-умолчанию
		//Параметрические свойства л.о. должны иметь такие же имена и синхронизированы со значениями
		//свойств а также у meta- объектов есть параметрические свойства с именами как у соответсвующих л.о.
		public const string RfObject					= "rfobj";
		/// <summary>
		/// RfMetaObject names the meta-object counterpart of RfObject.
		/// </summary>
		public const string RfMetaObject				= "rfmetaobject";

		//Имя атрибута сборки, у него значение - тип
		//возможные значения:
		// 1 - Объект без особенностей
		// 2 - Хомут
		// 3 - Перегиб отрезка
		public const string RfAsmTypeAttr				= "rfAsmType";

		//------------------------------------------------------------------------------
		//Специфические свойства объектов РС - объекты
		public const string RfAsmPos					= "rfAsmPos";
		/// <summary>
		/// RfPartsCount here and RfPartCount further down hold the same value "rfPrtCount", so both
		/// names address one key.
		/// </summary>
		public const string RfPartsCount				= "rfPrtCount";
		public const string RfBarStandard				= "barStandard";
		public const string RfBarClass					= "barClass";
		public const string RfBarDiameter				= "barDiameter";
		public const string RfMass						= "rfMass";

		//Рассчитаная длина
		public const string RfBarLength					= "rfBarLng";
		//Несвязанная с ней длина выводимая в спецификацию.
		public const string RfBarStrLength				= "rfBarStrLength";
		//"Длина выводимая в спецификацию"
		public const string RfSpecLength				= "rfSpecLng";

		/// <summary>
		/// Mass values: calculated mass, mass per unit and part mass.
		/// </summary>
		public const string RfCalcMass					= "rfCalcMass";
		public const string RfMassPerUnit				= "rfMassPerUnit";
		public const string RfPartMass					= "rfPartMass";
		public const string RfProtectiveLayer			= "rfProtLayer";
		public const string RfProtLayerFromCenter		= "rfProtLayerFromC";
		public const string RfStrBendRadius				= "rfStrBendRadius";
		public const string RfDispatchLength			= "rfDispLng";
		public const string RfBypassLength				= "rfBypassLng";
		public const string RfStrLengthCoefficient		= "rfStrLngCoeff";

		/// <summary>
		/// Bypass use and type keys.
		/// </summary>
		public const string RfUseBypass					= "rfUseBypass";
		public const string RfBypassType				= "rfBpsType";

		/// <summary>
		/// Anchor keys in left/right pairs for overhang, bend angle, length and radius.
		/// </summary>
		public const string RfAnkerOverhangLeft			= "rfAnkLeftOver";
		public const string RfAnkerOverhangRight		= "rfAnkRightOver";
		public const string RfAnkerLeftBendAngle		= "rfAnkLeftBA";
		public const string RfAnkerRightBendAngle		= "rfAnkRightBA";
		public const string RfAnkerLeftLength			= "rfAnkLeftLng";
		public const string RfAnkerRightLength			= "rfAnkRightLng";
		public const string RfAnkerLeftRadius			= "rfAnkLeftRad";
		public const string RfAnkerRightRadius			= "rfAnkRightRad";
		/// <summary>
		/// Keys holding values and geometry kept for sync.
		/// </summary>
		public const string RfLengthToSync				= "rfLngToSync";
		public const string RfGeomToSync				= "rfGeomToSync";
		public const string RfUseSyncGeom				= "rfUseSyncGeom";
		public const string RfKnotsToSync				= "rfKnotsToSync";
		public const string RfSyncDistrib				= "rfSyncDistrib";
		public const string RfDistribGeomToSync			= "rfDistrGeomToSync";

		public const string RfVecOffset					= "rfVecOffset";

		//Специфические свойства объектов РС - параметры
		public const string RfBarOverhang				= "rfBarOverh";
		public const string RfLeftOverhang				= "rfLOverh";
		public const string RfRightOverhang				= "rfROverh";
		public const string RfStepLength				= "rfStepLng";
		public const string RfElementsCount				= "rfElsCount";
		public const string RfVerticalDisplacement		= "rfVertDispl";
		public const string RfAdditionStep				= "rfAddStep";
		public const string RfRangesCount				= "rfRangesCount";
		public const string RfStartOffset				= "rfStartOffset";
		public const string RfEndOffset					= "rfEndOffset";

		/// <summary>
		/// RfCalcMode key.
		/// </summary>
		public const string RfCalcMode					= "rfCalcMode";

		public const string RfPartCount					= "rfPrtCount";
		public const string RfPartAmount				= "rfPrtAmount";
		
		public const string RfObjsCount					= "rfObjsCount";

		//свойства групп РС

		public const string RfDenomination				= "rfDenomin";	//Диаметр
		
		/// <summary>
		/// Group keys; the RfCustom* keys sit next to the computed values they name.
		/// </summary>
		public const string RfDesignation				= "rfDesignation";
		public const string RfDBAmount					= "rfDbAmount";
		public const string RfCustomName				= "rfCustName";
		public const string RfCustomLength				= "rfCustLength";
		public const string RfCustomDesignation			= "rfCustDesign";
		public const string RfCustomMark				= "rfCustMark";
		public const string RfSpecTypeID				= "rfSpecID";
		public const string RfMark						= "rfMark";
		public const string RfProjection				= "rfProjection";
		public const string RfMarkType					= "rfMarkType";
		public const string RfMarkValue					= "rfMarkValue";
		public const string RfSecondMarkValue			= "rfSecMarkValue";


		//свойства сетки РС
		public const int RfGridVertDistrIdx				= 0;
		public const int RfGridHorDistrIdx				= 1;

		/// <summary>
		/// Grid standard, type stored both as text and as a number, and sizes in X and Y.
		/// </summary>
		public const string RfGridStandard				= "gridStandard";
		public const string RfGridTypeStr				= "gridTypeStr";
		public const string RfGridTypeInt				= "gridTypeInt";
		public const string RfGridSizeX					= "gridSizeX";
		public const string RfGridSizeY					= "gridSizeY";

		public const string RfCutBarsMap				= "cutBarsMap";	// trimmed rf bars

		public const string RfUseCutInSpecification		= "useCutInSpec";

		//свойства стигмы РС
		public const string RfDensity					= "density";
		public const string RfStdSizes					= "rfSizes";
		public const string RfThickness					= "rfThickness";
		public const string RfWidth						= "rfWidth";
		public const string RfLength					= "rfLength";

		/// <summary>
		/// Standard and material keys for Rf objects.
		/// </summary>
		public const string RfStandard					= "rfStandard";
		public const string RfMaterial					= "rfMaterial";

		public const string RfStandardSize				= "rfStdSize";

		/// <summary>
		/// Area and volume keys of an Rf object.
		/// </summary>
		public const string RfObjArea					= "rfObjArea";
		public const string RfObjVolume					= "rfObjVolume";


		/// <summary>
		/// Alignment and first mark string keys.
		/// </summary>
		public const string RfAligment					= "rfAligment";
		public const string RfMarkStr1					= "rfMarkStr1";

		//Эти свойства устанавливаются в данные итогов file, group, global
		public const string RfStrengthClass				= "rfStrenClass";
		public const string RfWorkability				= "rfWorkability";
		public const string RfFrostResistant			= "rfFrostResistant";
		public const string RfWaterResistant			= "rfWaterResistant";
		
		//-----------------------------

		//Св-во сетки, задающее метод вырезания н.о. спец. контура
		public const string CutModeProperty				= "CutMode";


		// Классы объектов в create и в db одинаковые. IDшники db тоже захардкодены.
		public const int RfMetaObjectClassID			= 0;
		/// <summary>
		/// The remaining meta class ids continue the sequence up to 5.
		/// </summary>
		public const int RfMetaBarClassID				= 1;
		public const int RfMetaGridClassID				= 2;
		public const int RfMetaAreaClassID				= 3;
		public const int RfMetaParametricClassID		= 4;
		public const int RfMetaMaterialClassID			= 5;

		/// <summary>
		/// Rf instance class GUIDs, each parsed into a Guid field below.
		/// </summary>
		public const string RfBarInstanceStrClassTypeID				= "{002F954E-2040-4161-A272-C04F02FF9D51}";
		public const string RfDistributionInstanceStrClassTypeID	= "{61134F6B-330F-49C5-813A-59DBB914D49B}";
		public const string RfGridInstanceStrClassTypeID			= "{8EA8CEEE-C3C1-4A67-8E8E-490104E91984}";
		public const string RfAreaInstanceStrClassTypeID			= "{24F13C15-39ED-451D-8E5C-28943A002B56}";
		public const string RfContourInstanceStrClassTypeID			= "{3127AB49-186D-4E4D-9872-6F7AC08EAC6E}";
		public const string RfFrameInstanceStrClassTypeID			= "{3E303B2B-4427-47D5-BC97-322E9F0FB09E}";

		//---------------------------
		private static Pelvira.AplicationServices.CameraData mActiveCameraOverride;

		/// <summary>
		/// GetLookDir reads this camera first and uses it only when its target and eye differ;
		/// until set, it is a default camera value.
		/// </summary>
		internal static Pelvira.AplicationServices.CameraData ActiveCameraOverride
		{
			set { mActiveCameraOverride = value; }
			get { return mActiveCameraOverride; } 
		}

		//постоянные для скорости сравнения в for'ах
		public static Guid KmViewInstClassTypeID					= new Guid(McKM.KmUtil.KmViewInstStrClassTypeID);
		public static Guid KmObjectInstanceClassTypeID				= new Guid(McKM.KmUtil.KmObjectInstanceStrClassTypeID);
		public static Guid KmFenceClassTypeID						= new Guid(McKM.KmUtil.KmFenceStrClassTypeID);
        public static Guid KmPileClassTypeID                        = new Guid(McKM.KmUtil.KmPileStrClassTypeID);
		public static Guid KmAsmOccClassTypeID						= new Guid(McKM.KmUtil.KmAsmOccStrClassTypeID);
		public static Guid Km3dViewCubeClassTypeID					= new Guid(McKM.KmUtil.Km3dViewCubeStrClassTypeID);
		//s1.s5.05.01.КМР - новый класс joint в 2010SP8
		public static Guid KmJointMarkClassTypeID					= new Guid(McKM.KmUtil.KmJointMarkStrClassTypeID);		//в 2010sp7
		//s1.s5.06.01.КМР Добавлены объекты поясняющих надписей
		public static Guid KmOnlyTextNoteClassTypeID				= new Guid(McKM.KmUtil.KmOnlyTextNoteStrClassTypeID); 
		public static Guid KmJointInstanceClassTypeID				= new Guid(McKM.KmUtil.KmJointInstanceStrClassTypeID);	//light проекция
		public static Guid KmJoint3dInstanceClassTypeID				= new Guid(McKM.KmUtil.KmJoint3dInstanceStrClassTypeID); //в 2011 3d проекция
		public static Guid KmPlateClassTypeID						= new Guid(McKM.KmUtil.KmPlateStrClassTypeID);
		public static Guid KmPrjAdapterClassTypeID					= new Guid(McKM.KmUtil.KmPrjAdapterStrClassTypeID);
		public static Guid KmBoltedConnectionClassTypeID			= new Guid(McKM.KmUtil.KmBoltedConnectionStrClassTypeID);

		/// <summary>
		/// Rf class GUIDs parsed in the same way from their string constants.
		/// </summary>
		public static Guid RfBarInstanceClassTypeID					= new Guid(McKM.KmUtil.RfBarInstanceStrClassTypeID);
		public static Guid RfDistributionInstanceClassTypeID		= new Guid(McKM.KmUtil.RfDistributionInstanceStrClassTypeID);
		public static Guid RfGridInstanceClassTypeID				= new Guid(McKM.KmUtil.RfGridInstanceStrClassTypeID);
		public static Guid RfAreaInstanceClassTypeID				= new Guid(McKM.KmUtil.RfAreaInstanceStrClassTypeID);
		public static Guid RfContourInstanceClassTypeID				= new Guid(McKM.KmUtil.RfContourInstanceStrClassTypeID);
		public static Guid RfFrameInstanceClassTypeID				= new Guid(McKM.KmUtil.RfFrameInstanceStrClassTypeID);

		//Точнрсть, с которой считается равенство координат
		public static double dTol								= 0.00001;
		/// <summary>The visibility of a preview of geometry not yet made an object (EntityGeometry.Visibility): faint.</summary>
		public static double NoGeomVisibility = 0.3;
		/// <summary>The ids of the plate commands (KmPlateInstance's m_commandID): those greater than the primitive's creation choose the split point of a closed primitive.</summary>
		public enum MCLDK_CMD_ID
		{
			CREATE_PLATE_PRIMITIVE = 3,
		}
		/// <summary>The application parameter of the standard that an object is given (its own value of the materials' standard, MaterialStore.PID_MATERIAL_STANDARD).</summary>
		public static int IdAssignedStandard = UI.MaterialStore.PID_MATERIAL_STANDARD;
		/// <summary>
		/// Static initialisers run in source order, so dTol above already has its value when Tol is
		/// built from it; moving Tol above dTol would build it with 0.
		/// </summary>
		public static Tolerance Tol								= new Tolerance(dTol, 1.0E-08);
		
		/// <summary>
		/// IdGridEnabled and IdGridStep are plain integer ids passed on as they are.
		/// </summary>
		public static int IdGridEnabled							= 14155;
		public static int IdGridStep							= 14154;

		/// <summary>
		/// FindFreeChar applies this filter to both the Cyrillic and the Latin alphabets, dropping
		/// each listed letter in upper and lower case.
		/// </summary>
		public const string c_filterCharsForJointIns			= "ЁЗЙОЧЦЧЩЪЫЬIO"; //буквы, которые нельзя использовать как обозначения, даже для свободных символов
		/// <summary>
		/// Alphabet caches filled on first call by GetRusChars and GetLatChars and kept for the
		/// life of the process.
		/// </summary>
		private static string s_rusChars;
		private static string s_latChars;

		#region ---auxilliary functions
		public static bool Equ(double dbl1, double dbl2)
		{
			// Two doubles are equal when their absolute difference is strictly below
			// Tol.EqualPoint, the same bound used for point comparisons, so the result does not
			// scale with the size of the numbers.
			double d = Math.Abs(dbl1 - dbl2);
			return (d < Tol.EqualPoint);
		}

		//-----------------------------
		public static bool Equ(Point3d pt1, Point3d pt2)
		{
			// Points and vectors use the platform's IsEqualTo with the shared Tol, so all three
			// Equ overloads agree on one tolerance.
			return (pt1.IsEqualTo(pt2, Tol));
		}

		//-----------------------------
		public static bool Equ(Vector3d v1, Vector3d v2)
		{
			return (v1.IsEqualTo(v2, Tol));
		}

		//===================================================
		public static bool AreProjectsOk_CurAndFromObject(string strObjId)
		{
			// Returns false as soon as a current project named Root exists but is not a KmProject;
			// with no current project this test passes.
			McProject curPrj = McProjectManager.GetProject(McDocumentsManager.GetActiveDoc(), default(McProjectManager.GetPrjType), Root, null);
			if (curPrj != null && KmProject.GetProject(curPrj) == null)
			{
				return (false);
			}

			// An id that parses to null, an object that is not a McDbEntity, or one with no
			// project node all end in true, because only a found project node can show a mismatch.
			McObjectId objId = McObjectId.Parse(strObjId);
			if (!objId.IsNull)
			{
				McDbEntity dbEntity = objId.GetObjectOfType<McDbEntity>();
				if (dbEntity != null)
				{
					McObjNode objNode = dbEntity.ProjectNode;
					if (objNode != null)
					{
						// A project node with no parent insertion node, or an insertion node with
						// no project, makes the object's project unknown, and the answer is false.
						McInsertionNode insNode = objNode.Parent;
						if (insNode == null)
						{
							return (false);
						}
						McProject projHost = insNode.Project;
						if (projHost == null)
						{
							return (false);
						}
						// A host project other than the current one is accepted only when it is
						// itself a KmProject; the current project itself is always accepted.
						if (curPrj != null && curPrj.ID != projHost.ID && KmProject.GetProject(projHost) == null)
						{
							return (false);
						}
					}
				}
			}
			return (true);
		}

		//==============================================
		public static bool AddReactor(McObjectId idFrom, McObjectId idTo, bool updateSenderRightNow = false)
		{
			try
			{
				// Registers idTo as a reactor of the entity behind idFrom; GetAssocHostView later
				// finds views through that reactor list. False means the source was missing, was
				// not a db entity, or the call threw.
				McObject mObj4Sync = idFrom.GetObject();

				if (mObj4Sync == null)
				{
					return (false);
				}

				McDbEntity mObj4SyncDb = mObj4Sync.Cast<McDbEntity>();
				if (mObj4SyncDb == null)
				{
					return (false);
				}

				mObj4SyncDb.AddReactor(idTo, updateSenderRightNow);

				return (true);
			}
			catch
			{
			}

			return (false);
		}

		//==============================================
		public static bool RemoveReactor(McObjectId idFrom, McObjectId idTo, bool updateSenderRightNow = false)
		{
			try
			{
				McObject mObj4Sync = idFrom.GetObject();

				// Removal counts as done when the source cannot be reached or is not a db entity;
				// only an exception gives false.
				if (mObj4Sync == null)
				{
					return (true);	//Раз мы не можем до него добраться, то ссылку удалять не надо
				}

				McDbEntity mObj4SyncDb = mObj4Sync.Cast<McDbEntity>();
				if (mObj4SyncDb == null)
				{
					return (true);
				}

				mObj4SyncDb.RemoveReactor(idTo, updateSenderRightNow);

				return (true);
			}
			catch
			{
			}

			return (false);
		}

		//==============================================
		public static Dictionary<string, object> getPropsSet(McProperties props)
		{
			try
			{
				// Returns null for null properties or an empty name list, so callers must tell "no
				// properties" apart from an empty dictionary only through null.
				if (props == null)
				{
					return (null);
				}

				List<string> listOfPropNames = props.GetNames();
				if (listOfPropNames == null || listOfPropNames.Count == 0)
				{
					return (null);
				}

				Dictionary<string, object> propsSet = new Dictionary<string, object>();
				foreach (string curPropName in listOfPropNames)
				{
					// A name listed twice is read only once.
					if (!propsSet.ContainsKey(curPropName))
					{
						// Guid.Empty is passed as the default, and any Guid-typed result, whether
						// that default or a stored Guid value, is left out, as are null values.
						object val = props.GetValueEx(curPropName, Guid.Empty);
						if (val != null && val.GetType() != typeof(Guid))
						{
							propsSet.Add(curPropName, val);
						}
					}
				}
				return (propsSet);
			}
			catch
			{
			}

			return (null);
		}

		//==============================================
		public static double getPixelSizeAtPoint(McObjectId docId, Point3d pt)
		{
			double fSizePerPixel = 1.0;
			try
			{
				McDocument doc = null;
				// A null document id means the active document; a missing document or any
				// exception leaves the result at 1.0.
				if (docId.IsNull)
				{
					doc = McDocumentsManager.GetActiveDoc();
				}
				else
				{
					doc = docId.GetObject() as McDocument;
				}
				if (doc != null)
				{
					NativeView nativeView = doc.ActiveView;
					fSizePerPixel = nativeView.GetPixelSize(pt);
				}
			}
			catch
			{
				fSizePerPixel = 1.0;
			}
			return (fSizePerPixel);
		}

		public static void OnPlace_processArg(Pelvira.DatabaseServices.InputEventArgs args, out Point3d pt, out McGeomParam linkPrm, bool bNeed3dLink, KmGroup group = null)
		{
			// Decides the point and link parameter for a placement pick. A view, or a KM object
			// whose 3D-ness differs from bNeed3dLink, rejects the pick. A KM object otherwise
			// snaps the point to its nearer end when the associative-axis command is on. Any other
			// entity keeps its parameter only if it maps back onto the picked point.
			McEntity entSnapedObj = args.SnapedObjectId.GetObject() as McEntity;
			KmObjectInstance kmSnapedObj = entSnapedObj as KmObjectInstance;
			KmViewInstance kmSnapedView = entSnapedObj as KmViewInstance;

			//Первоначально в качестве рабочих координат берем поданные засечкой
			pt = args.Point;
			linkPrm = args.GeomParam;

			//В таком случае мы даже не должны пытаться засечь объект
			if (kmSnapedView != null || (kmSnapedObj != null && (kmSnapedObj.Is3d != bNeed3dLink)))
			{
				// The link is cleared, the unsnapped point is used and Accept is set to false, so
				// the input is refused rather than linked.
				linkPrm.Purge();
				pt = args.RawPoint;
				args.Accept = false;
				return;
			}

			if (kmSnapedObj != null)
			{
				// Outside the associative-axis command the snapped point is kept but no link is
				// made.
				if (!KMCommands.IsAssocBindAxisOfProfileCommand)
				{
					linkPrm.Purge();
					return;
				}


				//Если позиционирование на объект, то должен быть КМОбъект
				//При снаппинге у профиля есть только управляющие точки, т.е. точки привязки
				if (group != null && !group.Equals(kmSnapedObj.HostGroup))
				{
					linkPrm.Purge();

					pt = args.RawPoint;
					return;
				}

				Point3d start = kmSnapedObj.GetStart();
				Point3d end = kmSnapedObj.GetEnd();

				// Chooses the nearer end. Example: start (0,0,0), end (10,0,0), pick (3,1,0):
				// distances about 3.16 and 7.07, so the point becomes the start.
				if (start.DistanceTo(pt) < end.DistanceTo(pt))
					pt = start;
				else
					pt = end;

				// If the end differs from the snapped point, the parameter is taken again from the
				// object at that end so point and link agree.
				if (!Equ(pt, args.Point))
				{
					//засечка не в точку, а где-то рядом. Уточняем параметры привязки
					linkPrm = kmSnapedObj.OnGetParamAtPoint(pt);
				}
			}
			else if (entSnapedObj != null)
			{
				if (!KMCommands.IsAssocBindAxisOfProfileCommand)
				{
					linkPrm.Purge();
					return;
				}


				//преобразуем параметр в точку
				Point3d pt2 = Point3d.Origin;
				// For other entities the parameter is turned back into a point; if it does not
				// land on the snapped point within Tol, the link is dropped.
				linkPrm.CalculatePoint(ref pt2);

				if (!Equ(pt2, args.Point))
				{
					//засечка не в точку, а где-то рядом. Сбрасываем параметры привязки как неправильные
					linkPrm.Purge();
				}
			}
		}

		//---------------------------------------------
		// в idViewToSkip может прийти нуль, или id вида, в котором нет требующего назначения свойства
		public static McObjectId GetAssocHostView(McObjectId idLokupBy, McObjectId idViewToSkip)
		{
			try
			{
				if(idLokupBy.IsNull)
				{
					return(McObjectId.Null);
				}

				McObjectId idLookup = idLokupBy;
				if(idLokupBy.IsSubEntity)		//Для Base'a с сабовскими ID не работает
				{								//преведем к базовому
					idLookup = idLokupBy.ParentId;
				}

				McEntity zLookupEnt = idLookup.GetObjectOfType<McEntity>();
				if(zLookupEnt == null || zLookupEnt.DbEntity == null)
				{
					return(McObjectId.Null);
				}

				//Провеярем: сам лукап-объект есть KmViewInstance
				KmViewInstance viewInst = null;
				// A KM object that knows its host view answers directly; otherwise the views are
				// searched among the entity's reactors.
				IKmGenericObjInst gKmObj = zLookupEnt as IKmGenericObjInst;
				if (gKmObj != null)
				{
					viewInst = gKmObj.HostViewInst;
				}
				if(viewInst != null)
				{
					return(viewInst.ID);
				}

				List<McObjectId> suitableViews = new List<McObjectId>();
				// Only reactors whose entity is a KmViewInstance count; idViewToSkip and repeated
				// ids are passed over.
				foreach (McObjectId reactorId in zLookupEnt.DbEntity.GetReactors())
				{
					McObject reactorObj = reactorId.GetObject();
					if (reactorObj == null)
					{
						continue;
					}

					McDbEntity reactorEnt = reactorObj.Cast<McDbEntity>();
					if (reactorEnt == null)
					{
						continue;
					}

					viewInst = reactorEnt.Entity as KmViewInstance;
					if (null == viewInst)
					{
						continue;
					}

					if (reactorId.Equals(idViewToSkip))
					{
						continue;
					}

					if (suitableViews.Contains(reactorId))
					{
						continue;
					}

					suitableViews.Add(reactorId);
				}
				// Exactly one remaining view is returned; zero or more than one give
				// McObjectId.Null, as does any exception.
				if(suitableViews.Count > 1)
				{	//Варианты с более чем одним видом снаружи не обработаны
					return(McObjectId.Null);
				}
				else if(suitableViews.Count == 1)
				{
					return(suitableViews[0]);
				}
				else
				{
					return(McObjectId.Null);
				}
			}
			catch
			{
			}

			return(McObjectId.Null);
		}

		//==============================================
		public static string FmtGuid(Guid g)
		{
			// Upper-cases the string form and returns its three characters from index 1. Example:
			// a value whose text starts "abcdef12-" gives "BCD".
			return (g.ToString().ToUpper().Substring(1, 3));
		}

		//-------------------------------
		public static string FmtGuid(McObjectId g)
		{
			return (g.ToString().ToUpper().Substring(1, 3));
		}

		//-------------------------------
		public static bool GetBoolProp(McPrjNode node,
									   string PropName, 
									   bool bDefVal)
		{
			try
			{
				if (node == null)
				{
					return (bDefVal);
				}

				// Only the first object node of the project node, index 0, is read, with all
				// property types searched.
				McObjNode cs = node.GetFirstObjectNode(0);
				if (cs == null)
				{
					return (bDefVal);
				}

				// The stored value is cast to bool; a value of another type makes the cast throw
				// and the default is returned instead. GetDblProp, GetPtProp and GetVecProp below
				// follow the same steps for their types.
				return (bool)(
					cs.GetProperties(McProperties.PropertyType.All)
					.GetValueEx(PropName, bDefVal));
			}
			catch
			{
			}

			return (bDefVal);
		}
		//-------------------------------
		public static double GetDblProp(McPrjNode node, 
										string PropName, 
										double dblDefVal)
		{
			try
			{
				if (node == null)
				{
					return (dblDefVal);
				}

				McObjNode cs = node.GetFirstObjectNode(0);
				if (cs == null)
				{
					return (dblDefVal);
				}

				// A value stored as, for example, an int or a string fails the unboxing cast to
				// double and yields dblDefVal rather than a converted number.
				return (double)(
					cs.GetProperties(McProperties.PropertyType.All)
					.GetValueEx(PropName, dblDefVal));
			}
			catch
			{
			}

			return (dblDefVal);
		}
		//-------------------------------
		public static Point3d GetPtProp(McPrjNode node, 
										string PropName, 
										Point3d ptDefVal)
		{
			try
			{
				if (node == null)
				{
					return (ptDefVal);
				}

				McObjNode cs = node.GetFirstObjectNode(0);
				if (cs == null)
				{
					return (ptDefVal);
				}

				McProperties props = cs.GetProperties(McProperties.PropertyType.All);

				// Point values must be stored as Point3d; anything else falls back to ptDefVal
				// through the catch.
				return (Point3d)props.GetValueEx(PropName, ptDefVal);
			}
			catch
			{
			}

			return (ptDefVal);
		}
		//-------------------------------
		public static Vector3d GetVecProp(McPrjNode node, 
										  string PropName, 
										  Vector3d vecDefVal)
		{
			try
			{
				if (node == null)
				{
					return (vecDefVal);
				}

				McObjNode cs = node.GetFirstObjectNode(0);
				if (cs == null)
				{
					return (vecDefVal);
				}

				// Vectors follow the same rule: a stored Vector3d or the default.
				return (Vector3d)(
					cs.GetProperties(McProperties.PropertyType.All)
					.GetValueEx(PropName, vecDefVal));
			}
			catch
			{
			}

			return (vecDefVal);
		}

		//-------------------------------
		public static string HoledAreaToString_xy(Polyline3d extPoly_xy, List<Polyline3d> intPolyArr_xy)
		{
			StringBuilder strB = new StringBuilder();

			// The outer loop comes first, then each hole preceded by '~'. Example: a square with
			// one hole gives "4:(...)1~4:(...)1".
			strB.Append(PolylineToString_xy(extPoly_xy));
			//строкой - внешний
			if (intPolyArr_xy.Count > 0)
			{
				foreach (Polyline3d intPoly in intPolyArr_xy)
				{
					strB.Append("~");
					strB.Append(PolylineToString_xy(intPoly));
				}//разделитель ~
			}

			return (strB.ToString());
		}
		//-------------------------------
		public static bool HoledAreaFromString_xy(string str, out LocationLoops loops_xy)
		{
			loops_xy = null;

			//строкой 1 - внешний контур
			if (str == null)
			{
				return (false);
			}

			//разделитель ~
			string[] loopLocations = str.Split('~');
			// Split on a non-null string always gives at least one piece, the outer loop; each
			// further piece is a hole.
			if (loopLocations.Length == 0)
			{
				return (false);
			}
			//остальные контуры - отверстия
			List<Polyline3d> intPolylineArr = null;

			// If the outer loop or any hole fails to parse, the result is false and loops_xy stays
			// null, so a partly readable string yields nothing.
			Polyline3d extPoly = PolylineFromString_xy(loopLocations[0]);
			if (extPoly == null)
			{
				return (false);
			}

			//проверим - есть еще контуры или нет
			int nCountInner = loopLocations.Length - 1;
			if (nCountInner > 0)
			{
				intPolylineArr = new List<Polyline3d>();
				for (int i = 1; i <= nCountInner; i++)
				{
					Polyline3d curPoly = PolylineFromString_xy(loopLocations[i]);
					if (curPoly == null)
					{
						return (false);
					}

					intPolylineArr.Add(curPoly);
				}
				loops_xy = new LocationLoops(extPoly, intPolylineArr);
			}
			else
			{
				loops_xy = new LocationLoops(extPoly);
			}
			
			return (true);
		}

		public static string PolylineDoubleToString(double dbl)
		{
			//для числа 0 делаем равенство сильнее. 0.0001
			if(Equ(dbl, 0))
			{
				// Values within Tol of zero are written as "0", which also maps -0.0 and tiny
				// noise to the same text. Other values use invariant culture so the decimal mark
				// is always '.', since ',' separates the fields.
				return "0";
			}

			return(dbl.ToString(NumberFormatInfo.InvariantInfo));
		}

		//-------------------------------
		public static string PolylineToString_xy(Polyline3d poly_xy)
		{
			StringBuilder strB = new StringBuilder();

			// The text is the vertex count, then ":(" and the vertices as x,y,angle joined by ';',
			// then ")", then 1 or 0 for closed. Example: an open straight polyline from (0,0) to
			// (10,0) becomes "2:(0,0,0;10,0,0)0". Z is not stored.
			int nCountV = poly_xy.Vertices.Count;
			//строкой 1 - сколько координат
			strB.Append(nCountV.ToString());

			if (nCountV > 0)
			{
				strB.Append(":(");
				for (int i = 0; i < nCountV; i++)
				{
					//разделитель ;
					if (i > 0)
					{
						strB.Append(";");
					}

					Pline3dVertex v = poly_xy.Vertices[i];
					strB.Append(KmUtil.PolylineDoubleToString(v.Point.X));//разделитель ,
					strB.Append(",");
					strB.Append(KmUtil.PolylineDoubleToString(v.Point.Y));
					strB.Append(",");

					double dblCurveAng = 0;
					if (v.Bulge != 0)//дуга: угол в градусах
					{
						// The bulge is stored as the arc's included angle in degrees, angle =
						// 4·atan(bulge). Example: bulge 1, a half circle, gives 4·π/4 = π, written
						// as 180.
						dblCurveAng = System.Math.Atan(v.Bulge) * 4;
						dblCurveAng *= 180 / Math.PI;
					}
					strB.Append(KmUtil.PolylineDoubleToString(dblCurveAng));
				}

				//один из разделителей
				strB.Append(")");
			}

			// An empty polyline produces just the count and the flag, with no ':' and no
			// parentheses.
			int nCloss = poly_xy.ClosedLogically ? 1 : 0;
			//строкой bool - замыкание
			strB.Append(nCloss);

			return (strB.ToString());
		}

		//-------------------------------
		public static Polyline3d PolylineFromString_xy(string str)
		{
			if (str == null)
			{
				return (null);
			}

			// Text without ':' returns null; this is also the case for the text an empty polyline
			// is written as.
			int nPos = str.IndexOf(':');
			if (nPos < 0)
			{
				return (null);
			}

			int closed = 1;							//последний символ - признак замкнутости
			string lastSymb = str.Substring(str.Length - 1);
			// The last character is the closed flag; if it is not a digit the polyline is taken as
			// closed. TrimEnd strips all trailing '0' and '1', but the vertex list ends in ')', so
			// only the flag goes.
			if (Char.IsDigit(lastSymb, 0))
			{
				closed = Convert.ToInt32(lastSymb);
				str = str.TrimEnd('0', '1');
			}

			// The count before ':' must equal the number of ';'-separated vertices, and each
			// vertex needs exactly three fields, or null is returned. A non-numeric count or
			// coordinate makes Convert throw, and that exception leaves this method.
			int nCount = Convert.ToInt32(str.Substring(0, nPos));
			if (nCount < 0)
			{
				return (null);
			}

			Polyline3d poly = new Polyline3d();
			if (nCount == 0)
			{
				return (poly);
			}

			string str2 = str.Substring(nPos + 1).Trim(new char[] { '(', ')' });
			string[] verts = str2.Split(';');

			if (verts == null || verts.Length != nCount)
			{
				return (null);
			}
			foreach (string curStr in verts)
			{
				string[] xyz = curStr.Split(',');
				if (xyz == null || xyz.Length != 3)
				{
					return (null);
				}

				Point3d pt = new Point3d();
				pt.X = Convert.ToDouble(xyz[0], NumberFormatInfo.InvariantInfo);
				pt.Y = Convert.ToDouble(xyz[1], NumberFormatInfo.InvariantInfo);
				double ang = Convert.ToDouble(xyz[2], NumberFormatInfo.InvariantInfo);

				double bulge = 0;
				//пересчитаем угол дуги
				if (ang != 0)
				{
					// Inverse of the writer's angle. Example: "10,0,90" gives bulge
					// tan(90·π/180/4) = tan(π/8) ≈ 0.4142, and 180 gives tan(π/4) = 1.
					bulge = System.Math.Tan((ang / 180 * Math.PI) / 4);
				}

				poly.Vertices.AddVertex(pt, bulge);
			}

			poly.SetClosed((closed > 0));

			return (poly);
		}

		//checks if at least one of the ids in the list is associated with modified entity
		//------------------------------------
		public static bool DoesContainModifiedObject(List<McObjectId> ids)
		{
			// Stops at the first modified entity; ids that no longer resolve or are not db
			// entities are skipped.
			foreach (McObjectId curId in ids)
			{
				McObject curObj = curId.GetObject();
				if (curObj != null)
				{
					McDbEntity curDbObj = curObj.Cast<McDbEntity>();
					if (curDbObj != null && curDbObj.IsModified)
					{
						return (true);
					}
				}
			}

			return (false);
		}
		//------------------------------------
		public static bool ObjToDouble(object obj, out double dbl)
		{
			dbl = 0;
			if (obj == null)
			{
				return (false);
			}

			try
			{
				bool res = true;
				string str = obj as string;
				if (str != null)
				{
					// Commas are turned into dots before invariant parsing, so "2,5" reads as 2.5.
					// Other types than string, float, double, int, short and long, such as decimal
					// or bool, give false.
					str = str.Replace(',', '.');
					res = Double.TryParse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out dbl);
				}
				else if (obj is System.Single)
				{
					dbl = (Single)obj;
				}
				else if (obj is System.Double)
				{
					dbl = (Double)obj;
				}
				else if (obj is System.Int32)
				{
					dbl = (Int32)obj;
				}
				else if (obj is System.Int16)
				{
					dbl = (Int16)obj;
				}
				else if (obj is System.Int64)
				{
					dbl = (Int64)obj;
				}
				else
				{
					res = false;
				}

				return (res);
			}
			catch
			{
				McContext.DebugOutputMessage("Crash in KmUtil.ObjToDouble",
										   McContext.DebugMessageTypeEnum.Error);
			}

			return (false);
		}
		//-----------------------------
		public static bool EqualProperties(object val1, object val2)
		{
			// Exactly one null means different and two nulls mean equal.
			if ((val1 == null && val2 != null) || (val1 != null && val2 == null))
			{
				return (false);
			}

			if (val1 == null && val2 == null)
			{
				return (true);
			}


			//Сначала проверим - это обычные значения или таблицы, или еще что-то
			double dbl1 = 0;
			double dbl2 = 0;
			bool bDbl1 = KmUtil.ObjToDouble(val1, out dbl1);
			bool bDbl2 = KmUtil.ObjToDouble(val2, out dbl2);

			// Values are compared as numbers whenever both convert, so the string "2,5" equals the
			// double 2.5 within Tol; if only one converts they differ.
			if (bDbl1 != bDbl2)
			{
				return (false);
			}

			bool bRet = false;
			if (bDbl1)
			{
				bRet = KmUtil.Equ(dbl1, dbl2);
			}
			else
			{
				if (!val1.GetType().Equals(val2.GetType()))
				{
					return (false);
				}

				if (val1 is Point3d)
				{
					// Points count as equal within dTol of distance; all other non-numeric values
					// of the same type fall back to Equals.
					bRet = (((Point3d)val1).DistanceTo((Point3d)val2) <= dTol);
				}
				else
				{
					bRet = val1.Equals(val2);
				}
			}

			return (bRet);
		}

		//-------------------------------------
		//Метод для вычисления массы стд изд на основе данных либо "чистого" либо параметрического изделия
		public static double CalculateMassOfStdPart(McParametricObject stdPart_ro, double lengthOverriding_mm)
		{
			double massOfPart_kg = 0;

			try
			{
				// Returns 0 when the part is null, the overriding length is not positive, the part
				// has no StdItem_Mass value, or anything throws.
				if (stdPart_ro != null && lengthOverriding_mm > 0)
				{
					ExValue tempXValue = stdPart_ro.Public.GetOrDefault(StdItem_Mass);
					if (!tempXValue.IsUndefined)
					{
						massOfPart_kg = tempXValue.AsNumber;

						// The mass per 1000 mm is taken first from a public "mas1" value, then a
						// protected one, and only when both are missing is it derived from
						// StdItem_Mass and StdItem_Length. Example: 50 kg with L = 2000 gives 50 /
						// 2000 · 1000 = 25; an override of 3000 mm then gives 25 · 3000 / 1000 =
						// 75 kg.
						ExValue auxMassDensity = stdPart_ro.Public.GetOrDefault("mas1");
						if (auxMassDensity.IsUndefined)
						{
							auxMassDensity = stdPart_ro.Protected.GetOrDefault("mas1");
							if (auxMassDensity.IsUndefined)
							{
								ExValue beamLength_mm = stdPart_ro.Public.GetOrDefault(StdItem_Length);
								if (!beamLength_mm.IsUndefined && beamLength_mm.AsNumber > 0)
								{
									auxMassDensity.AsNumber = tempXValue.AsNumber / beamLength_mm.AsNumber * 1000;		//массовая плотность кг/1000mm
								}
							}
						}

						// When no density is available the part's own StdItem_Mass is returned
						// unchanged, without scaling to the overriding length.
						if (!auxMassDensity.IsUndefined)
						{
							massOfPart_kg = auxMassDensity.AsNumber * lengthOverriding_mm / 1000;	//пересчитали приход по массе
						}
					}
				}
			}
			catch
			{

			}

			return (massOfPart_kg);
		}

		//----------
		public static void CentrateContour(List<EntityGeometry> geomSet)
		{
			List<BoundBlock> setOfBoundBlocks = new List<BoundBlock>();
			foreach (EntityGeometry curGeom in geomSet)
			{
				setOfBoundBlocks.Add(curGeom.BndBlock);
			}

			// All boxes are merged into one, and every geometry is moved by minus its centre.
			// Example: a merged box centred at (10,5,0) moves everything by (-10,-5,0), so the
			// contour ends up centred on the origin.
			BoundBlock mergedBlock_lcs = BoundBlock.Merge(setOfBoundBlocks.ToArray(), true);

			Matrix3d centralizationMove = (Matrix3d.Displacement(-(mergedBlock_lcs.Center.GetAsVector())));

			foreach (EntityGeometry curGeom in geomSet)
			{
				curGeom.TransformBy(centralizationMove);	//смещенно в центр
			}
		}

		//--------
		public static bool AddDistinctPointToList(List<Point3d> pts, Point3d pt)
		{
			// A linear scan with the shared tolerance, so the list keeps only points farther apart
			// than Tol; the return tells whether the point was added.
			foreach (Point3d curPt in pts)
			{
				if (Equ(curPt, pt))
				{
					return (false);
				}
			}

			pts.Add(pt);
			return (true);
		}
        #endregion

		#region --- debug functions
		//--------
        public static void DbgMsg(string message)
        {
            // Plain debug output; DbgErrMsg and DbgWarnMsg below add a tag and the caller's method
            // name.
            McContext.DebugOutputMessage(message, McContext.DebugMessageTypeEnum.Simple, true);
        }

		//--------
		public static void DbgMsgSeparator()
		{
			McContext.DebugOutputMessage("_IDB_SEPARATOR", McContext.DebugMessageTypeEnum.Simple, true);		//для вывода разделителей в сообщениях
		}

		public static Vector3d GetLookDir(McDbEntity refObj)
		{
			// Looks for the view direction in order: the override camera, the camera of the active
			// view of refObj's document or of the active document, the UCS Z axis when that
			// document has no view, and -Z when there is no document at all.
			Vector3d lookDir = Vector3d.ZAxis.Negate();

			// A camera whose target equals its eye has no direction, so that state is read as no
			// override; any other override takes precedence over the document's view.
			if(!ActiveCameraOverride.Target.Equals(ActiveCameraOverride.Eye))
			{
				return(ActiveCameraOverride.LookDir);
			}
			//камера не загружалась в коде - действуем древними методами.

			McDocument doc = null;
			if(refObj != null)
			{
				doc = refObj.Document;
			}
			if(doc == null)
			{
				doc = McDocumentsManager.GetActiveDoc();
			}

			if(doc != null)
			{
				NativeView nativeView = doc.ActiveView;
				if(nativeView == null)
				{
					lookDir = Vector3d.ZAxis.TransformBy(doc.UCS);
				}
				else
				{
					Pelvira.AplicationServices.CameraData cam = nativeView.Camera;
					lookDir = cam.LookDir;
				}
			}

			return (lookDir);
		}

		//idxTargetStackFrameForCaller - сколько нужно пропустить стэков
		// =0 если вызываем из того же метода что и вывод debug msg
		// =1, если через промежуточный метод
		//Здесь ограничения таковы, что нельзя получить информацию о том 
		//на какой именно линии кода произошел вызов, а можно узнать только
		//название метода откуда был вызван дебаг-меседж.
		private static string GetFormattedCallerMethodName(int idxTargetStackFrameForCaller)
		{
			// Frame 0 of a new StackTrace is this method, hence the +1; with 1 from DbgErrMsg,
			// frame 2 is DbgErrMsg's caller. Example: "Void Draw(Int32)" has its first space at
			// index 4, so it becomes "Void McKM.KmUtil.Draw(Int32) --> " when the reflected type
			// is McKM.KmUtil. Without '(' or a space the text is returned bare, and any failure
			// yields "".
			string callerMethod = "";
			try
			{
				StackTrace strt = new StackTrace();
				if (strt != null)
				{
					StackFrame callerSF = strt.GetFrame(idxTargetStackFrameForCaller + 1);
					if (callerSF != null)
					{
						System.Reflection.MethodBase mBaseClr = callerSF.GetMethod();
						if (mBaseClr != null)
						{
							callerMethod = mBaseClr.ToString();
							if (callerMethod.IndexOf('(') > 0)
							{
								//Вставляем полное имя класса перед именем метода
								int nPos = callerMethod.Substring(0, callerMethod.IndexOf('(')).IndexOf(' ');

								if (nPos > 0)
								{
									string classNameFull = mBaseClr.ReflectedType.FullName + ".";

									callerMethod = callerMethod.Insert(nPos + 1, classNameFull) + " --> "; //и вставляем стрелочку
								}
							}
						}
					}
				}
			}
			catch
			{
				callerMethod = "";
			}

			return (callerMethod);
		}

		//---------
		public static void DbgErrMsg(string message)
		{
			// The 1 skips this method, so the message names whoever called DbgErrMsg.
			string callerMethod = GetFormattedCallerMethodName(1 /*!*/);

			McContext.DebugOutputMessage("[ERR]: " + callerMethod + message, McContext.DebugMessageTypeEnum.Error, true);
		}

		//---------
		public static void DbgWarnMsg(string message)
		{
			string callerMethod = GetFormattedCallerMethodName(1 /*!*/);

			McContext.DebugOutputMessage("[WARN]: " + callerMethod + message, McContext.DebugMessageTypeEnum.Warning, true);
		}
		#endregion

		#region --- registry functions
		public static string RegGetModulePath()
		{
			// The module key is the platform's registry data path with \McKM appended; it is
			// opened under Registry.CurrentUser.
			return(McContext.GetDataPath(McContext.DataPathType.DATA_REG_PATH) + @"\McKM");
		}

		//-------
		public static Microsoft.Win32.RegistryKey RegGetModuleKey(bool bWriteable)
		{
			string key = RegGetModulePath();

			Microsoft.Win32.RegistryKey reg = null;
			try
			{
				reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key, bWriteable);
			}
			catch (Exception)
			{
			}

			// If opening failed or the key is absent it is created; CreateSubKey returns a
			// writable key, so in this branch bWriteable has no effect. If both steps fail, the
			// error is logged and null is returned.
			if (reg == null)
			{
				try
				{
					reg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key);
				}
				catch (System.Exception exc)
				{
					McContext.DebugOutputMessage(exc);
				}
			}

			return (reg);
		}

		//---------
		public static Microsoft.Win32.RegistryKey RegGetSubKey(Microsoft.Win32.RegistryKey keyTop,
																string sSubKey, 
																bool bWriteable)
		{
			if (keyTop == null || sSubKey == null)
			{
				return (null);
			}

			string key = RegGetModulePath();

			Microsoft.Win32.RegistryKey reg = null;
			try
			{
				// Same open-then-create steps as RegGetModuleKey, one level down under keyTop.
				reg = keyTop.OpenSubKey(sSubKey, bWriteable);
			}
			catch (Exception)
			{
			}

			if (reg == null)
			{
				try
				{
					reg = keyTop.CreateSubKey(sSubKey);
				}
				catch (System.Exception exc)
				{
					McContext.DebugOutputMessage(exc);
				}
			}

			return (reg);
		}

		//---------
		public static bool RegPutKeyValue(Microsoft.Win32.RegistryKey key, 
										  string sName, 
										  object value)
		{
			// Null key, name or value gives false without touching the registry; a failed write is
			// logged and also gives false.
			if (key == null || sName == null || value == null)
			{
				return (false);
			}

			try
			{
				key.SetValue(sName, value);
			}
			catch (System.Exception exc)
			{
				McContext.DebugOutputMessage(exc);
				return (false);
			}

			return (true);
		}
		//---------
		public static object RegGetKeyValue(Microsoft.Win32.RegistryKey key, string sName)
		{
			if (key == null || sName == null)
			{
				return (false);
			}

			try
			{
				// GetValue returns null for a missing name, the same result an exception leads to
				// here.
				return (key.GetValue(sName));
			}
			catch (System.Exception exc)
			{
				McContext.DebugOutputMessage(exc);
			}
			return (null);
		}

		//---------
		public static bool RegCloseKey(Microsoft.Win32.RegistryKey key)
		{
			if (key == null)
			{
				return (false);
			}

			try
			{
				// The key handle is released here; callers close inner keys before outer ones.
				key.Close();

				return (true);
			}
			catch (System.Exception exc)
			{
				McContext.DebugOutputMessage(exc);
			}

			return (false);
		}

		//---------
		public static object RegGetValue(string sKeyName, string sValName)
		{
			//Из какого-то значения в основном ключе получим значение реестра
			object val = null;

			// Even a read goes through RegGetModuleKey and RegGetSubKey, which create missing
			// keys, so asking for an unset value leaves empty keys behind. Both keys are closed
			// inner first whether or not a value was found.
			Microsoft.Win32.RegistryKey key = KmUtil.RegGetModuleKey(false);
			if (key != null)
			{
				Microsoft.Win32.RegistryKey key2 = KmUtil.RegGetSubKey(key, sKeyName, false);
				if (key2 != null)
				{
					val = KmUtil.RegGetKeyValue(key2, sValName);

					KmUtil.RegCloseKey(key2);
				}
				KmUtil.RegCloseKey(key);
			}

			return(val);
		}

		//---------
		public static bool RegPutValue(string sKeyName, string sValName, object value)
		{
			Microsoft.Win32.RegistryKey key = KmUtil.RegGetModuleKey(true);
			if (key == null)
			{
				return (false);
			}

			// The result is true whenever the module key opened; whether the subkey opened and the
			// value was written is not reported.
			Microsoft.Win32.RegistryKey key2 = KmUtil.RegGetSubKey(key, sKeyName, true);
			if (key2 != null)
			{
				KmUtil.RegPutKeyValue(key2, sValName, value);

				KmUtil.RegCloseKey(key2);
			}

			KmUtil.RegCloseKey(key);

			return (true);
		}
		#endregion

		internal static void MoveGrip(McEntity Entity, McBaseGrip grip, Vector3d offset)
		{
			// Null arguments or an offset shorter than Tol leave the entity untouched.
			if (Entity == null || grip == null || offset.IsZeroLength(Tol))
			{
				return;
			}

			ICollection<McObjectId> oldOpGroup = null;
			// For an entity with an id, the operation group is narrowed to that entity during the
			// transform and the previous group restored afterwards; an entity with a null id is
			// transformed with the group left as is.
			if (!Entity.ID.IsNull)
			{
				List<McObjectId> idList = new List<McObjectId>();
				{
					idList.Add(Entity.ID);
					oldOpGroup = McObjectManager.GetOperationGroupForModify();
					McObjectManager.SetOperationGroup(idList);
				}
			}
			
			Matrix3d DisplSeg = Matrix3d.Displacement(offset);
			Entity.DbEntity.Transform(DisplSeg);
			
			if (!Entity.ID.IsNull)
			{
				McObjectManager.SetOperationGroup(oldOpGroup);
			}
		}

		//--------------
		internal static List<Point3d> GetCurvePoints(Curve3d curve)
		{
			// Returns the start and end point where the curve has them, then for any curve other
			// than a straight segment 19 evenly spaced interior samples. A line gives two points,
			// a curve without end points only the 19 samples, and a null curve an empty list.
			List<Point3d> pts = new List<Point3d>();

			Point3d pt2 = default;
			Point3d pt3 = default;
			if (curve != null)
			{
				if (curve.HasStartPoint(ref pt2))
				{
					pts.Add(pt2);
				}

				if (curve.HasEndPoint(ref pt3))
				{
					pts.Add(pt3);
				}

				if (!(curve is LineSeg3d))
				{
					// The sample parameter is Lower + 0.05·j·(Upper-Lower) for j = 1..19, so it
					// walks from 5% to 95% of the interval span wherever the interval starts.
					Interval boundedBy = curve.GetInterval();

					double i = boundedBy.Upper - boundedBy.Lower;
					for (int j = 1; j < 20; j++)
					{
						double u = boundedBy.Lower + i * 0.05 * j;

						Point3d pt = curve.EvalPoint(u);
						pts.Add(pt);
					}
				}
			}

			return (pts);
		}

		//--------------
		public static BoundBlock GetOrthoBoundsByKmObjects(List<IKmGenericObjInst> kmObjs, bool bIn_lcs)
		{
			List<EntityGeometry> allGeoms = new List<EntityGeometry>();
			foreach (IKmGenericObjInst curObj in kmObjs)
			{
				// The geometries of all objects are pooled and bounded together, with directions
				// snapped to the world axes by GetOrthoBounds.
				allGeoms.AddRange(KmGenericObjects.GetKmObjectGeoms(curObj, bIn_lcs));
			}

			return (GetOrthoBounds(allGeoms, true));
		}

		//-------------
		public static void AdjustDirectionOfOrthoBounds(BoundBlock bounds_lcs)
		{
			if (bounds_lcs == null || !bounds_lcs.IsValid)
			{
				return;
			}

			// Each slot is fixed on its own: if its direction is not codirectional with its world
			// axis, it takes another direction that is. Example: directions (Y, X, Z) become (X,
			// Y, Z). A slot that no direction matches keeps its own, so a rotated box is
			// unchanged. The originals are read throughout and written back only at the end.
			Vector3d fDir = bounds_lcs.Direction1;
			Vector3d sDir = bounds_lcs.Direction2;
			Vector3d tDir = bounds_lcs.Direction3;

			if (!bounds_lcs.Direction1.IsCodirectionalTo(Vector3d.XAxis, KmUtil.Tol))
			{
				if (bounds_lcs.Direction2.IsCodirectionalTo(Vector3d.XAxis, KmUtil.Tol))
				{
					fDir = bounds_lcs.Direction2;
				}
				else if (bounds_lcs.Direction3.IsCodirectionalTo(Vector3d.XAxis, KmUtil.Tol))
				{
					fDir = bounds_lcs.Direction3;
				}
			}

			if (!bounds_lcs.Direction2.IsCodirectionalTo(Vector3d.YAxis, KmUtil.Tol))
			{
				if (bounds_lcs.Direction1.IsCodirectionalTo(Vector3d.YAxis, KmUtil.Tol))
				{
					sDir = bounds_lcs.Direction1;
				}
				else if (bounds_lcs.Direction3.IsCodirectionalTo(Vector3d.YAxis, KmUtil.Tol))
				{
					sDir = bounds_lcs.Direction3;
				}
			}

			if (!bounds_lcs.Direction3.IsCodirectionalTo(Vector3d.ZAxis, KmUtil.Tol))
			{
				if (bounds_lcs.Direction1.IsCodirectionalTo(Vector3d.ZAxis, KmUtil.Tol))
				{
					tDir = bounds_lcs.Direction1;
				}
				else if (bounds_lcs.Direction2.IsCodirectionalTo(Vector3d.ZAxis, KmUtil.Tol))
				{
					tDir = bounds_lcs.Direction2;
				}
			}

			bounds_lcs.Direction1 = fDir;
			bounds_lcs.Direction2 = sDir;
			bounds_lcs.Direction3 = tDir;
		}

		//----------
		//arrGeoms - уже расчитанные геометрии,
		//не нужно преобразовавать их туда-сюда.
		internal static BoundBlock GetOrthoBounds(List<EntityGeometry> arrGeoms, bool bAdjustDirection = false)
		{
			// BoundBlock(true) is returned as is when arrGeoms is null; otherwise the
			// OrthoBndBlock of every geometry is merged.
			BoundBlock boundblock = new BoundBlock(true);
			if (arrGeoms != null)
			{
				int nCountGeoms = arrGeoms.Count;
				BoundBlock[] arrBoundsBlock = new BoundBlock[nCountGeoms];
				for (int n = 0; n < nCountGeoms; n++)
				{
					arrBoundsBlock[n] = arrGeoms[n].OrthoBndBlock;
				}

				boundblock = BoundBlock.Merge(arrBoundsBlock, true);
			}

			if (bAdjustDirection)
			{
				AdjustDirectionOfOrthoBounds(boundblock);
			}

			return (boundblock);
		}
		//--------------
		internal static String BuildString(List<string> dataForString, string separator = " ")
		{
			// A null list gives an empty string and a null separator falls back to a space.
			// Example: {"A", "B", "C"} with "-" gives "A-B-C".
			if (dataForString == null)
			{
				return string.Empty;
			}

			if (separator == null)
				separator = " ";

			StringBuilder strBuilder = new StringBuilder();
			for (int i = 0; i < dataForString.Count; i++)
			{
				if (i > 0)
				{
					strBuilder.Append(separator);
				}

				strBuilder.Append(dataForString[i]);

			}

			return (strBuilder.ToString());
		}
		#region --- AHTUNG! threadsafe/nontsafe
		//---------
		public static List<Km3dViewCube> GetAllViewCubesInDoc(McDocument doc = null)
		{
			// With no document given, the active one is searched; only objects of type
			// Km3dViewCube are collected, and ids that no longer resolve are skipped.
			if (doc == null)
			{
				doc = McDocument.ActiveDocument;
			}

			List<Km3dViewCube> cubeSet = new List<Km3dViewCube>();

			ObjectFilter prFilter = new ObjectFilter();

			prFilter.AddDoc(doc);
			prFilter.AddType(typeof(Km3dViewCube));

			McObjectId[] objIds = prFilter.GetObjects().ToArray();

			foreach (McObjectId curId in objIds)
			{
				Km3dViewCube curView = curId.GetObjectOfType<Km3dViewCube>();
				if (curView != null)
				{
					cubeSet.Add(curView);
				}
			}

			return (cubeSet);
		}

		//---------
		//Находит минимальный свободный номер позиции, начиная с 1
		internal static int FindMinFreePosNumber(List<int> existingPosNumbers)
		{
			// A null or empty list gives 1, the lowest position number.
			if (existingPosNumbers == null || existingPosNumbers.Count == 0)
			{
				return 1;
			}

			int pos = 1;

			// The caller's list is sorted in place. pos moves past each value equal to it and
			// stops at the first gap. Example: {3, 1, 2, 5} sorts to 1, 2, 3, 5; pos becomes 2, 3,
			// 4, then 5 > 4 ends the loop and 4 is returned. Duplicates and values below 1 are
			// passed over, so {1, 1, 2} gives 3 and {0, 2} gives 1.
			existingPosNumbers.Sort(delegate(int x, int y) { if (x < y) return -1; if (x > y) return 1; return 0; });
			foreach (int n in existingPosNumbers)
			{
				if (pos < n)
				{
					break;
				}

				if (pos == n)
				{
					pos++;
				}
			}

			return (pos);
		}

		//---------
		internal static string FindFreeSymbol(List<string> existingSymbols, bool bSearchLetter = false)
		{
			if (existingSymbols == null || existingSymbols.Count == 0)
			{
				// With nothing in use, the first symbol is "a" or "1" as asked.
				return (bSearchLetter ? "a" : "1");
			}

			//Нужно проверить чем занята позиция: цифра или символ
			string lets = "";
			List<int> intList = new List<int>();
			// Numeric symbols go to intList; all others are appended to one string, so each
			// character of a longer symbol counts as taken.
			foreach (string symbol in existingSymbols)
			{
				int n;
				if (Int32.TryParse(symbol, out n))
				{
					intList.Add(n);
				}
				else
				{
					lets += symbol;
				}
			}

			// The last symbol decides the kind: a number gives the smallest free number, anything
			// else asks FindFreeChar for a letter and falls back to the smallest free number when
			// it returns a single space. Example: {"1", "2", "4"} gives "3"; {"a", "b"} gives "c".
			string lastInScriptPosNum = existingSymbols.Last();
			string sRet = "1";
			int n1;
			if (Int32.TryParse(lastInScriptPosNum, out n1))
			{
				sRet = FindMinFreePosNumber(intList).ToString();
			}
			else
			{
				sRet = FindFreeChar(lets);
				if (sRet == " ")
					sRet = FindMinFreePosNumber(intList).ToString();
			}


			return (sRet);
		}

		//---------
		private static string GetRusChars(string strFilter)
		{
			// Built once and cached: the filter passed on the first call decides the contents, and
			// later calls get the cache whatever filter they pass. A letter is dropped if the
			// filter holds it in upper or lower case.
			if (s_rusChars != null && s_rusChars.Length > 0)
				return s_rusChars;

			s_rusChars = "";

			string sRusChars = "абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ";

			for (int i = 0; i < sRusChars.Length; i++)
			{
				// Не берем символы, совпадающие с отфильтрованными
				var rusChar = sRusChars[i];
				if (null != strFilter && (strFilter.Contains(Char.ToUpper(rusChar)) || strFilter.Contains(Char.ToLower(rusChar))))
					continue;

				s_rusChars += rusChar.ToString();
			}
			return (s_rusChars);
		}

		//---------
		private static string GetLatChars(string strFilter)
		{
			// Same caching as GetRusChars, over the Latin alphabet.
			if (s_latChars != null && s_latChars.Length > 0)
				return s_latChars;
			s_latChars = "";
			string sEngChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

			for (int i = 0; i < sEngChars.Length; i++)
			{
				// Не берем символы, совпадающие с отфильтрованными
				var engChar = sEngChars[i];
				if (null != strFilter && (strFilter.Contains(Char.ToUpper(engChar)) || strFilter.Contains(Char.ToLower(engChar))))
					continue;

				s_latChars += engChar.ToString();
			}

			return (s_latChars);
		}
		//---------
		internal static string FindFreeChar(string existingChars)
		{
			if (existingChars == null)
			{
				return ("");
			}

			string lastChar = "";
			if (existingChars.Length > 0)
			{
				// The last existing character decides the alphabet and, in the overload below, the
				// letter case.
				lastChar = existingChars.Last().ToString();
			}

			///		часть букв кириличных и латинских совпадают, их мы НЕ будем использовать для обозначения
			string retStr = "";
			string filteredRusChars = GetRusChars(c_filterCharsForJointIns);

			// A last character from the filtered Cyrillic set means a Cyrillic search; otherwise
			// the Latin set is used. A failed Cyrillic search yields " ", which skips the Latin
			// fallback and is passed up as is, where FindFreeSymbol turns it into a number.
			if (filteredRusChars.Contains(lastChar))
			{
				retStr = FindFreeChar(existingChars, filteredRusChars, true).ToString();
			}
			//Запасной вариант
			//Если последнее обозначение не кириличное, то пытаемся использовать латинские буквы
			if (retStr == "")
			{
				string filteredLatChars = GetLatChars(c_filterCharsForJointIns);

				retStr = FindFreeChar(existingChars, filteredLatChars, true).ToString();
			}
			return (retStr);
		}

		//---------
		internal static char FindFreeChar(string existingChars, string chars, bool bAnyLetter)
		{
			char cRet = ' ';

			char lastChar = existingChars.Last();
			bool isUpperLetter = Char.IsUpper(lastChar);

			// Only letters of the same case as the last existing character are tried. With
			// bAnyLetter true, as both callers pass it, the first such letter absent from
			// existingChars wins; with false, letters are skipped until lastChar is met. Example:
			// "ab" over the Latin set gives 'c', and "aB" looks only at upper case and gives 'A'.
			// A space means none was free.
			foreach (char c in chars)
			{
				if (Char.IsUpper(c) != isUpperLetter)
				{
					continue;
				}

				if (!bAnyLetter && c == lastChar)
				{
					//нашли в строке обозначений буквы заданной регистром - переходим к поиску свободных после этой буквы.
					bAnyLetter = true;
				}
				else if (bAnyLetter && !existingChars.Contains(c))
				{
					cRet = c;
					break;
				}
			}

			return (cRet);
		}

		//------------
		//Отражения в преобразовании исключаются:
		//левая тройка осей приводится к правой.
		public static void RemoveMirroringFromTfm(ref Matrix3d tfm)
		{
			Point3d b = default;
			Vector3d ax = default;
			Vector3d ay = default;
			Vector3d az = default;

			tfm.GetCoordinateSystem(ref b, ref ax, ref ay, ref az);

			bool bPerformRemoval = false;

			//1) проверим - не являются ли оси объектов левой тройкой
			// 		если является - сделаем их правой тройкой
			if (ax.CrossProduct(ay).DotProduct(az) < 0)
			{
				ax = ax.Negate();
				bPerformRemoval = true;
			}

			//2) если Z-ось вертикальна, а ось X не совпадает с мировой, то выравниваем оси по мировым
			if (az.IsParallelTo(Vector3d.ZAxis) && ax != Vector3d.XAxis)
			{
				ax = Vector3d.XAxis;
				ay = Vector3d.YAxis;
				az = Vector3d.ZAxis;
				bPerformRemoval = true;
			}

			if (bPerformRemoval)
			{
				// The matrix is rebuilt only when something changed, from the original origin b
				// and the adjusted axes; scale in the axes is not restored.
				tfm = Matrix3d.SetCoordinateSystem(b, ax, ay, az);
			}
		}

		internal static Matrix3d GetMatrixFromTo(McEntity entFrom, McEntity entTo, bool bForNotes)
		{
			Matrix3d tfmFrom, tfmTo;
			
			if (entFrom == null || entTo == null)
			{
				// Null entities give the identity. Otherwise the result maps entFrom's coordinate
				// system onto entTo's; with bForNotes both frames first lose mirroring and, for
				// vertical Z, their rotation about Z.
				return Matrix3d.Identity;
			}

			entTo.GetECS(out tfmTo);
			if(bForNotes)
			{
				RemoveMirroringFromTfm(ref tfmTo);
			}

			entFrom.GetECS(out tfmFrom);
			if(bForNotes)
			{
				RemoveMirroringFromTfm(ref tfmFrom);
			}


			Point3d toLocation = default;
			Vector3d toX = default, toY = default, toN = default, frX = default, frY = default, frN = default;
			tfmTo.GetCoordinateSystem(ref toLocation, ref toX, ref toY, ref toN);
			
			Point3d frLoc = default;
			tfmFrom.GetCoordinateSystem(ref frLoc, ref frX, ref frY, ref frN);
			Matrix3d res = Matrix3d.AlignCoordinateSystem(frLoc, frX, frY, frN,
								toLocation, toX, toY, toN);

			return res;
		}

		//-------------------
		internal static Matrix3d GetMatrixFromTo(Matrix3d tfmFrom, Matrix3d tfmTo)
		{
			// The same alignment as the entity overload, from matrices as given, with no mirroring
			// removal.
			var tfmFrom_ = tfmFrom;
			var tfmTo_ = tfmTo;

			Point3d toLocation = default;
			Vector3d toX = default, toY = default, toN = default, frX = default, frY = default, frN = default;
			tfmTo_.GetCoordinateSystem(ref toLocation, ref toX, ref toY, ref toN);
			
			Point3d fr_loc = default;
			tfmFrom_.GetCoordinateSystem(ref fr_loc, ref frX, ref frY, ref frN);
			Matrix3d res = Matrix3d.AlignCoordinateSystem(fr_loc, frX, frY, frN,
													toLocation, toX, toY, toN);

			return res;
		}
		#endregion
	
		// Проверяет наличие файла с описанием профиля в доступной Базе данных. Выводит помощь.
		public static bool CheckObjInDB(long stdUID, string strStandard, string strImplementation, bool bShowMessage)
		{
			// The database lookup decides the result; the warning box, shown only when asked,
			// lists the element id in hex, e.g. 255 as 0xFF, plus the standard and implementation
			// when they are non-empty.
			if (!CheckElementInDB(stdUID))
			{
				if (bShowMessage)
				{
					McStringBuilder msg = new McStringBuilder();
					msg.Append(McKM.Resources.Strings.ObjectNotFoundInDB + "\n\n");
					msg.Append(McKM.Resources.Strings.ObjectData + "\n\n");
					msg.Append("ElementID:\t0x" + stdUID.ToString("X") + "\n");

					if (strStandard != null && strStandard != "")
					{
						msg.Append("Standard:\t" + strStandard + "\n");
					}

					if (strImplementation != null && strImplementation != "")
					{
						msg.Append("Implementation:\t" + strImplementation);
					}

					System.Windows.Forms.MessageBox.Show(msg.Text,
										  McContext.ApplicationName(McContext.AppNameType.Main),
										  System.Windows.Forms.MessageBoxButtons.OK,
										  System.Windows.Forms.MessageBoxIcon.Warning);

				}
				return (false);
			}
			return (true);
		}

		//Проверяет наличие хотябы одного узла в БД
		public static bool CheckFolderInDB(string strPath, bool bShowMessage)
		{
			bool bExist = true;
			// The connection is disposed before any message box is shown; only the existence of a
			// root at strPath is checked.
			using (Connection cn = new Connection())
			{
				if (cn.GetRoot(strPath) == null)
				{
					bExist = false;
				}
			}

			if (!bExist)
			{
				if (bShowMessage)
				{
					System.Windows.Forms.MessageBox.Show(McKM.Resources.Strings.NoRequiredDataInDB,
										  McContext.ApplicationName(McContext.AppNameType.Main),
										  System.Windows.Forms.MessageBoxButtons.OK,
										  System.Windows.Forms.MessageBoxIcon.Warning);

				}
				return (false);
			}
			return (true);
		}


		public static bool CheckElementInDB(long elementID)
		{
			// A fresh connection per call, disposed before returning; true only when the element
			// lookup returns an object.
			using (Connection conn = new Connection())
			{
				if (conn.GetElement(elementID) == null)
				{
					return (false);
				}
			}
			return (true);
		}

		//Функция для определения верхней ноды с тем же именем
		public static McPrjNode GetTopMostPrjNode(McPrjNode childNode, string strNodeName = null)
		{
			if (childNode == null)
			{
				return(null);
			}

			McPrjNode retNode = childNode;
			// A null or empty name means the child's own name is used.
			if (strNodeName == null || strNodeName == "")
			{
				strNodeName = childNode.Name;
			}

			// Climbs while each parent has the same name, at most 100 steps. Example: for TCM >
			// kmview > kmview (child) with no name given, "kmview" is used and the upper kmview is
			// returned, because its parent TCM has another name.
			for (int i = 0; i < 100; i++)
			{
				McPrjNode parentNode = retNode.Parent;
				if (parentNode == null || parentNode.Name != strNodeName)
				{
					break;
				}

				retNode = parentNode;
			}


			return(retNode);
		}

		//Функции сравнения векторов с учетом погрешности
		//для сравнения углов вычисленных через A.GetAngleTo(B)
		//-----------
		public static bool IsRoughPerpTo(Vector3d fVec, Vector3d sVec)
		{
			// The angle from GetAngleTo lies between 0 and π; the band from π/4 to 3π/4 counts as
			// roughly perpendicular. Example: 60° (about 1.05 rad) lies inside it.
			double ang = fVec.GetAngleTo(sVec);
			if (Util.FGE(ang, Math.PI/4, dTol) && 
				Util.FLE(ang, 3 * Math.PI/4, dTol))
			{
				return (true);
			}
			return (false);
		}

		//----------
		public static bool IsRoughParallelTo(Vector3d fVec, Vector3d sVec)
		{
			double ang = fVec.GetAngleTo(sVec);

			// The two outer bands count as roughly parallel, either direction. Example: 30° (about
			// 0.52 rad) is below π/4 (about 0.785), and 170° is above 3π/4.
			if (Util.FGT(ang, 3 * Math.PI / 4, dTol) ||
				Util.FLT (ang, Math.PI / 4, dTol))
			{
				return (true);
			}
			return (false);

		}

		//---
		public static bool ObjectToDouble(object value, out double rValue)
		{
			rValue = 0;

			if (value is string)	// в основном параметры сюда приходят в строковом виде
				{
				if (!Util.ToDoubleEx((string)value, out rValue))
				{
					return false;
				}
			}
			else if (value is double)
				rValue = (double)value;
			else
			{
				try
				{
					rValue = System.Convert.ToDouble(value);
				}
				catch
				{
					return false;
				}
			}

			return true;
		}
	}
}
