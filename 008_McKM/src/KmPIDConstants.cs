/*
 * Integer property IDs as compile-time constants, grouped by name prefix: KM profile,
 * ONLYTEXTNOTE, pile, plate, weld, bolt, fence, zone, ASM, view, PV and VC settings, then RF bar,
 * distribution, area and grid settings, templates and auto-update switches. Values are neither
 * sorted nor contiguous within a group, and no two are equal. Being const, each value is copied
 * into the compiled callers, so changing one requires rebuilding them.
 */
namespace McKM;
 
/// <summary>
/// Static, so it cannot be instantiated and only holds these constants.
/// </summary>
public static class KmPIDConstants 
{
    public const int PID_KM_PROFILE_LAYER = 33001;

    public const int PID_KM_PROFILE_COLOR = 33002;
  
    public const int PID_KM_PROFILE_LINEWEIGHT = 33003;

    /// <summary>
    /// The three PRX layer IDs use 33048 to 33050, apart from the 33001 to 33003 run of the other
    /// profile IDs.
    /// </summary>
    public const int PID_KM_PROFILE_LAYER_PRX_ASMDSGN = 33048;

    public const int PID_KM_PROFILE_LAYER_PRX_ASMNAME = 33049;

    public const int PID_KM_PROFILE_LAYER_PRX_TYPE = 33050;

    /// <summary>
    /// Dialog-before-place IDs are scattered: 33206 here, 33207 for piles, 33122 for plates, 33501
    /// for fences, 22101 for RF bars and 30042 for grids.
    /// </summary>
    public const int PID_KM_PROFILE_SHOW_DIALOG_BEFORE_PLACE = 33206;

    public const int PID_KM_ONLYTEXTNOTE_SHOWSCALE = 33108;
 
    public const int PID_KM_ONLYTEXTNOTE_SHOWDYM = 33109;

    public const int PID_KM_ONLYTEXTNOTE_SHOWMTRL = 33110;

    public const int PID_KM_ONLYTEXTNOTE_TOPTEXT = 33111;

    public const int PID_KM_ONLYTEXTNOTE_LOWERTEXT = 33112;

    public const int PID_KM_ONLYTEXTNOTE_TEXTSTYLE = 33113;

    /// <summary>
    /// SCALE and CONTENTTYPE sit at 33204 and 33205, next to the pile IDs 33201 to 33203 rather
    /// than the 33108 to 33113 run.
    /// </summary>
    public const int PID_KM_ONLYTEXTNOTE_SCALE = 33204;

    public const int PID_KM_ONLYTEXTNOTE_CONTENTTYPE = 33205;

    public const int PID_KM_PILE_LAYER = 33201;

    public const int PID_KM_PILE_COLOR = 33202;

    public const int PID_KM_PILE_LINEWEIGHT = 33203;

    public const int PID_KM_PILE_SHOW_DIALOG_BEFORE_PLACE = 33207;

    public const int PID_KM_PLATE_LAYER = 33004;

    public const int PID_KM_PLATE_COLOR = 33005;

    public const int PID_KM_PLATE_LINEWEIGHT = 33006;

    /// <summary>
    /// The BOM type ID is in the 30000 range, unlike the plate's other IDs.
    /// </summary>
    public const int PID_KM_PLATE_BOMTYPEELEMENT = 30044;

    public const int PID_KM_PLATE_SHOW_DIALOG_BEFORE_PLACE = 33122;

    public const int PID_KM_PLATE_PLATEMASS = 33102;

    public const int PID_KM_WELD_LAYER = 33401;

    public const int PID_KM_WELD_COLOR = 33402;

    public const int PID_KM_WELD_LINEWEIGHT = 33403;

    /// <summary>
    /// The bolt schematic size IDs run 33405 to 33408, skipping 33404 after the weld IDs.
    /// </summary>
    public const int PID_KM_BOLT_SCHEMATIC_SIZE_TEMP = 33405;

    public const int PID_KM_BOLT_SCHEMATIC_SIZE_PERMANENT = 33406;

    public const int PID_KM_BOLT_SCHEMATIC_SIZE_HIGH_DURABLE = 33407;

    public const int PID_KM_BOLT_SCHEMATIC_SIZE_SELF_TAPPING = 33408;

    public const int PID_KM_FENCE_SHOW_DIALOG_BEFORE_PLACE = 33501;

    public const int PID_KM_FENCE_LAYER = 33502;

    public const int PID_KM_FENCE_COLOR = 33503;

    public const int PID_KM_FENCE_LINEWEIGHT = 33504;

    /// <summary>
    /// Zone IDs run 30007 to 30014 but skip 30010, which RF_GRID_LAYER uses.
    /// </summary>
    public const int PID_KM_ZONE_LAYER = 30007;

    public const int PID_KM_ZONE_BORDOFFSET = 30008;

    public const int PID_KM_ZONE_TEXTHEIGHT = 30009;

    public const int PID_KM_ZONE_TEXTSTYLE = 30011;

