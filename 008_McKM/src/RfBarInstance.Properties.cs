/*
 * Exposes a reinforcement bar's settings as named dynamic properties, saves and restores its
 * default settings through a register storage, and supplies static snapping and selection helpers.
 * _GetProperty maps a requested name to a typed property object. Each object's getter and setter
 * delegates are bound to this bar's members or to its left and right anchors. Visibility,
 * read-only state and the EDIT and GROUP attributes depend on the bar's place mode, node bend
 * mode, projection and standard. WriteToRegister and ReadFromRegister use the same keys;
 * ReadFromRegister derives its fallback defaults from the PlaceMode at the time of the call.
 * Listener registration keeps a single RfPropertiesListeners instance that is created lazily.
 */
using Renlelia.Settings;
using McKM.Resources;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace McKM
{
    /// <summary>
    /// Класс арматуры без учета наличия грида
    /// </summary>
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
        #region Private Methods

        /// <summary>
        /// Свойства объекта
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        RfDynamicProperty _GetProperty(string sName)
        {
            // When IsProjectOk is false, every name yields null, so callers get no property object
            // at all.
            if (!IsProjectOk)
                return null;

            switch (sName)
            {
                // "Name" and "Info" both return a property whose own name is "Name", so for "Info"
                // the returned name differs from the requested one. The setter is null, so the
                // value is read-only.
                case "Name":
                case "Info":
                    {
                        return new RfStringProperty("Name", Resources.Strings.StrName,
                                                "", this.GetName, null);
                    }
                // The two mark-name properties use literal display names instead of resource
                // strings. They have no setter and no category.
                case "rfMarkValue":
                    {
                        return new RfStringProperty("rfMarkValue", "Mark Name", "", this.GetMarkName, null);
                    }
                case "rfSecMarkValue":
                    {
                        return new RfStringProperty("rfSecMarkValue", "Mark Name Second", "", this.GetSecondMarkName, null);
                    }
                case "rfMassPerUnit":
                    {
                        // The getter is a lambda, so MassPerUnit is read each time the value is
                        // queried rather than once when the property is built.
                        return new RfDoubleProperty("rfMassPerUnit", "М.П.", "", () => this.MassPerUnit, null);
                    }
                case "rfBarLng":
                    {
                        return new RfDoubleProperty("rfBarLng", Resources.Strings.Length, "", GetLength, null);
                    }
                // SyncGeom is the only property in this first group with a setter. WriteToRegister
                // and ReadFromRegister also persist it.
                case "rfUseSyncGeom":
                    {
                        return new RfBoolProperty("rfUseSyncGeom", Resources.Strings.SyncGeom, "", GetSyncGeom, SetSyncGeom);
                    }
                default:
                    {
                        // bsimple_view is true when nodes are rounded, or when the bar is a clamp,
                        // pin or staple. Example: PlaceMode Pin gives true whatever NodeBend is,
                        // and PlaceMode Common with a non-rounding bend gives false. When true, it
                        // hides the protective-layer properties and removes EDIT from most anchor
                        // properties.
                        bool bsimple_view = (NodeBend == NodeBendMode.Rounding) || (PlaceMode == BarPlaceMode.Clamp || PlaceMode == BarPlaceMode.Pin || PlaceMode == BarPlaceMode.Staple);
                        // Names not handled here reach the default break and fall through to the
                        // anchor switch, and then to the meta-dependent switch. bsimple_view is
                        // computed once and shared by all three.
                        switch (sName)
                        {
                            case "CutMode":
                                {
                                    // Wraps the entity's own "CutAcElements" property under the
                                    // name "CutMode", shown only in InPlaceMode. WriteToRegister
                                    // and ReadFromRegister look the property up by this name to
                                    // store and restore it under "OverlayOptionsA".
                                    var s = new RfMcPropertyRef("CutMode", Resources.Strings.View, DbEntity.ObjectProperties.GetProperty("CutAcElements"));
                                    s.SetBrowsable(InPlaceMode);
                                    return s;
                                }

                            case "Projection":
                                {
                                    // The choice list comes from GetActualProjectionViews, so the
                                    // Back projection is never offered.
                                    RfExclusiveLocalizedCollectionProperty<RfProjectionView> bse = new RfExclusiveLocalizedCollectionProperty<RfProjectionView>("Projection",
                                                Resources.Strings.Projection, Resources.Strings.View, GetActualProjectionViews(), () => Projection, SetProjectionView);
                                    bse.SetExtendedAtributes(ExAttributesProperties.GROUP);
                                    return bse;
                                }
                            case "View":
                                {
                                    // The view choices are filtered by the current Projection
                                    // through GetActualBarViewTypes. They are rebuilt each time
                                    // the property is requested, so changing the projection
                                    // changes the list on the next request.
                                    RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType> bsb = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.ViewType>("View",
                                                Resources.Strings.View, Resources.Strings.View, GetActualBarViewTypes(), () => View, SetView);
                                    bsb.SetExtendedAtributes(ExAttributesProperties.GROUP);
                                    return bsb;
                                }
                            case "HatchProp":
                                {
                                    // Hatch settings go to the grid as one parameter string from
                                    // m_hatchSettings, and edits come back as a string through
                                    // SetHatchSettings.
                                    var ged = new RfHatchProperty("HatchProp", Resources.Strings.Hatch, Resources.Strings.View,
                                                () => m_hatchSettings.ToHatchParamString(), SetHatchSettings);
                                    return ged;
                                }

                            case "ShowProtectiveLayer":
                                {
                                    var gep = new RfBoolProperty("ShowProtectiveLayer", Resources.Strings.Rf_ShowProtectiveLayer,
                                                            Resources.Strings.View, () => ShowProtectiveLayer, SetShowProtectiveLayer);
                                    // Hidden for simple views. The two protective-layer properties
                                    // below follow the same rule.
                                    gep.SetBrowsable(!bsimple_view);
                                    return gep;
                                }
                            case "rfProtLayer":
                                {
                                    var txt = new RfStringProperty("rfProtLayer", Resources.Strings.Rf_ProtectiveLayer, Resources.Strings.Parameters, () => StrProtectiveLayer, SetStrProtectiveLayer);
                                    txt.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    txt.SetBrowsable(!bsimple_view);
                                    return txt;
                                }
                            case "rfProtLayerFromC":
                                {
                                    var geg = new RfBoolProperty("rfProtLayerFromC", Resources.Strings.Rf_ProtLayerFromCenter, Resources.Strings.Parameters, () => ProtLayerFromCenter, SetProtectiveLayerFromCenter);
                                    geg.SetBrowsable(!bsimple_view);
                                    return geg;
                                }
                            case "rfStrBendRadius":
                                {
                                    var sbr = new RfStringProperty("rfStrBendRadius", Resources.Strings.Rf_BendingRadius, Resources.Strings.Parameters, () => StrBendRadius, SetStrBendRadius);
                                    sbr.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    return sbr;
                                }
                            case "rfCalcMass":
                                {
                                    var sbr = new RfDoubleProperty("rfCalcMass", Resources.Strings.UnitWeightKg, Resources.Strings.Parameters, () => CalculatedMass, null);
                                    return sbr;
                                }
                            case "rfBarStrLength":
                                {
                                    // The setter marks the length as user-set even when
                                    // SetStrLength returns false. That flag decides whether
                                    // ReadFromRegister restores the stored Length. The field
                                    // becomes read-only when IsLengthSettable is false.
                                    RfStringProperty ben = new RfStringProperty("rfBarStrLength", Resources.Strings.Length, Resources.Strings.Parameters, () => StrLength, (value) => { bool r = SetStrLength(value); s_bLengthInitByUser = true; return r; });
                                    ben.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    ben.SetReadOnly(IsLengthSettable == false);
                                    return ben;
                                }
                            case "SectionArea":
                                {
                                    RfDoubleProperty uie = new RfDoubleProperty("SectionArea", Resources.Strings.SecAreaSM_SQ, Resources.Strings.Parameters, GetSectionArea, null);
                                    return uie;
                                }
                            case "SectionAreaTotal":
                                {
                                    // Unlike SectionArea, this value sums the areas of every bar
                                    // in the current selection, not just this bar.
                                    RfDoubleProperty rty = new RfDoubleProperty("SectionAreaTotal", Resources.Strings.TotalSecArea, Resources.Strings.Parameters, GetAllSelectedArea, null);
                                    return rty;
                                }
                            case "prtpos":
                                {
                                    RfStringProperty eve = new RfStringProperty("prtpos", Resources.Strings.Position, Resources.Strings.Requisites, GetPartPosition, SetPartPosition);
                                    eve.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    return eve;
                                }
                            case "rfMarkType":
                                {
                                    RfExclusiveLocalizedCollectionProperty<RfBarMarkType> ekb = new RfExclusiveLocalizedCollectionProperty<RfBarMarkType>("rfMarkType", Resources.Strings.Rf_TypeOfDesignation, Resources.Strings.Requisites, GetLocalizedMarkTypes(), () => MarkType, SetMarkType);
                                    return ekb;
                                }
                            case "Designation":
                                {
                                    var eup = new RfStringProperty("Designation", Resources.Strings.Designation, Resources.Strings.Rf_Armature, GetName, null);
                                    eup.SetBrowsable(InPlaceMode);
                                    return eup;
                                }
                            case "barStandard":
                                {
                                    // The standard list comes from RfBarGost.Gosts. When that list
                                    // is empty, the property is read-only.
                                    var gosts = RfBarGost.Gosts;
                                    var end = new RfExclusiveCollectionProperty<string>("barStandard", Resources.Strings.Standard, Resources.Strings.Rf_Armature, gosts, () => Standard, SetStandard);
                                    end.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    end.SetReadOnly(gosts.Length == 0);
                                    return end;
                                }
                            case "barClass":
                                {
                                    // Created with no value list. It is made editable and filled
                                    // with the standard's classes only when the current Standard
                                    // is found and already contains the current class. Example: a
                                    // Standard unknown to RfBarGost leaves gost35002 null, so the
                                    // property stays read-only with no list.
                                    var end = new RfExclusiveCollectionProperty<string>("barClass", Resources.Strings.Class, Resources.Strings.Rf_Armature, null, () => StandardClass, SetStandardClass);
                                    end.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    RfBarGost.TryGetGost(Standard, out RfBarGost gost35002);
                                    if (gost35002 != null && gost35002.ContainsGostClass(StandardClass))
                                    {
                                        end.SetReadOnly(false);
                                        end.SetValuesList(gost35002.GostClasses);
                                    }
                                    else
                                    {
                                        end.SetReadOnly(true);
                                    }
                                    return end;
                                }
                            case "barDiameter":
                                {
                                    // Follows the same rule as barClass. The value list holds the
                                    // standard's sorted diameters for the current class, and edits
                                    // go through SetDiameterByGost.
                                    var end = new RfExclusiveCollectionProperty<double>("barDiameter", Resources.Strings.Diameter, Resources.Strings.Rf_Armature, null, () => Diameter, SetDiameterByGost);
                                    end.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    RfBarGost.TryGetGost(Standard, out RfBarGost gost34028);
                                    if (gost34028 != null && gost34028.ContainsGostClass(StandardClass))
                                    {
                                        end.SetReadOnly(false);
                                        end.SetValuesList(gost34028.GetSortedDiameters(StandardClass));
                                    }
                                    else
                                    {
                                        end.SetReadOnly(true);
                                    }
                                    return end;
                                }
                            case "rfCalcMode":
                                {
                                    RfExclusiveLocalizedCollectionProperty<RfCalculationMode> etg = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode", Resources.Strings.Consider, Resources.Strings.Rf_CalculationParameters, RfPropertiesUtils.GetLocalizedCalculationModes(), () => CalculationMode, SetCalculationMode);
                                    etg.AddExtendedAttribute(ExAttributesProperties.GROUP);
                                    // The mode is chosen from the localized list only; GROUP is
                                    // added and EDIT is removed.
                                    etg.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return etg;
                                }
                            default:
                                break;
                        }
                        switch (sName)
                        {
                            // The anchor properties bind directly to m_leftAnker and m_rightAnker.
                            // Overhang, angle and radius lose EDIT in simple views, but the two
                            // anchor length properties below keep it in every mode.
                            case "rfAnkLeftOver":
                                {
                                    RfStringProperty end = new RfStringProperty("rfAnkLeftOver", Resources.Strings.Rf_LeftOverhang,
                                                        Resources.Strings.Anchors, () => this.m_leftAnker.StrOverhang, this.m_leftAnker.SetStrOverhang);
                                    if (bsimple_view)
                                        end.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return end;
                                }
                            case "rfAnkRightOver":
                                {
                                    RfStringProperty end = new RfStringProperty("rfAnkRightOver", Resources.Strings.Rf_RightOverhang,
                                                            Resources.Strings.Anchors, () => this.m_rightAnker.StrOverhang, this.m_rightAnker.SetStrOverhang);
                                    if (bsimple_view)
                                        end.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return end;
                                }
                            case "rfAnkLeftBA":
                                {
                                    RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle> eka = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle>("rfAnkLeftBA",
                                                            Resources.Strings.Rf_LeftAnchor, Resources.Strings.Anchors, GetLocalizedAngles(), () => this.m_leftAnker.AnkerAngle, this.m_leftAnker.SetAnkerAngle);
                                    if (bsimple_view)
                                        eka.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return eka;
                                }
                            case "rfAnkRightBA":
                                {
                                    RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle> eke = new RfExclusiveLocalizedCollectionProperty<RfBarInstance.StandardAnkerAngle>("rfAnkRightBA",
                                                            Resources.Strings.Rf_RightAnchor, Resources.Strings.Anchors, GetLocalizedAngles(), () => this.m_rightAnker.AnkerAngle, this.m_rightAnker.SetAnkerAngle);
                                    if (bsimple_view)
                                        eke.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return eke;
                                }
                            case "rfAnkLeftLng":
                                {
                                    return new RfStringProperty("rfAnkLeftLng", Resources.Strings.Rf_LeftAnchorLength,
                                        Resources.Strings.Anchors, () => m_leftAnker.StrLength, m_leftAnker.SetStrLength);
                                }
                            case "rfAnkRightLng":
                                {
                                    return new RfStringProperty("rfAnkRightLng", Resources.Strings.Rf_RightAnchorLength,
                                        Resources.Strings.Anchors, () => m_rightAnker.StrLength, m_rightAnker.SetStrLength);
                                }
                            case "rfAnkLeftRad":
                                {
                                    RfStringProperty en7 = new RfStringProperty("rfAnkLeftRad", Resources.Strings.Rf_LeftAnchorRadius,
                                                            Resources.Strings.Anchors, () => this.m_leftAnker.StrRadius, this.m_leftAnker.SetStrRadius);
                                    if (bsimple_view)
                                        en7.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return en7;
                                }
                            case "rfAnkRightRad":
                                {
                                    RfStringProperty en8 = new RfStringProperty("rfAnkRightRad", Resources.Strings.Rf_RightAnchorRadius,
                                                            Resources.Strings.Anchors, () => this.m_rightAnker.StrRadius, this.m_rightAnker.SetStrRadius);
                                    if (bsimple_view)
                                        en8.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    return en8;
                                }
                            default:
                                break;
                        }

                        // Every remaining name depends on the meta object. When RfMetaObj is null,
                        // all of them return null.
                        RfMetaBar meta = RfMetaObj;
                        if (meta == null)
                            return null;

                        switch (sName)
                        {
                            case "rfUseInSpec":
                                {
                                    var txt = new RfBoolProperty("rfUseInSpec",
                                        Resources.Strings.Rf_IncludeInSpecification,
                                        Resources.Strings.Requisites, () => this.UseInSpecification, SetUseInSpecification);
                                    // Hidden when the meta object reports a custom count.
                                    txt.SetBrowsable(!meta.HasCustomCount);
                                    return txt;
                                }
                            case "rfObjType":
                                {
                                    // The type list comes from the meta object's specification
                                    // types. The place mode then decides whether it can be edited.
                                    RfExclusiveCollectionProperty<string> exclusive = new RfExclusiveCollectionProperty<string>("rfObjType", Resources.Strings.Type, Resources.Strings.Requisites, null, GetObjType, SetObjType);
                                    exclusive.SetValuesList(meta.GetAllSpecificationTypes());
                                    // Section, Pin and Staple lose EDIT, while Common and Clamp
                                    // keep it. Any other place mode also keeps it, because no case
                                    // removes it.
                                    switch (PlaceMode)
                                    {
                                        case BarPlaceMode.Common:
                                        case BarPlaceMode.Clamp:
                                            break;
                                        case BarPlaceMode.Section:
                                        case BarPlaceMode.Pin:
                                        case BarPlaceMode.Staple:
                                            exclusive.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                            break;
                                    }
                                    return exclusive;
                                }
                            case "rfSpecLng":
                                {
                                    string sadd = string.Empty;
                                    // In running-meters mode, a separator and unit suffix is added
                                    // to the display name.
                                    if (meta.CalcMode == RfCalculationMode.ByRunningMeters)
                                        sadd = ", " + Resources.Strings.Rf_MP;

                                    // Getter and setter go through GetSpecCalcLength and
                                    // SetSpecLength. EDIT is removed regardless of the spec length
                                    // type, while read-only depends on that type below.
                                    RfDoubleProperty retu = new RfDoubleProperty("rfSpecLng", Resources.Strings.ObjPropLenInBOM, Resources.Strings.Parameters, () => GetSpecCalcLength(), SetSpecLength);
                                    retu.RemoveExtendedAttribute(ExAttributesProperties.EDIT);
                                    retu.AddExtendedAttribute(ExAttributesProperties.GROUP);

                                    StringBuilder ib = new StringBuilder();
                                    ib.Append(Resources.Strings.ObjPropLenInBOM);
                                    ib.Append(sadd);
                                    ib.Append(" ");
                                    // The spec length type controls the suffix and read-only
                                    // state. 1 appends FromObject and makes the property
                                    // read-only, 2 appends Overridden and leaves it writable, and
                                    // any other value adds no suffix and stays writable. Example:
                                    // running meters with type 2 gives ObjPropLenInBOM + ", " +
                                    // Rf_MP + " " + Overridden.
                                    int stype = GetSpecLengthType();
                                    if (stype == 1)
                                        ib.Append(Resources.Strings.FromObject);
                                    else if (stype == 2)
                                        ib.Append(Resources.Strings.Overridden);
                                    retu.SetDisplayName(ib.ToString());
                                    retu.SetReadOnly(stype == 1);

                                    return retu;
                                }
                            default:
                                return null;
                        }
                    }
            }
        }

        /// <summary>
        /// Очищает обсервер динамических свойств
        /// </summary>
        void ClearPropertiesListeners()
        {
            // Listeners are cleared before the reference is dropped. The next
            // AddPropertiesListener then builds a fresh instance instead of reusing the cleared
            // one.
            if (null != m__listeners)
                m__listeners.ClearListeners();

            m__listeners = null;
        }

        /// <summary>
        /// Добавляет обсервер динамических свойств. Этот объект добавляется напрямую в обсервер, без создания лишней обёртки.
        /// </summary>
        /// <param name="listener">Объект для добавления</param>
        bool AddPropertiesListener(global::Pelvira.IMcDynamicProperties listener)
        {
            // The listener set is created on first use and owned by this bar. The method returns
            // whatever AddListener reports.
            if (m__listeners == null) m__listeners = new RfPropertiesListeners(this);
            return m__listeners.AddListener(listener);
        }

        /// <summary>
        /// Получить подходящие типа вида для раскладки
        /// </summary>
        internal SortedDictionary<ViewType, string> GetActualBarViewTypes()
        {
            // Keeps only the views valid for the current projection that also have a localized
            // name; any view without a name is dropped. The SortedDictionary orders the result by
            // enum value, not by the order GetViewsForProjection returns.
            var views = RfPropertiesUtils.GetLocalizedViewTypes();
            var ret = new SortedDictionary<RfBarInstance.ViewType, string>();
            foreach (var t in GetViewsForProjection(Projection))
            {
                if (views.TryGetValue(t, out string loc_name))
                    ret[t] = loc_name;
            }
            return ret;
        }

        /// <summary>
        /// Получить доступные проекции
        /// </summary>
        static SortedDictionary<RfProjectionView, string> GetActualProjectionViews()
        {
            var views = RfPropertiesUtils.GetLocalizedProjectionViews();
            // Back is removed from the localized projection map before it is returned, so Back is
            // never offered as a choice.
            views.Remove(RfProjectionView.Back);
            return views;
        }

        /// <summary>
        /// Вычисляет суммарную площадь сечений всех выделенных арматурных стержней
        /// </summary>
        /// <returns>Суммарная площадь сечения всех стержней</returns>
        public static double GetAllSelectedArea()
        {
            // Reads the global current selection, so the result does not depend on which bar asks.
            // Ids that are not bars are skipped, and an empty selection gives 0.
            var selectedIds = McObjectManager.SelectionSet.CurrentSelection;
            double totalArea = 0.0;
            foreach (var id in selectedIds)
            {
                var bar = id.GetObjectOfType<RfBarInstance>();
                if (bar == null)
                    continue;

                totalArea += bar.GetSectionArea();
            }

            return totalArea;
        }

        /// <summary>
        /// Builds a new map on each call; the combined entry joins the position and diameter-class
        /// labels with " / ".
        /// </summary>
        public static SortedDictionary<RfBarMarkType, string> GetLocalizedMarkTypes()
        {
            return new SortedDictionary<RfBarMarkType, string>()
            {
                { RfBarMarkType.None, Resources.Strings.None },
                { RfBarMarkType.NotePosition, Resources.Strings.Position  },
                { RfBarMarkType.NoteDiameterClass, Resources.Strings.Rf_DiameterClass },
                { RfBarMarkType.NoteDiameterClassLength, Resources.Strings.Rf_DiameterClassLength },
                { RfBarMarkType.NotePositionDiameterClass, string.Format("{0} / {1}", Resources.Strings.Position, Resources.Strings.Rf_DiameterClass) }
            };
        }

        /// <summary>
        /// Get localized string names for standard angles
        /// </summary>
        static OrderedDictionary<RfBarInstance.StandardAnkerAngle, string> GetLocalizedAngles()
        {
            // An OrderedDictionary keeps this insertion order for the UI: None first, then the
            // positive angles ascending, then the negative ones.
            return new OrderedDictionary<RfBarInstance.StandardAnkerAngle, string>
            {
                [RfBarInstance.StandardAnkerAngle.None] = Resources.Strings.Rf_ExclusiveNone,

                [RfBarInstance.StandardAnkerAngle.r45] = "45" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.r90] = "90" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.r135] = "135" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.r180] = "180" + Resources.Strings.Rf_DegSign,

                [RfBarInstance.StandardAnkerAngle.rM45] = "-45" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.rM90] = "-90" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.rM135] = "-135" + Resources.Strings.Rf_DegSign,
                [RfBarInstance.StandardAnkerAngle.rM180] = "-180" + Resources.Strings.Rf_DegSign
            };
        }

        /// <summary>
        /// Обновление <see cref="m_leftAnker"/> и <see cref="m_rightAnker"/> по узлам геометрии
        /// </summary>
        private void UpdateAnkersByKnots()
        {
            // The left anchor follows the first knot when there is at least one point. The right
            // anchor follows the last knot only when there are at least two, so a one-point bar
            // updates only the left anchor.
            if (PointsCount > 0)
                LeftAnker.SetByKnot(GetKnot(0));

            if (PointsCount > 1)
                RightAnker.SetByKnot(GetLastKnot());
        }

        #endregion

        #region public static
        /// <summary>
        /// Снаплен ли объект радиусом
        /// </summary>
        /// <param name="ir">целый объект захвата</param>
        /// <param name="rRadius">собственно радиус</param>
        /// <param name="ptCenter">центр окружности</param>
        /// <param name="id">ID arc entity</param>
        public static bool IsSnapToCircle(InputEventArgs ir, ref double rRadius, ref Point3d ptCenter,
            out McObjectId id)
        {
            // id is Null on every false return. rRadius and ptCenter are only overwritten once an
            // arc is found.
            id = McObjectId.Null;
            CircArc3d circ = null;

            // For assembly occurrences the arc comes from the snap's geometry parameter; for every
            // other object it comes from the snapped geometry directly.
            if (ir.SnapedObjectId.IdentifiesObjectOfType<KmAsmOccInst>())
            {
                if (ir.GeomParam == null || ir.GeomParam.IsNull) return false;
                var geom = ir.GeomParam.GetGeometry();
                if (geom == null) return false;
                circ = geom.CircArc;
            }
            else
            {
                if (ir.Geometry == null || ir.Geometry.GeometryType == EntityGeomType.kNull) return false;
                circ = ir.Geometry.CircArc;
            }

            if (null == circ) return false;

            // Radius and centre are set before the owner id is resolved. The method returns true
            // whenever an arc was found, even if id stays Null.
            rRadius = circ.Radius;
            ptCenter = circ.Center;

            // Maps an object id to itself only when it qualifies as a circle source. A bar
            // qualifies only in the Section projection, and grids and areas only outside it. A
            // distribution qualifies when a bar lies near the input point in its current
            // projection, and plain geometry when it holds an arc. Anything else maps to Null.
            var getEntId = new Func<McObjectId, McObjectId>(inId =>
            {
                var ret = McObjectId.Null;
                if (inId.IdentifiesObjectOfType<RfBarInstance>())
                {
                    var bar = inId.GetObjectOfType<RfBarInstance>();
                    if (bar.Projection == RfProjectionView.Section) ret = bar.ID;
                }
                else if (inId.IdentifiesObjectOfType<RfGridInstance>())
                {
                    var bar = inId.GetObjectOfType<RfGridInstance>();
                    if (bar.Projection != RfProjectionView.Section) ret = bar.ID;
                }
                else if (inId.IdentifiesObjectOfType<RfAreaInstance>())
                {
                    var bar = inId.GetObjectOfType<RfAreaInstance>();
                    if (bar.Projection != RfProjectionView.Section) ret = bar.ID;
                }
                else if (inId.IdentifiesObjectOfType<RfDistributionInstance>())
                {
                    var bar = inId.GetObjectOfType<RfDistributionInstance>();
                    if (bar.GetClosestBarIndexForCurrentProjection(ir.Point) > -1)
                        ret = bar.ID;
                }
                else if (inId.IdentifiesObjectOfType<DbGeometry>())
                {
                    var bar = inId.GetObjectOfType<DbGeometry>();
                    if (bar.Geometry.CircArc != null) ret = bar.ID;
                }

                return ret;
            });

            var snId = ir.SnapedObjectId;
            // For an occurrence, the source object at the arc centre is tested. id then receives
            // the occurrence's own id rather than the source's.
            if (snId.IdentifiesObjectOfType<KmAsmOccInst>())
            {
                var occAsm = snId.GetObjectOfType<KmAsmOccInst>();
                var occSrcId = occAsm.GetSrcObjectByPoint(ptCenter);
                occSrcId = getEntId(occSrcId);
                if (!occSrcId.IsNull)
                    id = occAsm.ID;
            }
            else
            {
                id = getEntId(snId);
            }

            return true;
        }
        /// <summary>
        /// Возвращает стержни-сечения с несовпадающими центрами из переданных Id
        /// </summary>
        /// <param name="objIds">Переданные Id объектов</param>
        private static System.Collections.Generic.List<RfBarInstance> GetBarSections(System.Collections.Generic.IEnumerable<McObjectId> objIds)
        {
            System.Collections.Generic.List<RfBarInstance> refinedBars = new System.Collections.Generic.List<RfBarInstance>();
            // A null input gives an empty list rather than null.
            if (objIds == null)
                return refinedBars;

            // Выделим из общего списка по типу
            System.Collections.Generic.Queue<RfBarInstance> barsToRefine = new System.Collections.Generic.Queue<RfBarInstance>();
            // Only ids that resolve to bars with IsSection set are queued; every other id is
            // ignored.
            foreach (var objId in objIds)
            {
                RfBarInstance bar = objId.GetObjectOfType<RfBarInstance>();
                if (bar != null && bar.IsSection)
                {
                    barsToRefine.Enqueue(bar);
                }
            }

            // Уберем те стержни, у которых центр совпадает с центром другого стержня в списке

            Tolerance tol = new Tolerance(0.5);
            
            // A dequeued bar is kept only if no bar still queued has its centre within the 0.5
            // tolerance, so the last bar of a coinciding group survives. Example: A, B and C where
            // A and C share a centre. A is dropped because C is still queued, then B and C are
            // both kept.
            while (barsToRefine.Count > 0)
            {
                var curBar = barsToRefine.Dequeue();
                Point3d ptCurCenter = curBar.GetSectionCenter();
                if (!barsToRefine.Any(bar => ptCurCenter.IsEqualTo(bar.GetSectionCenter(), tol)))
                    refinedBars.Add(curBar);
            }
            
            return refinedBars;
        }
        #endregion

        #region  IO
        /// <summary>
        /// Записать состояние в хранилище
        /// </summary>
        /// <param name="rs"></param>
        public void WriteToRegister(RegStorage rs)
        {
            // A null storage writes nothing.
            if (rs == null)
                return;
            
            // One try covers every write, so an exception is only reported and the keys after the
            // failing one are not written.
            try
            {
                // Enums are stored as their integer values and read back with casts in
                // ReadFromRegister.
                rs["m_viewType"] = (int)m_viewType;
                rs["m_sProtlayer"] = StrProtectiveLayer;
                rs["m_sStandard"] = m_sStandard;
                rs["m_sStandardClass"] = m_sStandardClass;
                rs["Diameter"] = Diameter;
                rs["StrBendRadius"] = StrBendRadius;
                rs["MarkType"] = (int)MarkType;
                rs["UseInSpecification"] = UseInSpecification;
                rs["SubTypeId"] = GetSubTypeId();
                rs["CalculationMode"] = (int)CalculationMode;
                // CutMode is written only when the property can be obtained, for example not when
                // _GetProperty returns null because the project is not ready.
                var p = GetProperty("CutMode");
                if (p != null) rs["OverlayOptionsA"] = p.GetValue();
                rs["PlFromCenter"] = m_bProtLayerFromCenter;
                // Length is always written, but ReadFromRegister applies it only when this flag is
                // true.
                rs["LngInitByUser"] = s_bLengthInitByUser;
                rs["Length"] = Length;
                rs["SyncGeom"] = GetSyncGeom();
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        /// <summary>
        /// Загружает состояние из хранилища
        /// </summary>
        /// <param name="rs"></param>
        public void ReadFromRegister(RegStorage rs)
        {
            // A null storage leaves the bar unchanged.
            if (rs == null)
                return;

            // A Section bar defaults to CircleAndCross, and every other place mode defaults to
            // Line.
            var defViewType = PlaceMode == BarPlaceMode.Section ? ViewType.CircleAndCross : ViewType.Line;

            // The view is read in its own try, so a bad stored value falls back to the default
            // without stopping the reads below.
            try
            {   
                this.View = (ViewType)rs.GetIntOrDefault("m_viewType", (int)defViewType);
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
                this.View = defViewType;
            }

            // The default CutMode value is 1 for Common and Section and 2 for the other place
            // modes. It is used only when the storage has no value.
            int otysc = (PlaceMode == BarPlaceMode.Common || PlaceMode == BarPlaceMode.Section) ? 1 : 2;

            try
            {
                // The CutMode restore has its own try, so a failure here is only reported and the
                // later reads still run.
                var p = GetProperty("CutMode");
                if (p != null)
                {
                    var enum_value = rs.GetValueOrDefault("OverlayOptionsA", otysc);
                    p.SetValue(enum_value);
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }

            // Fallback standard, class and diameter used for keys missing from the storage.
            var strstand = BAR_STANDARD_34028_2016;
            var strclass = "А400";
            var ddiam = 12d;

            var spt = string.Empty;
            // Clamp, Pin and Staple get a fixed subtype id; the other modes leave spt empty.
            switch (PlaceMode)
            {
                case BarPlaceMode.Clamp:
                    spt = "Clamp";
                    break;
                case BarPlaceMode.Pin:
                    spt = "Stud";
                    break;
                case BarPlaceMode.Staple:
                    spt = "Claw";
                    break;
                case BarPlaceMode.Common:
                case BarPlaceMode.Section:
                default:
                    break;
            }

            // Clamp, pin and staple bars use a different fallback class and diameter of 6 instead
            // of 12.
            if (false == string.IsNullOrEmpty(spt))
            {
                strstand = BAR_STANDARD_34028_2016;
                strclass = "А240";
                ddiam = 6d;
            }

            // One try covers all remaining reads. A failure keeps the values already assigned and
            // skips the rest. The diameter is applied after the standard and class have been
            // restored.
            try
            {
                // задание по вариантам
                StrProtectiveLayer = rs.GetStringOrDefault("m_sProtlayer", "0");
                Standard = rs.GetStringOrDefault("m_sStandard", strstand);
                StandardClass = rs.GetStringOrDefault("m_sStandardClass", strclass);
                SetDiameterByGost(rs.GetDoubleOrDefault("Diameter", ddiam));
                StrBendRadius = rs.GetStringOrDefault("StrBendRadius", "1.5d");
                UseInSpecification = rs.GetBoolOrDefault("UseInSpecification", true);
                SetSyncGeom(rs.GetBoolOrDefault("SyncGeom", true));
                MarkType = (RfBarMarkType)rs.GetIntOrDefault("MarkType", (int)RfBarMarkType.None);
                // A fixed subtype from the place mode overrides any stored SubTypeId. Otherwise
                // the stored value is used, and Convert.ToString turns a missing null entry into
                // an empty string.
                if (!string.IsNullOrEmpty(spt))
                    SetSubTypeId(spt);
                else
                {
                    var subtypeid = Convert.ToString(rs["SubTypeId"]);
                    SetSubTypeId(subtypeid);
                }
                CalculationMode = (RfCalculationMode)rs.GetIntOrDefault("CalculationMode", (int)RfCalculationMode.ByDirectMass);
                this.ProtLayerFromCenter = rs.GetBoolOrDefault("PlFromCenter", false);
                s_bLengthInitByUser = rs.GetBoolOrDefault("LngInitByUser", false);
                // The stored length, with 100.0 as the fallback, is applied only when it was
                // marked as set by the user.
                if (s_bLengthInitByUser)
                {
                    SetLength(rs.GetDoubleOrDefault("Length", 100.0));
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }
        #endregion
    }
}
