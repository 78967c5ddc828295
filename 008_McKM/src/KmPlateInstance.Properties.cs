/*
 * Builds the plate's entries for the property grid, one system name at a time. _GetProperty picks
 * each entry's value, category, choices and whether it can be edited or seen, and Prop wraps these
 * settings in a KmProp bound to the plate. How the entries are built depends on the project
 * adapter's sync state: during a sync, skipped names give null and values keep their stored form.
 * Names the switch does not know fall through to the metaplate.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using McKM.Resources;

namespace McKM
{
    public partial class KmPlateInstance
    {
        /// <summary>
        /// The plate's property of a name (those of PublicPropertySystemNames and the mark note's
        /// texts), with the value the plate has now; edits go back through SetPropertyValue. Names
        /// the plate does not hold itself are its metaplate's (as the project node keeps them). While
        /// properties are synchronised, the names that the sync skips give null (once it has listed
        /// them: a sync of named properties may come first), and the values are
        /// the stored forms (type ids, no lists of choices).
        /// </summary>
        private McDynamicProperty _GetProperty(string name)
        {
            // Read once, so every case below sees the same sync state.
            bool sync = KmProjAdapter.IsSyncPropsNow;
            // When cached properties are not copied, the larger set (_propsToSkipSet_plusCached)
            // is checked; when they are, only _propsToSkipSet is.
            HashSet<string> skipped = KmProjAdapter.SyncCopyCachedProps ? KmProjAdapter._propsToSkipSet : KmProjAdapter._propsToSkipSet_plusCached;
            // A null skip set skips nothing, so every name goes on to the switch.
            if (sync && skipped != null && skipped.Contains(name))
                return null;

            // Read once because several cases need the metaplate and give null without it.
            KmMetaPlate metaPlate = MetaPlate;
            // For this standard part, the material and material standard rows are hidden
            // (browsable -1); for any other part they are shown (1).
            bool byArea = m_uidStdPart == _sPlateUID_GOST_14918_80;
            KmProp res;
            switch (name)
            {
                case "objType":
                    // During a sync the value is the type id, so it can be copied as stored;
                    // otherwise it is the localized name the grid shows.
                    res = Prop(name, Strings.ElementType, sync ? ObjTypeID : LocalisedObjTypeName, Strings.BOM, -1);
                    KmProject prj = KmProject.TryGetCurrent();
                    // Choices are listed only outside a sync and only when a current project
                    // exists; otherwise the row has a value but no list.
                    if (!sync && prj != null)
                        res.SetValues(prj.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Plate", false));
                    // Forced to browsable after Prop set the default of 0.
                    res.SetBrowsable(1);
                    return res;
                case "plateStdStandard":
                    res = Prop(name, Strings.Standard, GetStdStandard(), Strings.Requisites, -1);
                    // The choices are the descriptions of the cached elements in the plate's
                    // TechFilterIndex section.
                    if (!sync)
                        res.SetValues(KmMain.ParametricCache.GetElements4Section(TechFilterIndex, false).Values.Select(e => e.Description).ToList());
                    return res;
                case "plDes":
                    return Prop(name, Strings.Title, Designation, Strings.BOM, -1);
                case "plateMaterial":
                    return Prop(name, Strings.Material, Material, Strings.Requisites, -1, byArea ? -1 : 1);
                case "plateMStandard":
                    return metaPlate == null ? null : Prop(name, Strings.MaterialStandard, metaPlate.StandardOfMaterial, Strings.Requisites, -1, byArea ? -1 : 1);
                case "plateLength":
                    return Prop(name, Strings.Length, Length, Strings.Geometry, -1);
                case "plateWidth":
                    return Prop(name, Strings.SchematicProfile_Width + ", мм", Width, Strings.Geometry, -1);
                case "plateThickness":
                    res = Prop(name, Strings.Thickness + ", мм", Thickness, Strings.Geometry, -1);
                    // The choices are the standard part's "t" values, unique and unsorted, turned
                    // into doubles; during a sync or with a null list, the row keeps its value
                    // with no choices.
                    List<string> thicknesses = sync ? null : KmMain.ParametricCache.GetElementParamValuesList(StdPartUID, "t", McParametricCache.ListMode.Unique_NoSort);
                    if (thicknesses != null)
                        res.SetValues(thicknesses.Select(t => Util.ToDoubleEx(t)).ToList());
                    return res;
                case "plateArea":
                    // Area is always read-only (1), since it follows from the plate's geometry.
                    return Prop(name, Strings.Area + ", м2", Area, Strings.Geometry, 1);
                case "rad":
                    // Radius is shown only for a curved contour.
                    return Prop(name, Strings.Radius, m_dRadius, Strings.Geometry, -1, ContourType == KmPlate.ContourType.Curved ? 1 : -1);
                case "lineOnProj":
                    return Prop(name, Strings.Line, ShowGeomLineOnProjection, Strings.View, -1);
                case "fillType":
                    res = Prop(name, Strings.Fill, KmPlate.PlateFillTypeToString(m_fillingType), Strings.View, -1);
                    // Value and choices share PlateFillTypeToString, so a picked text matches one
                    // of the three fill types.
                    res.SetValues(new[] { FillingType.None, FillingType.Gradient, FillingType.Hatch }.Select(KmPlate.PlateFillTypeToString).ToList());
                    return res;
                case "typeGradientFill":
                    // This row and both gradient colours are shown only when the fill is Gradient.
                    res = Prop(name, Strings.Gradient, KmPlate.PlateGradientTypeToString(m_gradientType), Strings.View, -1, m_fillingType == FillingType.Gradient ? 1 : -1);
                    res.SetValues(new[] { TypeGradientFill.Spherical, TypeGradientFill.Linear, TypeGradientFill.Hemispherical, TypeGradientFill.Cylinder, TypeGradientFill.Curvilinear }
                        .Select(KmPlate.PlateGradientTypeToString).ToList());
                    return res;
                case "color1":
                    return Prop(name, Strings.Gradient + " 1", m_hatchSettings.HatchGeom.GradientColor1, Strings.View, -1, m_fillingType == FillingType.Gradient ? 1 : -1);
                case "color2":
                    return Prop(name, Strings.Gradient + " 2", m_hatchSettings.HatchGeom.GradientColor2, Strings.View, -1, m_fillingType == FillingType.Gradient ? 1 : -1);
                case "backClr":
                    // The background colour and the hatch settings are shown only when the fill is
                    // Hatch.
                    return Prop(name, Strings.Fill, m_hatchSettings.HatchGeom.BackgroundColor, Strings.View, -1, m_fillingType == FillingType.Hatch ? 1 : -1);
                case "hatchProp":
                    // The hatch settings are shown as one string from ToHatchParamString.
                    return Prop(name, Strings.HatchSettings, m_hatchSettings.ToHatchParamString(), Strings.View, -1, m_fillingType == FillingType.Hatch ? 1 : -1);
                case "plateView":
                    res = Prop(name, Strings.View, KmPlate.PlateViewTypeToString(ViewSide), Strings.View, -1);
                    res.SetValues(new[] { KmPlate.OrientationType.Front, KmPlate.OrientationType.Left, KmPlate.OrientationType.Top, KmPlate.OrientationType.Right, KmPlate.OrientationType.Bottom }
                        .Select(KmPlate.PlateViewTypeToString).ToList());
                    return res;
                case "plateCntTyp":
                    res = Prop(name, Strings.PlateContourType, KmPlate.PlateCntTypeToString(ContourType), Strings.View, -1);
                    // Only Rect and Custom are offered; a plate of another contour type still
                    // shows its own type's text as the value.
                    res.SetValues(new List<string> { KmPlate.PlateCntTypeToString(KmPlate.ContourType.Rect), KmPlate.PlateCntTypeToString(KmPlate.ContourType.Custom) });
                    return res;
                case "objInsAlignType":
                    res = Prop(name, Strings.Offsetting, KmObject.AlignTypeToString(AlignType), Strings.View, -1);
                    // All nine alignment types are offered, turned into text by the same
                    // AlignTypeToString that gives the value.
                    res.SetValues(new[] { KmObject.KmAlignmentType.kCenter, KmObject.KmAlignmentType.kLeftTop, KmObject.KmAlignmentType.kLeftMiddle, KmObject.KmAlignmentType.kLeftBottom,
                        KmObject.KmAlignmentType.kRightTop, KmObject.KmAlignmentType.kRightMiddle, KmObject.KmAlignmentType.kRightBottom, KmObject.KmAlignmentType.kTopMiddle,
                        KmObject.KmAlignmentType.kBottomMiddle }.Select(KmObject.AlignTypeToString).ToList());
                    return res;
                case "prtMainCentralAxes":
                    return Prop(name, Strings.MainCentralAxes, MainCentralAxes, Strings.View, -1);
                case "prtpos":
                    // The position is the metaplate's; it is hidden when the host group shows the
                    // plates' position numbers and shown otherwise (including when there is no
                    // group).
                    return metaPlate == null ? null : Prop(name, Strings.ObjPropPartPosition, metaPlate.PartPosition, Strings.BOM, -1,
                        HostGroup != null && HostGroup.ShowPlatesPosNum ? -1 : 1);
                case "plateMass":
                    return Prop(name, Strings.Mass, Mass, Strings.BOM, 1);
                case "plateInSpec":
                    return Prop(name, Strings.IncludeInSpecification, IncludeInSpecification, Strings.BOM, -1);
                case "allProfilesArea":
                    // Outside a sync this gives the area of the current selection from KmObject,
                    // not only the plate's.
                    return sync ? null : Prop(name, Strings.SurfaceAreaSquareMeters, KmObject.GetAllSelectedArea(), Strings.BOM, 1);
                case "plateMarkNoteType":
                    // The value comes from MarkNoteTypeDependOnStateObj, but only None and
                    // PositionNote are offered as choices.
                    res = Prop(name, Strings.MarkDesignation, KmObject.MarkNoteTypeToString(MarkNoteTypeDependOnStateObj), Strings.Marking, -1);
                    res.SetValues(new List<string> { KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kNone), KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote) });
                    return res;
                case "plateMarkContentType":
                    res = Prop(name, Strings.MarkContent, KmObject.MarkContentTypeToString(MarkContentType), Strings.Marking, -1);
                    res.SetValues(new List<string> { KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kDimensionType), KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kThickness) });
                    return res;
                case "_plateSyncProp":
                    // These four internal rows use their system name as their display name, have
                    // no category, and are hidden yet editable, so they can be set by name.
                    return Prop(name, name, m__iPropSyncVal, "", -1, -1);
                case "stduid":
                    return Prop(name, name, StdPartUID, "", -1, -1);
                case "geom":
                    return Prop(name, name, GetGeomContourAsString(), "", -1, -1);
                case "sclnum":
                    return Prop(name, name, ScriptListNumber, "", -1, -1);
                // Unknown names give null when the plate has no metaplate.
                default:
                    // objType's kind of count (accountAsType), the units it is counted in
                    // (unitsMeas) and the mark note's texts are the metaplate's.
                    return metaPlate?.GetProperty(name);
            }
        }

        /// <summary>A property of the plate: read-only and browsable as given (1 yes, -1 no, 0 by default).</summary>
        private KmProp Prop(string name, string displayName, object value, string category, int readOnly, int browsable = 0)
        {
            // For example, Prop("plateArea", …, 1) gives a read-only row with default visibility;
            // Prop("stduid", …, -1, -1) gives an editable, hidden row.
            var prop = new KmProp(this, name, displayName, value);
            prop.SetCategory(category);
            // Uses the KmPropModLim rule: above 0 is read-only, below 0 is editable, and 0 follows
            // the source.
            prop.SetReadOnly(readOnly);
            // Browsable is set on every call, so a caller that sets it again (as objType does)
            // overrides this value.
            prop.SetBrowsable(browsable);
            return prop;
        }
    }
}
