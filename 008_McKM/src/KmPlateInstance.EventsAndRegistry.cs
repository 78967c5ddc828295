/*
 * Keeps a plate instance tied to its project tree, its host view and its registry defaults. The
 * instance reaches its plate, metaplate, view and group by walking up from the entity's project
 * node. The event handlers fix up view links, mark notes and saved ids when the entity is
 * transferred, duplicated or moved between projects. The TryModify overloads all go through the
 * mask-based override, which records geometry changes for both the 2D entity and the 3D solid. The
 * solid body is built by extruding the plate contour. The registry methods copy a fixed set of
 * properties and standard-part parameters to and from the "Plate" storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Projects;
using Pelvira.Objects;
using Pelvira.Constants;
using Pelvira.Mc3D;
using Pelvira.DataServices;
using Pelvira.CustomObjectBase;

using McKM.UI;
using McKM.UI.ViewModels;
using Renlelia.Settings;

namespace McKM
{
    public partial class KmPlateInstance :
        McOverlappedBase,
        I3dQueryable,
        IMcDynamicProperties,
        IAreaObject,
        IKmGenericObjInst,
        IKmObjectWithSolidBody,
        IMcParameterRedefinitions
    {
        /// <summary>
        /// Public and mutable static, so one value is shared by every plate instance.
        /// </summary>
        public static int TechFilterIndex = 101;

        #region Hatching

        /// <summary>
        /// Replaces any existing hatch settings with a new hatch at a 45 degree angle (PI/4) and
        /// spacing 4. The gradient name is taken from the current m_gradientType, so that field
        /// must already hold the wanted type.
        /// </summary>
        private void SetDefaultHatchSettings()
        {
            m_hatchSettings = new EntityGeometry(new Hatch());
            Hatch hatch = m_hatchSettings.HatchGeom;
            hatch.Angle = Math.PI / 4;
            hatch.Spacing = 4;
            m_hatchSettings.LineType = LineTypes.ByObject;
            m_hatchSettings.Weight = LineWeights.ByLayer;
            m_hatchSettings.HatchGeom.GradientName = GetGradientName(m_gradientType);
        }

        /// <summary>
        /// A null string returns false and leaves the settings unchanged. Otherwise the parsed
        /// geometry goes to the overload below, which also rejects null.
        /// </summary>
        public bool SetHatchSettings(string value)
        {
            if (value == null) return false;
            EntityGeometry geom = EntityGeometry.FromHatchParamString(value);
            return SetHatchSettings(geom);
        }

        /// <summary>
        /// The modification is recorded before the settings are swapped, so the change is flagged
        /// as a geometry change. Other instances are refreshed only when
        /// KmProjAdapter.IsSyncPropsNow is false.
        /// </summary>
        public bool SetHatchSettings(EntityGeometry hatch)
        {
            if (hatch == null) return false;
            if (!TryModify()) return false;
            m_hatchSettings = hatch;
            if (!KmProjAdapter.IsSyncPropsNow) UpdateAllInstances();
            return true;
        }

        #endregion // Hatching

        #region IKm3dObject

        public McDbEntity GetDbEntity()
        {
            return DbEntity;
        }

        /// <summary>
        /// Returns the pieces that DbEntity.Explode produces for the current entity.
        /// </summary>
        public List<EntityGeometry> GetEditGeoms()
        {
            return DbEntity.Explode();
        }
        #endregion //IKm3dObject

        /// <summary>
        /// Реализация интерфейса IKmGenericObjInst
        /// </summary>
        public IKmGenericObj KmO => PlateObj;

        /// <summary>
        /// Walks two levels up from the entity's object node (its insertion node, then that node's
        /// parent) and wraps that node as a KmPlate. It returns null when the entity has no project
        /// node. Any exception raised along the walk is swallowed and also gives null.
        /// </summary>
        public KmPlate PlateObj
        {
            get
            {
                try
                {
                    McObjNode objNode = DbEntity.ProjectNode;
                    if (objNode == null) return null;
                    return new KmPlate(objNode.Parent.Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Starts from the same plate node as PlateObj and looks at its "BoundPlates" groups. A
        /// metaplate is built only when there is exactly one such group, from that group's parent
        /// node. Zero groups, several groups, or an exception all return null.
        /// </summary>
        public KmMetaPlate MetaPlate
        {
            get
            {
                try
                {
                    McObjNode objNode = DbEntity.ProjectNode;
                    if (objNode == null) return null;
                    List<McNodeGroup> grps = objNode.Parent.Parent.GroupedBy("BoundPlates");
                    if (grps == null || grps.Count != 1) return null;
                    return new KmMetaPlate(grps[0].Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Uses the host view's group when there is a host view. Without one, it falls back to the
        /// plate's own host group, or null when the plate can't be reached either.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance vInst = HostViewInst;
                if (vInst == null)
                {
                    KmPlate plate = PlateObj;
                    if (plate == null) return null;
                    return plate.HostGroup;
                }
                return vInst.HostKmGroup;
            }
        }

        /// <summary>
        /// True only when all three hold: a host view exists, it is a 2D simple projection, and it
        /// has schematic presentation turned on for objects.
        /// </summary>
        public bool IsShematicPresentTypeInProj
        {
            get
            {
                KmViewInstance vInst = HostViewInst;
                return (vInst != null && vInst.ViewType == KmView.KmViewType.k2dSimpleProj && vInst.ShematicPresentTypeForObject);
            }
        }
        public bool Is2dExactProjection
        {
            get => m_bIs2dExactProjection;
            // Setting the same value does nothing. Otherwise TryModify(0u) records a non-geometry
            // change before the field is written.
            set
            {
                if (m_bIs2dExactProjection == value) return;
                TryModify(0u);
                m_bIs2dExactProjection = value;
            }

        }

        /// <summary>
        /// Resolves the host view lazily, and the getter can change state. When both stored ids are
        /// null and the entity has an ID, it walks object node, insertion node, the first
        /// "InclKmIns" group, that group's parent project node, and that node's first object node.
        /// The resulting id is cached in m_IdHostView. Exceptions during the walk are ignored, so
        /// the cache stays null.
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    if (!ID.IsNull)
                    {
                        try
                        {
                            McObjNode objNode = DbEntity.ProjectNode;
                            if (objNode != null)
                            {
                                McInsertionNode insNode = objNode.Parent;
                                if (insNode != null)
                                {
                                    List<McNodeGroup> grps = insNode.GroupedBy("InclKmIns");
                                    if (grps != null && grps.Count > 0)
                                    {
                                        McPrjNode prjNode = grps[0].Parent;
                                        if (prjNode != null)
                                        {
                                            McObjNode viewObjNode = prjNode.GetFirstObjectNode();
                                            if (viewObjNode != null)
                                                m_IdHostView = viewObjNode.GetDBObjectID(false);
                                        }

                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
                McObjectId moId = m_IdHostView;
                // A temporary host view id, when set, overrides the persistent one.
                if (!m__IdTempHostView.IsNull)
                    moId = m__IdTempHostView;
                // Returns null when the id does not resolve to a KmViewInstance.
                KmViewInstance viewInst = (moId.GetObject() as McEntity) as KmViewInstance;
                return viewInst;
            }
        }
        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }
        /// <summary>
        /// A null view is accepted only while this object is being copied; in that case both the
        /// persistent and temporary view ids are cleared. Otherwise the plate is detached from its
        /// current view's KmV, the new view id is stored, and the plate is added to the new view's
        /// KmV. A 3D plate then takes the group's assembly colour, and any mark note is
        /// re-referenced to the new view.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (KmMain.IsObjectInCopyProcessing(ID))
                {
                    TryModify(false);
                    m__IdTempHostView = McObjectId.Null;
                    m_IdHostView = McObjectId.Null;
                    return true;
                }
                else return false;
            }
 
            KmPlate plate = PlateObj;
            KmViewInstance oldViewInst = HostViewInst;
            // Despite its name, oldView is the KmV of the view passed in, not of the current host
            // view.
            KmView oldView = viewInst.KmV;
            // Re-setting the same view returns true without changes when that view has no KmV or
            // its KmV already contains the plate.
            if (oldViewInst != null && oldViewInst.ID == viewInst.ID)
            {
                if (oldView == null || (oldView != null &&
                    oldView.Contains(plate) > 0))
                    return true;
            }
            // A 2D plate can't go into a 3D view, or the reverse. This is checked before anything
            // is modified.
            if (this.Is3d != viewInst.Is3d) return false;
            if(!TryModify(false)) return false;
            if (oldViewInst != null)
            {
                // The plate is removed from the previous view's KmV before the new id is stored,
                // so it is never listed by both views.
                oldViewInst.KmV.RemoveKmObjectById(ID, oldViewInst);
            }
            m_IdHostView = viewInst.ID;
            oldView?.AddKmObjectById(ID);
            KmGroup grp = viewInst.HostKmGroup;
            if (Is3d && grp != null)
                DbEntity.Color = grp.AsmColor;
            // The old view is passed along so the mark note can move from it to the new view.
            if (!m_MarkNoteID.IsNull)
                viewInst.RefDerefDesignObject(m_MarkNoteID, oldViewInst);
            return true;
        }

        /// <summary>
        /// Changes nothing. It returns true only when the current host group's project node has the
        /// same ID as newGrp's. Any null along that chain throws, the exception is caught, and the
        /// result is false.
        /// </summary>
        private bool _ChangeHostKmGroup(KmGroup newGrp)
        {
            try
            {
                if (HostViewInst.HostKmGroup.PrjNode.ID == newGrp.PrjNode.ID)
                    return true;
            }
            catch { }
            return false;
        }

        public override hresult OnEventEx(EventsEx ev, object param1, object param2)
        {
            switch (ev)
            {
                // Runs after a transfer such as a copy or a paste. If the source project and the
                // current project don't match, the object is queued for erasing and the transfer
                // is aborted.
                case EventsEx.Transfered:
                    {
                        if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID))
                        {
                            KmMain.RegObjectToEnsureErasing(ID);
                            return hresult.e_Abort;
                        }
                        else if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.MoveCopy || (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.MoveCopy && McDocumentsManager.GetActiveSheet() == DbEntity.Document))
                        {
                            // param1 maps old ids to new ids. The mark note link is kept only when
                            // its id is among the new ids; otherwise it is cleared.
                            Dictionary<McObjectId, McObjectId> replaceIds = (Dictionary<McObjectId, McObjectId>)param1;
                            if (!replaceIds.ContainsValue(m_MarkNoteID))
                                m_MarkNoteID = McObjectId.Null;
                            // The plate is detached when it has no project node. It is also
                            // detached when it has no stored host view and the resolved view is
                            // missing or lies in another document. When m_IdHostView is set,
                            // hostViewInst stays null and the non-detach branch uses TryModify
                            // instead of Redraw.
                            bool bDetachFromView = (DbEntity.ProjectNode == null);
                            KmViewInstance hostViewInst = null;
                            if (!bDetachFromView && m_IdHostView.IsNull)
                            {
                                hostViewInst = HostViewInst;
                                if (hostViewInst == null || hostViewInst.DbEntity.DocumentID != DbEntity.DocumentID)
                                    bDetachFromView = true;
                            }
                            if (bDetachFromView)
                            {
                                // Erases the insertion node when there is one, otherwise the
                                // object node itself. Both view ids are then cleared, and the
                                // object is registered as copied with an identity matrix.
                                if (DbEntity.ProjectNode != null)
                                {
                                    McInsertionNode insNode = DbEntity.ProjectNode.Parent;
                                    if (insNode != null)
                                    {
                                        insNode.Erase(false);
                                    }
                                    else DbEntity.ProjectNode.Erase(false);
                                }
                                m__IdTempHostView = McObjectId.Null;
                                m_IdHostView = McObjectId.Null;
                                Matrix3d identity = Matrix3d.Identity;
                                KmMain.RegCopiedObject(m__strID, ID, ref identity);
                            }
                            else
                            {
                                if (!m_IdHostView.IsNull)
                                    TryModify(true);
                                else
                                    hostViewInst.Redraw(false);
                                // The old id string from m__strID is registered against the new ID
                                // before m__strID is overwritten below.
                                KmMain.RegCutObject(m__strID, ID); // запоминаем исходный Id объекта для обработки дерева
                                if ((int)McContext.PlatformID == (int)Pelvira.PlatformID.Web)
                                {
                                    RebuildMarkNote();
                                }
                            }
                            // Stores the current ID string, which the next transfer uses as the
                            // "from" id.
                            m__strID = ID.ToString();
                            break;
                        }
                        return base.OnEventEx(ev, param1, param2);
                    }
                default: return base.OnEventEx(ev, param1, param2);
            }
            // Only the handled Transfered path reaches here; the base handler is not called on
            // that path.
            return hresult.s_Ok;
        }

        public override hresult OnEvent(Events ev, object param)
        {
            switch (ev)
            {
                // A duplicate is always marked as a geometry change. When the standard material
                // has changed, the plate's StandardOfMaterial is pushed to the metaplate, unless
                // parameter 22001 is among the redefined parameters. An empty redefined list
                // counts as not redefined.
                case Events.Duplicated:
                    {
                        TryModify(true);
                        if (KmMain.IsStdMaterialChanged)  // чтобы не все объекты обновлять
                        {
                            List<int> param_all = DbEntity.Params.GetRedefined();
                            if (param_all != null)
                            {
                                if (param_all.Count < 1
                                    || !param_all.Contains(22001))
                                {
                                    // синхронизируем стандартный материал metaplate
                                    if (MetaPlate != null)
                                    {
                                        MetaPlate.SetStdOfMaterial(StandardOfMaterial);
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Both scale events only rescale the mark note identified by m_MarkNoteID.
                case Events.ScaleChanged:
                    {
                        KmOnlyTextNote.UpdateScale(m_MarkNoteID);
                        break;
                    }
                case Events.DScaleChanged:
                    {
                        KmOnlyTextNote.UpdateScale(m_MarkNoteID);
                        break;
                    }
                // Marks a geometry change on every project change. The metaplate is refreshed from
                // this instance's template only under the "pr" and "mcpr" commands; the command
                // name is lowercased first, so case does not matter.
                case Events.ProjectChanged:
                    {
                        TryModify(true);
                        string strCmdName = KmMain.CurrentCommandName.ToLower();
                        if (strCmdName == "pr" || strCmdName == "mcpr")
                        {
                            McParamManager.GetStringParam(22001);
                            KmMetaPlate metaPlate = MetaPlate;
                            if (metaPlate != null)
                            {
                                metaPlate.UpdateByTemplate(this, true);
                            }
                        }
                        break;
                    }
                case Events.AfterAdd:
                    {
                        // Records the ID string so that a later Transfered event knows the source
                        // id.
                        m__strID = ID.ToString();
                        break;
                    }
                default: return base.OnEvent(ev, param);
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Always flags a geometry change and always returns true.
        /// </summary>
        public bool TryModify()
        {
            TryModify(true);
            return true;
        }

        /// <summary>
        /// The base class is always notified first. Only when the mask contains the Geom bit does
        /// the method mark the 3D solid's GeomChanged (3D plates only), set m_bGeomChanged, and add
        /// the Geom flag to DbEntity. For example, a mask of 0u reaches the base call only.
        /// </summary>
        public override void TryModify(UInt32 changesMask)
        {
            base.TryModify(changesMask);
            bool bGeomChanged = ((changesMask & (uint)McDbObject.ObjChangesType.Geom) != 0);
            if(Is3d && bGeomChanged)
            {
                m_3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;
            }
            if(bGeomChanged)
            {
                m_bGeomChanged = true;
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }
        }

        /// <summary>
        /// Maps true to the Geom mask and false to 0u, and always returns true.
        /// </summary>
        public bool TryModify(bool bGeomChanged)
        {
            TryModify(bGeomChanged ? (uint)McDbObject.ObjChangesType.Geom : 0u);
            return true;
        }

        #region part props
        /// <summary>
        /// Clears the flag, then rebuilds the designation so it reflects the change. The same
        /// applies to the length variant below.
        /// </summary>
        internal void Clear_InitialWidthIsSet()
        {
            m__bInitialWidthIsSet = false;
            UpdateDesignation();
        }

        internal void Clear_InitialLengthIsSet()
        {
            m__bInitialLengthIsSet = false;
            UpdateDesignation();
        }
        #endregion

        #region 3d implementation
        #region IKmObjectWithSolidBody
       
        /// <summary>
        /// Returns the current body without building it, so the body may be empty.
        /// </summary>
        public SolidBody GetSolidBody()
        {
            return GetSolidBody(false);
        }

        /// <summary>
        /// The body is cleared and rebuilt from scratch. Fillets are approximated for every contour
        /// type except Curved. NextFeatureID is set before the extrusion so the feature takes the
        /// model id. Curved plates extrude by Width, others by Thickness; for example, a
        /// rectangular plate with Thickness 10 gives a 10-unit slab along Z. Cuts are applied
        /// whatever the extrusion returned, and the result reports only the extrusion.
        /// </summary>
        public bool BuildSolidBody(SolidBody solidBody)
        {
            if (solidBody == null) return false;

            solidBody.Clear();

            bool bNeedApproximateFillet = (m_contourType != KmPlate.ContourType.Curved);
            List<EntityGeometry> geoCountour = MakePlateGeometry(false, bNeedApproximateFillet);
            solidBody.NextFeatureID = m_3dImpl.ModelID;
            double height = (m_contourType == KmPlate.ContourType.Curved) ? Width : Thickness;
            bool res = solidBody.Extrude(geoCountour, Vector3d.ZAxis, height, BoolOperType.kJoin);
            
            if (m_3dCuttingService != null)
                m_3dCuttingService.CutSolidBody(solidBody);
            
            return res;
        }

        /// <summary>
        /// The body is built only when asked and when it is empty. Any exception returns null.
        /// </summary>
        public SolidBody GetSolidBody(bool bAlsoBuildIt)
        {
            try
            {
                SolidBody body = m_3dImpl.GetSolidBody();
                if (bAlsoBuildIt && body.IsEmpty) BuildSolidBody(body);
                return body;
            }
            catch { }
            return null;
        }
        #endregion // IKmObjectWithSolidBody
    #endregion // 3d implementation

        #region Conditionals supporting

        public bool HasConditionalView => false;
        #endregion // Conditionals supporting

        #region Registry supporting
        /// <summary>
        /// Public static array; its elements can be changed by any caller.
        /// </summary>
        public static string[] PublicPropertySystemNames = new string[]
        {
            "objType",
            "plateStdStandard",
            "plDes",
            "plateMaterial",
            "plateMStandard",
            "plateLength",
            "plateWidth",
            "plateThickness",
            "plateArea",
            "rad",
            "lineOnProj",
            "fillType",
            "typeGradientFill",
            "color1",
            "color2",
            "backClr",
            "hatchProp",
            "plateView",
            "plateCntTyp",
            "objInsAlignType",
            "prtMainCentralAxes",
            "prtpos",
            "plateMass",
            "plateInSpec",
            "unitsMeas",
            "allProfilesArea",
            "accountAsType",
            "plateMarkNoteType",
            "plateMarkContentType",
            "_plateSyncProp",
            "stduid",
            "geom",
            "sclnum",
        };

		internal static long _sPlateUID_TU_36_26_11_5_89 = 5460401543682660961L;
        internal static long _sPlateUID_GOST_8568_77 = 5191166134606157656L;
        internal static long _sPlateUID_GOST_14918_80 = 5760438453484717746L;
        /// <summary>
        /// Returns a new list on each call, naming the properties that WriteToRegistry and
        /// ReadFromRegistry copy. "plateName" and "plateDesignation" have no case in
        /// GetDefaultPropertyValue, so their default is an empty string.
        /// </summary>
        public List<string> GetPropertyNamesFromRegistry()
        {
            return new List<string>
            {
                "plateMaterial",
                "plateCntTyp",
                "plateView",
                "objInsAlignType",
                "plateLength",
                "plateWidth",
                "plateThickness",
                "prtMainCentralAxes",
                "plateMarkNoteType",
                "plateMarkContentType",
                "plateInSpec",
                "plateName",
                "plateDesignation",
                "objType"
            };
        }

        /// <summary>
        /// Returns true for any non-empty name, including names with no case, which get an empty
        /// string. It returns false only for a null or empty name, or for "objType" when there is
        /// no project.
        /// </summary>
        public bool GetDefaultPropertyValue(string strPropName, out string strDefPropValue)
        {
            strDefPropValue = string.Empty;
            if (string.IsNullOrEmpty(strPropName)) return false;
            switch (strPropName)
            {
            // Takes the entry from the current standard's material list that compares equal to
            // sDef. If the list has no such entry, FirstOrDefault leaves the default null.
            case "plateMaterial":
                {
                    const string sDef = "С245";
                    strDefPropValue =
                        McKM.UI.MaterialStore.MaterialListForCurrentStandard.FirstOrDefault(
                            m => string.Compare(m, sDef) == 0);
                    break;
                }
            // The default alignment depends on the contour: Curved gives centre, Rect gives
            // left-bottom, and any other contour gives undefined.
            case "objInsAlignType":
            {
                if(ContourType == KmPlate.ContourType.Curved)
                    strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kOnCenter);
                else if(ContourType == KmPlate.ContourType.Rect)
                    strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftBottom);
                else
                    strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kUndef);
                break;
            }
            case "plateCntTyp":
            {
                    strDefPropValue = KmPlate.PlateCntTypeToString(KmPlate.ContourType.Rect);
                    break;
            }
            case "plateThickness":
                {
                    strDefPropValue = "10";
                    break;
                }
            // A zero default for both length and width.
            case "plateLength":
            case "plateWidth":
                {
                    strDefPropValue = "0";
                    break;
                }
            // Curved plates default to the bottom view; all other contours default to the front
            // view.
            case "plateView":
                {
                    strDefPropValue = ContourType == KmPlate.ContourType.Curved ? 
                        KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Bottom) : 
                        KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Front);
                    break;
                }
            case "prtMainCentralAxes":
                {
                    strDefPropValue = false.ToString();
                    break;
                }
            case "plateMarkNoteType":
                {
                    strDefPropValue = KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote);
                    break;
                }
            case "plateMarkContentType":
                {
                    strDefPropValue = KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kThickness);
                    break;
                }
            case "objType":
                {
                    KmProject prj = KmProj;
                    if (prj == null) return false;
                    const string sPlate = "Plate";
                    strDefPropValue = prj.GetLocalizedObjectTypeByObjTypeID(sPlate);
                    break;
                }
            // This and "UniqBoE" are not in the registry list, so only other callers of this
            // method get these defaults.
            case "IncludeInCalc":
            {
                    strDefPropValue = true.ToString();
                    break;
            }
            case "UniqBoE":
            {
                    strDefPropValue = true.ToString();
                    break;
            }
            }
            return true;
        }

        /// <summary>
        /// Each registry property with a non-null value is written to the "Plate" storage. Then a
        /// copy of the cached standard part is set to this plate's thickness through parameter "t"
        /// and updated, and its "PrmCodes" (default "0:0") is stored. If the part is missing or
        /// won't take the thickness, the property values are already written but none of the
        /// parameter entries are.
        /// </summary>
        public void WriteToRegistry()
        {
            var rs = KmDialogsUtils.GetRegStorage(new string[] { "Plate" });
            if (rs == null) return;
            // свойства в регистр для формы редактирования свойств
            foreach (string sPropName in GetPropertyNamesFromRegistry())
            {
                var p = GetProperty(sPropName);
                if (p == null) continue;
                var v = p.GetValue();
                if (v == null) continue;
                rs[sPropName] = v;
            }
            // параметры в регистр для формы КМ_ПЛАСТИНА
            var part = KmMain.ParametricCache.GetCopy(m_uidStdPart);
            if (part == null) return;
            var val = new ExValue("t", m_rThickness);
            if (!part.Change(val, false)) return;
            part.DbEntity.Update();
            var codes = (string)part.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
            rs["elementID"] = m_uidStdPart;
            rs["PrmCodes"] = codes;
            rs["InitialWidthIsSet"] = m__bInitialWidthIsSet;
            rs["InitialLengthIsSet"] = m__bInitialLengthIsSet;
        }

        /// <summary>
        /// Properties are applied first, from stored values or from defaults, and only then the
        /// standard part. The element id falls back to sDefaultElementID. Convert.ToInt64 throws on
        /// a stored id that is not a number.
        /// </summary>
        public void ReadFromRegistry()
        {
            var rs = KmDialogsUtils.GetRegStorage(new string[] { "Plate" });
            if (rs == null) return;
            // свойства из регистра из формы редактирования свойств
            foreach (string sPropName in GetPropertyNamesFromRegistry())
            {
                SetPropFromRegistry(rs, sPropName);
            }
            // параметры из регистра из формы КМ_ПЛАСТИНА
            const string sDefaultElementID = "4802255812458478080";
            string strElementID = rs.GetStringOrDefault("elementID", sDefaultElementID);
            var part = KmMain.ParametricCache.GetCopy(System.Convert.ToInt64(strElementID));
            if (part == null) return;
            var paramRef = new McParametricObjectRef(part);

            // The standard is taken from the reference built on the cached part copy.
            SetStdStandard(paramRef.m_Standard);
            var bxw = rs.GetStringOrDefault("InitialWidthIsSet", false.ToString());
            // The flag is cleared when the stored value is false or the contour is Custom. A
            // stored true leaves the current flag as it is rather than setting it.
            // Convert.ToBoolean throws on text that is not a boolean.
            if (!System.Convert.ToBoolean(bxw) || m_contourType == KmPlate.ContourType.Custom)
            {
                Clear_InitialWidthIsSet();
            }
            var bxl = rs.GetStringOrDefault("InitialLengthIsSet", false.ToString());
            if (!System.Convert.ToBoolean(bxl) || m_contourType == KmPlate.ContourType.Custom)
            {
                Clear_InitialLengthIsSet();
            }
        }

        /// <summary>
        /// Unknown properties are skipped. The stored value wins over the default, and the result
        /// of GetDefaultPropertyValue is ignored. An empty or null result, such as a missing entry
        /// with an empty default, leaves the property unchanged.
        /// </summary>
        public void SetPropFromRegistry(RegStorage rs, string strPropName)
        {
            var prop = GetProperty(strPropName);
            if (prop == null) return;
            string strDefValue;
            GetDefaultPropertyValue(strPropName, out strDefValue);
            string v = rs.GetStringOrDefault(strPropName, strDefValue);
            if (!string.IsNullOrEmpty(v))
            {
                prop.SetValue(v);
            }
        }
        #endregion //Registry supporting

        private enum CurvedType
        {
            Undef = 0,
            PrimitiveClosed = 1,
            PrimitiveOpen = 2,
            Poly = 3,
        }

        public enum FillingType
        {
            None = 0,
            Gradient = 1,
            Hatch = 2,
        }

        public enum KmContourOperationType
        {
            kUndefined = 0,
            kJoin = 1,
            kCut = 2,
        }

        private enum PlaceStep
        {
            step_Undefined = 0,
            step_SelectInsertPoint = 1,
            step_SelectLengthWidth = 2,
            step_SelectDirectionAlongLen = 3,
            step_SelectDirectionAlongWidth = 4,
            step_SelectDirectionAndChangeLength = 5,
            step_SelectDirectionAndChangeWidth = 6,
            step_curvedPlate = 7,
            step_curvedPlateFirstPoint = 8,
        }

        public enum TypeGradientFill
        {
            Spherical = 0,
            Linear = 1,
            Hemispherical = 2,
            Cylinder = 3,
            Curvilinear = 4,
        }
    }
}