    public const int PID_KM_ZONE_COLOR = 30012;

    public const int PID_KM_ZONE_LINEWEIGHT = 30013;

    public const int PID_KM_ZONE_LINETYPE = 30014;

    public const int PID_KM_ASM_ASMCOLOR = 33208;

    public const int PID_KM_ASM_ASMRANDCOLOR = 33209;

    public const int PID_KM_ASM_FACECOLOR = 33210;

    public const int PID_KM_ASM_EDGECOLOR = 33211;

    public const int PID_KM_2DVIEW_DISABLEFRAME = 30047;

    public const int PID_KM_3DVIEW_DISABLEFRAME = 30048;

    /// <summary>
    /// PV_LAYER is 33309, after its six line settings; 33301 and 33305 are unused here.
    /// </summary>
    public const int PID_KM_PV_LAYER = 33309;

    public const int PID_KM_PV_VISIBLELINECOLOR = 33302;

    public const int PID_KM_PV_VISIBLELINETYPE = 33303;

    public const int PID_KM_PV_VISIBLELINEWEIGHT = 33304;

    public const int PID_KM_PV_INVISIBLELINECOLOR = 33306;

    public const int PID_KM_PV_INVISIBLELINETYPE = 33307;

    public const int PID_KM_PV_INVISIBLELINEWEIGHT = 33308;

    public const int PID_KM_VC_LINECOLOR = 33321;

    public const int PID_KM_VC_LINETYPE = 33322;

    public const int PID_KM_VC_LINEWEIGHT = 33323;

    public const int PID_KM_VC_EDGEINDENT = 33324;

    /// <summary>
    /// At 1051, this is the only ID below 22101.
    /// </summary>
    public const int MECHCTL_USE_3D_MODELS = 1051;

    /// <summary>
    /// RF bar IDs 30020 to 30025 continue into distribution 30026 to 30028 and area 30029 to 30035.
    /// </summary>
    public const int RF_BAR_LAYER = 30020;

    public const int RF_BAR_COLOR = 30021;

    public const int RF_BAR_LINE_WEIGHT = 30022;

    public const int RF_BAR_LINE_TYPE = 30023;

    public const int RF_BAR_NOTE_OFFSET_X = 30024;

    public const int RF_BAR_NOTE_OFFSET_Y = 30025;

    public const int RF_BAR_SHOW_DIALOG_BEFORE_PLACE = 22101;

    public const int RF_DISTR_COLOR = 30026;

    public const int RF_DISTR_LINE_WEIGHT = 30027;

    public const int RF_DISTR_LINE_TYPE = 30028;

    public const int RF_AREA_LAYER = 30029;

    public const int RF_AREA_FW_LINE_TYPE = 30030;

    public const int RF_AREA_FW_LINE_WEIGHT = 30031;

    public const int RF_AREA_FW_COLOR = 30032;

    public const int RF_AREA_COTOUR_LINE_TYPE = 30033;

    public const int RF_AREA_COTOUR_LINE_WEIGHT = 30034;

    public const int RF_AREA_COTOUR_COLOR = 30035;

    public const int RF_GRID_LAYER = 30010;

    public const int RF_GRID_COLOR = 30015;

    public const int RF_GRID_LINE_WEIGHT = 30016;

    public const int RF_GRID_LINE_TYPE = 30017;

    public const int RF_GRID_SHOW_DIALOG_BEFORE_PLACE = 30042;

    /// <summary>
    /// Template and list IDs mix ranges: the form8 group spec is 33120, the plain one 30004.
    /// </summary>
    public const int RF_ELT_SPEC_TEMPLATE = 30003;

    public const int RF_GROUP_SPEC_TEMPLATE = 30004;

    public const int RF_GROUP_SPEC_FORM8_TEMPLATE = 33120;

    public const int RF_STEEL_LIST_TEMPLATE = 30006;

    public const int RF_STEEL_LIST_FORMING = 30040;

    public const int RF_DETAIL_LIST_TEMPLATE = 30019;

    public const int RF_DETAIL_LIST_VIEW = 30041;

    public const int RF_DETAIL_LIST_LINE_WEIGHT = 30043;

    public const int RF_DETAIL_LIST_SCALE = 30046;

    public const int RF_DETAIL_LIST_SHOW_ANG_DIMS = 33051;

    public const int RF_DETAIL_LIST_SHOW_DESIGNATION = 33052;

    public const int RF_DETAIL_LIST_SHOW_EXT_LINES = 33121;

    /// <summary>
    /// Only this AUNTO_UPD ID is in the 30000 range; the other three run 33117 to 33119.
    /// </summary>
    public const int RF_AUNTO_UPD_ELT_SPEC = 30045;

    public const int RF_AUNTO_UPD_STEEL_LIST = 33117;

    public const int RF_AUNTO_UPD_GROUP_SPEC = 33118;

    public const int RF_AUNTO_UPD_DETAILS_LIST = 33119;
}
