/*
 * Extends a Multicad custom entity for a flat plate part. It keeps the plate's fill and hatch
 * settings and finds its owners in the project tree: the plate object, the meta plate, the host
 * view instance and the host group. It handles platform events for cut/copy, erase, create,
 * unerase and load, and builds the 3D solid by extruding the contour and passing it to an optional
 * cutting service. Mutators such as SetFillingType, SetHatchSettings and SetHostView call
 * TryModify before changing fields, and mask bit 2u marks a geometry change. WriteToRegistry and
 * ReadFromRegistry form a pair that saves and restores the listed properties, plus the standard
 * part UID and its parameter codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Multicad.DateTime;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Units;
using Multicad.Settings;
using Pelvira.Projects;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.DataServices;
using Multicad.AdditionalFunctions;
using CommonWrappers;
using File = Multicad.FileServices.McFile;
using Paths = Multicad.ApplicationServices.McPaths;
using Commands = Multicad.ApplicationServices.McSolidCommands;
using Runtime = CommonObjects.Runtime;
using RfExtensions;
using Multicad.ApplicationServices;
using Pelvira.Runtime.Attributes;
using Pelvira.CustomObjectBase;


namespace McKM
{
    /// <summary>
    /// Расширение системного примитива Multicad для плоской детали - KmPlateInstance.
    /// Принадлежит классу KmPlate, но является объектом архитектуры Multicad.
    /// </summary>
    public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject, IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
    {
        #region Множество возможных маркировок для каждого стандарта
        /// <summary>
        /// UID плиты по ТУ 36-26-11-5-89.
        /// </summary>
        internal static long _sPlateUID_TU_36_26_11_5_89 = 5460401543682660961;
        /// <summary>
        /// UID плиты по ГОСТ 8568-77.
        /// </summary>
        internal static long _sPlateUID_GOST_8568_77 = 5191166134606157656;
        /// <summary>
        /// UID of the plate by GOST 14918-80, the third standard in this region next to the two
        /// above.
        /// </summary>
        internal static long _sPlateUID_GOST_14918_80 = 5760438453484717746;
        #endregion
        /// <summary>
        /// Индекс элемента в библиотеке стандартных элементов.
        /// </summary>
        public static int TechFilterIndex = 101;
        /// <summary>
        /// Типы профилей заполнения КЭ по умолчанию (градиентная заливка)
        /// </summary>
        public enum TypeGradientFill
        {
            /// <summary>
            /// GetGradientName maps each member to a hatch gradient name. Spherical is also the
            /// fallback for any value outside the enum.
            /// </summary>
            Spherical,
            Linear,
            Hemispherical,
            Cylinder,
            Curvilinear
        }
        /// <summary>
        /// Вспомогательный класс контура детали: внешний контур и контуры отверстий.
        /// </summary>
        class PlateContour : IMcStreamSerializable
        {
            /// <summary>
            /// Outer loop of the part. In the stream it is written before the hole count and the
            /// holes.
            /// </summary>
            public Polyline3d ExternalContour;
            /// <summary>
            /// One closed polyline per hole. The list size is what gets written as the count.
            /// </summary>
            public List<Polyline3d> HolesContours;
            /// <summary>
            /// Starts with an empty polyline and an empty list, so write never dereferences null on
            /// a default-built contour.
            /// </summary>
            public PlateContour()
            {
                ExternalContour = new Polyline3d();
                HolesContours = new List<Polyline3d>();
            }
            public PlateContour(Polyline3d externalContour)
            {
                ExternalContour = externalContour;
                HolesContours = new List<Polyline3d>();
            }
            /// <summary>
            /// Keeps the caller's list instance itself, so later changes the caller makes to that
            /// list are seen here.
            /// </summary>
            public PlateContour(Polyline3d externalContour, List<Polyline3d> holesContours)
            {
                ExternalContour = externalContour;
                HolesContours = holesContours;
            }
            /// <summary>
            /// The stream layout is a version block 1.0, then the outer contour, the hole count,
            /// each hole in list order, and the block end. read must consume the items in exactly
            /// this order.
            /// </summary>
            public hresult write(McStream stream)
            {
                if (!stream.PutVersion(1, 0))
                    return hresult.e_Fail;
                ExternalContour.write(stream);
                if (!stream.PutInt(HolesContours.Count))
                    return hresult.e_Fail;
                foreach (Polyline3d plinesHoles in HolesContours)
                    plinesHoles.write(stream);
                if (!stream.WriteVersionBlockEnd())
                    return hresult.e_Fail;
                return hresult.s_Ok;
            }

            /// <summary>
            /// Mirrors write. Any version other than 1 is refused. Each field is rebuilt into fresh
            /// objects, so nothing from earlier state survives. For example, a stored count of 2
            /// reads two polylines into a new list.
            /// </summary>
            public hresult read(McStream stream)
            {
                Int16 version, revision;
                if (!stream.GetVersion(out version, out revision))
                    return hresult.f_Fail;
                if (version != 1)//Старая версия сериализации
                    return hresult.f_Fail;
                ExternalContour = new Polyline3d();
                ExternalContour.read(stream);
                int count;
                if (!stream.GetInt(out count))
                    return hresult.e_Fail;
                HolesContours = new List<Polyline3d>();
                for (int i = 0; i < count; i++)
                {
                    Polyline3d holeContour = new Polyline3d();
                    holeContour.read(stream);
                    HolesContours.Add(holeContour);
                }
                if (!stream.ReadVersionBlockEnd())
                    return hresult.e_Fail;
                return hresult.s_Ok;
            }
            /// <summary>
            /// Tells the stream framework that write and read above are to be used for this type.
            /// </summary>
            public bool SupportMcStreamSerialization()
            { return true; }
        }
        private enum CurvedType
        {
            Undef = 0,
            PrimitiveClosed = 1,
            PrimitiveOpen = 2,
            Poly = 3
        }
        /// <summary>
        /// Этапы функции размещения плиты: 
        /// 1 - выбор точки вставки, 
        /// 2 - ввод длины и ширины через диалоговое окно 2d рисования прямоугольника, 
        /// 3 - выбор направления(вдоль оси длины), 
        /// 4 - выбор направления(вдоль оси ширины), 
        /// 5 - выбор направления и изменение длины(опорой служит ось ширины), 
        /// 6 - выбор направления и изменение ширины(опорой служит ось длины).
        /// </summary>
        private enum PlaceStep
        {
            /// <summary>
            /// step_Undefined takes value 0, so the numbers 1–6 in the summary match the integer
            /// values of the next six members.
            /// </summary>
            step_Undefined,
            step_SelectInsertPoint,
            step_SelectLengthWidth,
            step_SelectDirectionAlongLen,
            step_SelectDirectionAlongWidth,
            step_SelectDirectionAndChangeLength,
            step_SelectDirectionAndChangeWidth,
            step_curvedPlate,
            step_curvedPlateFirstPoint,
        }
        /// <summary>
        /// Отображаемые свойства плиты - порядок важен, более значемые свойства располагаются выше
        /// </summary>
        public static string[] PublicPropertySystemNames = { "objType", "plateStdStandard", "plDes", "plateMaterial", "plateMStandard",
                    "plateLength", "plateWidth", "plateThickness", "plateArea", "rad", "lineOnProj", "fillType", "typeGradientFill", "color1", "color2",
                    "backClr", "hatchProp", "plateView", "plateCntTyp", "objInsAlignType", "prtMainCentralAxes", "prtpos",
                    "plateMass", "plateInSpec", "unitsMeas", "allProfilesArea", "accountAsType",
                    "plateMarkNoteType", "plateMarkContentType", "_plateSyncProp", "stduid", "geom", "sclnum" };

        /// <summary>
        /// A plain if-chain with "SPHERICAL" as the starting value. Spherical and any unlisted
        /// value both give that name. Curvilinear maps to "CURVED", not to its own member name.
        /// </summary>
        string GetGradientName(KmPlateInstance.TypeGradientFill typeFill)
        {
            string hatchGradName = "SPHERICAL";
            if (typeFill == TypeGradientFill.Linear)
                hatchGradName = "LINEAR";
            else if (typeFill == TypeGradientFill.Hemispherical)
                hatchGradName = "HEMISPHERICAL";
            else if (typeFill == TypeGradientFill.Cylinder)
                hatchGradName = "CYLINDER";
            else if (typeFill == TypeGradientFill.Curvilinear)
                hatchGradName = "CURVED";
            return hatchGradName;
        }

        /// <summary>
        /// Типы заливки объекта.
        /// </summary>
        /// <returns>Тип заливки.</returns>
        public enum FillingType
        {
            None,
            Gradient,
            Hatch
        }
        /// <summary>
        /// Returns early when the type is unchanged, so no modification is recorded. Otherwise
        /// TryModify() records it as a geometry change (mask 2u).
        /// </summary>
        public void SetFillingType(FillingType fType)
        {
            if (m_fillingType == fType)
                return;
            TryModify();
            m_fillingType = fType;
        }        

        /// <summary>
        /// Replaces the settings with a new hatch at 45° (π/4) with spacing 4.0. The line type is
        /// by object and the weight is by layer. The gradient name comes from m_gradientType, so
        /// that field must already hold the intended type.
        /// </summary>
        void SetDefaultHatchSettings()
        {
            m_hatchSettings = new EntityGeometry(new Hatch());
            Hatch hatch = m_hatchSettings.HatchGeom;
            hatch.Angle = Math.PI / 4;
            hatch.Spacing = 4.0;
            m_hatchSettings.LineType = LineTypes.ByObject;
            m_hatchSettings.Weight = LineWeights.ByLayer;
            m_hatchSettings.HatchGeom.GradientName = GetGradientName(m_gradientType);
        }
        /// <summary>
        /// A null string is refused before parsing. The parsed result then goes through the
        /// overload below, which also refuses a null geometry.
        /// </summary>
        public bool SetHatchSettings(string value)
        {
            if (value == null)
                return false;
            EntityGeometry eg = EntityGeometry.FromHatchParamString(value);
            return SetHatchSettings(eg);
        }
        /// <summary>
        /// TryModify() as shown always returns true, so the result depends only on hatch being
        /// non-null. Other instances are refreshed only while no project property sync is running.
        /// </summary>
        public bool SetHatchSettings(EntityGeometry hatch)
        {
            if (hatch == null)
                return false;
            if (!TryModify())
                return false;
            m_hatchSettings = hatch;
            if (!KmProjAdapter.IsSyncPropsNow)
                UpdateAllInstances();
            return true;
        }

        /// <summary>
        /// IKmGenericObjInst: Расширение DbEntity-объекта профессионального типа для обобщения различных типов объектов.
        /// </summary>
        /// <returns></returns>
        public McDbEntity GetDbEntity()
        {
            return DbEntity;
        }
        /// <summary>
        /// Возвращает геометрию объекта для редактирования.
        /// </summary>
        public List<EntityGeometry> GetEditGeoms()
        {
            // Explodes the DB entity into separate geometry pieces for editing.
            return DbEntity.Explode();
        }
        /// <summary>
        /// Возвращает наш ПРОФЕССИОНАЛЬНЫЙ объект.
        /// </summary>
        /// <returns></returns>
        public IKmGenericObj KmO
        {
            get
            {
                // Exposes PlateObj through the generic interface. Each access builds a new KmPlate
                // wrapper.
                return PlateObj;
            }
        }
        /// <summary>
        /// Возвращает наш профессиональный ПУСТОЙ объект.
        /// </summary>
        public KmPlate PlateObj
        {
            get
            {
                try
                {
                    // The plate's project node sits two levels above this entity's object node.
                    // Any exception in the walk is swallowed and gives null.
                    McObjNode nodThis = DbEntity.ProjectNode;
                    if (nodThis == null)
                        return null;
                    return new KmPlate(nodThis.Parent.Parent);
                }
                catch { }
                return null;
            }
        }
        public KmMetaPlate MetaPlate
        {
            get
            {
                try
                {
                    McObjNode nodThis = DbEntity.ProjectNode;
                    if (nodThis == null)
                        return null;
                    // Uses the same node two levels up. A meta plate is returned only when exactly
                    // one "BoundPlates" group holds that node. No group, several groups, or an
                    // exception all give null.
                    List<McNodeGroup> groups = nodThis.Parent.Parent.GroupedBy("BoundPlates");
                    if (groups == null)
                        return null;
                    if (groups.Count != 1)
                        return null;
                    return new KmMetaPlate(groups[0].Parent);
                }
                catch { }
                return null;
            }
        }
        public KmGroup HostGroup
        {
            get
            {
                // The view's group takes precedence. The plate's own host group is used only when
                // no host view resolves.
                KmViewInstance ctxViewInst = HostViewInst; // В деталефикации деталь находится в _прототипах_ KmHostInsBlockGroup 
                if (ctxViewInst == null)
                {
                    KmPlate plateObj = PlateObj; // если нет, считаем, что в спецификации (деревянное решение ошибочной идеологии прототипов) 
                    if (plateObj == null)
                        return null;
                    return plateObj.HostGroup;
                }
                return ctxViewInst.HostKmGroup;
            }
        }
       
        public bool IsShematicPresentTypeInProj
        {
            get
            {
                KmViewInstance vinst = HostViewInst;
                // True only for a simple 2D projection view that also requests a schematic
                // presentation for its objects.
                return (vinst != null && vinst.ViewType == KmView.KmViewType.k2dSimpleProj && vinst.ShematicPresentTypeForObject);
            }
        }
        public bool Is2dExactProjection
        {
            get
            {
                return m_bIs2dExactProjection;
            }
            // Records the change with mask 0, so m_bGeomChanged and the solid's geometry flag stay
            // untouched.
            set
            {
                if (m_bIs2dExactProjection == value)
                    return;
                TryModify(0u);
                m_bIs2dExactProjection = value;
            }
        }
        /// <summary>
        /// Возвращает дизайнерскую реализацию /I2d3dDualRepresentationQI2dRepresentation/ вида, которому принадлежит этот объект. 
        /// </summary>
        public KmViewInstance HostViewInst // владелец
        {
            get
            {
                // The tree search runs only while both cached ids are null. While the search keeps
                // failing it is repeated on each access. A successful search caches the result in
                // m_IdHostView.
                if (m_IdHostView.IsNull && m__IdTempHostView.IsNull)
                {
                    if (!ID.IsNull)//а если не зарегистрированный объект, то поиски хоста безполезны
                    {
                        try
                        {
                            McObjNode nodThis = DbEntity.ProjectNode;
                            if (nodThis != null)
                            {
                                McInsertionNode insNode = nodThis.Parent;
                                if (insNode != null)
                                {
                                    // Path: object node, then its insertion node, then the
                                    // "InclKmIns" groups, then the first group's parent project
                                    // node, then that node's first object node, whose DB id is the
                                    // host view.
                                    List<McNodeGroup> grps = insNode.GroupedBy("InclKmIns");
                                    if (grps != null)
                                    {
                                        if (grps.Count > 0)
                                        {
                                            // When the insertion node belongs to several such
                                            // groups, only the first one is used.
                                            McPrjNode viewInstPrjNode = grps[0].Parent;
                                            if (viewInstPrjNode != null)
                                            {
                                                McObjNode viewInstRefNode = viewInstPrjNode.GetFirstObjectNode();
                                                if (viewInstRefNode != null)
                                                    m_IdHostView = viewInstRefNode.GetDBObjectID();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }//ну это если совсем в детерминированном мире, если деталь не привязана
                McObjectId id = m_IdHostView;
                if (!m__IdTempHostView.IsNull)//При копировании хоста это свойство будет использоваться специальным образом
                    id = m__IdTempHostView;
                // Gives null when the id does not resolve to a KmViewInstance.
                return (id.GetObject() as McEntity) as KmViewInstance;
            }
        }
        /// <summary>
        /// Возвращает дизайнерскую реализацию /I2d3dDualRepresentationQI2dRepresentation/ вида, которому принадлежит этот объект. 
        /// </summary>
        public bool ChangeView(KmViewInstance viewInst)
        {
            return SetHostView(viewInst);
        }
        /// <summary>
        /// A null view is accepted only while this object is being copied; both host ids are then
        /// cleared. Otherwise null is refused.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst)
        {
            if (viewInst == null)
            {
                if (KmMain.IsObjectInCopyProcessing(ID))//Убиваем ссылку при копировании
                {
                    TryModify(false);
                    m__IdTempHostView = McObjectId.Null;
                    m_IdHostView = McObjectId.Null;
                    return true;
                }
                return false;
            }
            KmPlate plateThis = PlateObj;
            // The current host is captured before m_IdHostView is overwritten below, so the plate
            // can still be removed from the old view.
            KmViewInstance viewInstCurrent = HostViewInst;
            KmView view = viewInst.KmV;
            if (viewInstCurrent != null)
            {
                if (viewInstCurrent.ID == viewInst.ID)
                {
                    // Already hosted by this view: nothing changes when the view wrapper is null
                    // or already lists the plate.
                    if (view == null || (view != null && view.Contains(plateThis) > 0))
                        return true;
                }
            }
            // A 3D plate cannot move into a 2D view, and a 2D plate cannot move into a 3D view.
            if (Is3d != viewInst.Is3d)
                return false;
            if (!TryModify(false))
                return false;
            // Removal from the old view must happen before adding to the new one, so that
            // references are moved rather than duplicated.
            if (viewInstCurrent != null)
                viewInstCurrent.KmV.RemoveKmObjectById(ID, viewInstCurrent);//Обработает рефы
            m_IdHostView = viewInst.ID;
            view.AddKmObjectById(ID);//Обработает рефы
            KmGroup hostGroup = viewInst.HostKmGroup;
            // In 3D the plate takes the assembly color of the new host group.
            if ((Is3d) && (hostGroup != null))
                DbEntity.Color = hostGroup.AsmColor;
            // Any mark note is re-referenced from the old view to the new one.
            if (!m_MarkNoteID.IsNull)
                viewInst.RefDerefDesignObject(m_MarkNoteID, viewInstCurrent);//Обработает ход записи в проект хоста и хода безхозного деталировочного чертежа
            return true;
        }
        /// <summary>
        /// Changes nothing. Returns true only when the current host view's group has the same
        /// project node as newGrp. Any failure on the way, such as a missing host view or group,
        /// gives false.
        /// </summary>
        bool _ChangeHostKmGroup(KmGroup newGrp)
        {
            try
            {
                KmGroup oldGrp = HostViewInst.HostKmGroup;
                if (oldGrp.PrjNode.ID == newGrp.PrjNode.ID)
                    return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Обработка события объекта.
        /// </summary>
        /// <param name="ev">Код события.</param>
        /// <param name="param1">Словарь копий объектов.</param>
        /// <param name="param2">null.</param>
        /// <returns></returns>
        public override hresult OnEventEx(McEntity.EventsEx ev, object param1, object param2)
        {
            if (ev == McEntity.EventsEx.Cut)
            {
                // The cut is aborted, and the object is queued for erasing, when the project check
                // against the stored string id fails.
                if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID)) // Дополнительный контроль при копировании объектов без проектной информации между документами с проектами и без
                {// Если объект был скопирован в документ, где нет проекта, то помечаем его на стирание при копировании объектов в документе с проектом
                    KmMain.RegObjectToEnsureErasing(ID);
                    return hresult.e_Abort;
                }
                // Handled unless a drag is in progress onto a sheet other than the entity's own
                // document; that case goes to the base handler.
                if (!(McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Dragging && McDocumentsManager.GetActiveSheet() != DbEntity.Document))
                {
                    // param1 is the map of original ids to copy ids. The mark note id is kept only
                    // if the note itself was among the copied objects.
                    Dictionary<McObjectId, McObjectId> copies = param1 as Dictionary<McObjectId, McObjectId>;
                    if (!copies.ContainsValue(m_MarkNoteID))//также, если при копировании буквенный ярлык не попал в копируемую выборку, его нужно будет создать
                        m_MarkNoteID = McObjectId.Null;
                    // Treated as a new copy when there is no project node. It is also a copy when
                    // no host id is cached and the resolved view is missing or in another
                    // document.
                    bool bRegisterAsCopy = DbEntity.ProjectNode == null;
                    KmViewInstance hostViewInst = null;
                    if (!bRegisterAsCopy && m_IdHostView.IsNull)
                    {
                        // This call may itself cache m_IdHostView. So the Redraw branch below is
                        // reached only when the view came from m__IdTempHostView.
                        hostViewInst = HostViewInst;
                        if ((hostViewInst == null) || (hostViewInst.DbEntity.DocumentID != DbEntity.DocumentID))//Если наш вид не виден или находится в другом документе - дополнительная регистрация
                            bRegisterAsCopy = true;
                    }
                    if (bRegisterAsCopy)//Попал в выборку - дополнительная регистрация
                    {
                        // The insertion node, or the object node when it has no parent, is erased.
                        // The copy is then registered from scratch with an identity matrix.
                        McObjNode projectNode = DbEntity.ProjectNode;
                        if (projectNode != null)
                        {
                            if (projectNode.Parent != null)
                                projectNode.Parent.Erase(false);
                            else
                                projectNode.Erase(false);
                        }
                        m__IdTempHostView = McObjectId.Null;
                        m_IdHostView = McObjectId.Null;
                        var matrix = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, this.ID, ref matrix);
                    }
                    else
                    {
                        if (!m_IdHostView.IsNull)
                            TryModify(true);
                        else
                            hostViewInst.Redraw(false);
                        // Registration uses the string id stored before this event. It is
                        // refreshed to the current ID only after both branches.
                        KmMain.RegCutObject(m__strID, this.ID);
                        // The mark note is rebuilt here only on the Gemma platform.
                        if ((int)McContext.PlatformID == ProductsID.Gemma)
                            RebuildMarkNote();//No Update - Об этом действии раньше позаботился механизм обновления
                    }
                    m__strID = ID.ToString();
                    return hresult.s_Ok;
                }
            }
            return base.OnEventEx(ev, param1, param2);
        }
        /// <summary>
        /// Обработка событий объекта.
        /// </summary>
        /// <param name="ev">Код события.</param>
        /// <param name="param">Параметромодификации. Зависит от типа события. </param>
        /// <returns></returns>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            switch (ev)
            {
                case McEntity.Events.Erase:
                    {
                        TryModify(true);//Хост перерассчитывается - удаление детали ведёт к траблам по номеру детали - удалённые по порядку номера остаются неиспользованными, если их не удалять в данном месте.
                        if (KmMain.IsStdMaterialChanged)
                        {
                            // Material standard is pushed to the meta plate only when parameter
                            // 22001 is not redefined on this entity; an empty redefined list also
                            // qualifies. A null list skips the push entirely.
                            List<int> redefinedParams = DbEntity.Params.GetRedefined();
                            if (redefinedParams != null)
                            {
                                if (redefinedParams.Count < 1 || !redefinedParams.Contains(22001))
                                {
                                    KmMetaPlate mMetaP = MetaPlate;
                                    if (mMetaP != null)
                                        mMetaP.SetStdOfMaterial(StandardOfMaterial, false);
                                }
                            }
                        }
                        return hresult.s_Ok;
                    }
                case McEntity.Events.OnCreate:
                    {
                        TryModify(true);
                        // The command name is compared in lower case. Only the "pr"/"mcpr"
                        // commands copy this plate's settings into the meta plate as a template.
                        string strComName = KmMain.CurrentCommandName.ToLower();
                        if (strComName == "pr" || strComName == "mcpr")
                        {
                            string strT = McParamManager.GetStringParam(22001);
                            KmMetaPlate mMetaP = MetaPlate;
                            if (mMetaP != null)
                                mMetaP.UpdateByTemplate(this, true);
                        }
                        return hresult.s_Ok;
                    }
                case McEntity.Events.Unerase:
                // Unerase and text-scale events share the same handling: the mark note is rescaled
                // to the current text scale.
                case McEntity.Events.UpdateTextScale:
                    {
                        KmOnlyTextNote.UpdateScale(m_MarkNoteID);
                        return hresult.s_Ok;
                    }
                case McEntity.Events.OnLoad:
                    {
                        // Caches the string id that the Cut handling later checks and registers.
                        m__strID = ID.ToString();
                        return hresult.s_Ok;
                    }
                default:
                    return base.OnEvent(ev, param);
            }
        }

        /// <summary>
        /// Always records a geometry change and always returns true.
        /// </summary>
        public bool TryModify()
        {
            TryModify(true);
            return true;
        }

        /// <summary>
        /// The base change is recorded first. Bit 2u means geometry changed: the 3D solid is
        /// flagged for rebuild and the DB entity gets the same flag. For example, mask 3u sets both
        /// flags, while mask 1u only reaches the base.
        /// </summary>
        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);
            bool bGeomChanged =  0 != (changesMask & 2u);
            if (Is3d && bGeomChanged)
                m_3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;
            if (bGeomChanged)
            {
                m_bGeomChanged = true;
                DbEntity.AddChangesFlags(2u);
            }
        }
        /// <summary>
        /// Maps true to 2u and false to 0u. Always returns true.
        /// </summary>
        public bool TryModify(bool bGeomChanged)
        {
            TryModify(bGeomChanged ? 2u : 0u);
            return true;
        }
        /// <summary>
        /// Only the flag is cleared, followed by a designation refresh. No TryModify is called
        /// here.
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

        /// <summary>
        /// Возвращает тело детали без перестройки.
        /// </summary>
        public SolidBody GetSolidBody()
        {
            // Returns the stored body without rebuilding, so it may be empty.
            return GetSolidBody(false);
        }
        /// <summary>
        /// Перестройка тела детали выдавливанием контура с последующей обрезкой.
        /// </summary>
        /// <param name="solidBody"></param>
        /// <returns></returns>
        public bool BuildSolidBody(SolidBody solidBody)
        {
            if (solidBody == null)
                return false;
            solidBody.Clear(true);
            // A circular contour is built without the radius, and it is extruded by Width instead
            // of Thickness. For example, a circular plate of width 20 and thickness 10 is extruded
            // by 20 along +Z.
            bool bContourIncludeRadius = m_contourType != KmContourType.Circular;
            List<EntityGeometry> plateGeom = MakePlateGeometry(false, bContourIncludeRadius);
            // Features created by the extrusion get the model id of the 3D implementation.
            solidBody.NextFeatureID = m_3dImpl.ModelID;
            double height = m_contourType == KmContourType.Circular ? Width : Thickness;
            bool res = solidBody.Extrude(plateGeom, Vector3d.ZAxis, height, BoolOperType.BoolAdd);
            // Cutting runs after the extrusion. Its outcome is not part of the returned value,
            // which reflects the extrusion alone.
            if (m_3dCuttingService != null)
                m_3dCuttingService.CutSolidBody(solidBody);
            return res;
        }
        public SolidBody GetSolidBody(bool bAlsoBuildIt)
        {
            try
            {
                // Builds only on request and only when the body is empty. Any exception gives
                // null.
                SolidBody solidBody = m_3dImpl.GetSolidBody();
                if (bAlsoBuildIt && solidBody.IsEmpty)
                    BuildSolidBody(solidBody);//Перестроить тело
                return solidBody;
            }
            catch { }
            return null;
        }
        #region IMcDynamicPropertyProvider implementation
        public bool HasConditionalView
        {
            get
            {
                return false;
            }
        }
        public List<string> GetPropertyNamesFromRegistry()
        {
            // Property names round-tripped through the registry. "plateName" and
            // "plateDesignation" have no case in GetDefaultPropertyValue, so their default is an
            // empty string.
            return new List<string> { "plateMaterial", "plateCntTyp", "plateView", "objInsAlignType", "plateLength", "plateWidth", "plateThickness",
            "prtMainCentralAxes", "plateMarkNoteType", "plateMarkContentType", "plateInSpec", "plateName", "plateDesignation", "objType"};
        }
        /// <summary>
        /// Returns false only for an empty name, or for "objType" without a project. Unknown names
        /// still return true with an empty default.
        /// </summary>
        public bool GetDefaultPropertyValue(string strPropName, out string strDefPropValue)
        {
            strDefPropValue = string.Empty;
            if (string.IsNullOrEmpty(strPropName))
                return false;
            switch (strPropName)
            {
                case "plateMaterial":
                    string sDef = @"С245";
                    // The default is used only if the current standard's material list contains
                    // it. Otherwise the result is null.
                    strDefPropValue = McKM.UI.MaterialStore.MaterialListForCurrentStandard.FirstOrDefault(m => String.Compare(m, sDef) == 0);
                    break;
                case "objInsAlignType":
                    // Circular plates default to centre alignment and rectangles to left-bottom.
                    // Any other contour gets the undefined alignment.
                    if (ContourType == KmContourType.Circular)
                        strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kOnCenter);
                    else if (ContourType == KmContourType.Rectangle)
                        strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kLeftBottom);
                    else
                        strDefPropValue = KmObject.AlignTypeToString(KmObject.KmAlignmentType.kUndef);
                    break;
                case "plateCntTyp":
                    strDefPropValue = KmPlate.PlateCntTypeToString(KmContourType.Rectangle);
                    break;
                case "plateThickness":
                    strDefPropValue = "10";
                    break;
                case "plateLength":
                case "plateWidth":
                    strDefPropValue = "0";
                    break;
                case "plateView":
                    if (ContourType == KmContourType.Circular)
                        strDefPropValue = KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Bottom);
                    else
                        strDefPropValue = KmPlate.PlateViewTypeToString(KmPlate.OrientationType.Front);
                    break;
                case "prtMainCentralAxes":
                    strDefPropValue = bool.FalseString;
                    break;
                case "plateMarkNoteType":
                    strDefPropValue = KmObject.MarkNoteTypeToString(KmObject.KmMarkNoteType.kPositionNote);
                    break;
                case "plateMarkContentType":
                    strDefPropValue = KmObject.MarkContentTypeToString(KmObject.KmMarkContentType.kThickness);
                    break;
                case "objType":
                    KmProject prj = KmProj;
                    if (prj == null)
                        return false;
                    string typeID = "Plate";
                    strDefPropValue = prj.GetLocalizedObjectTypeByObjTypeID(typeID, false);
                    break;
                case "IncludeInCalc":
                case "UniqBoE":
                    strDefPropValue = bool.TrueString;
                    break;
            }
            return true;
        }
        /// <summary>
        /// Запись свойств в Реестр.
        /// </summary>
        public void WriteToRegistry()
        {
            var rs = McKM.UI.KmDialogsUtils.GetRegStorage(new string[] { "Plate" });
            if (rs == null)
                return;
            foreach (var prop in GetPropertyNamesFromRegistry())
            {
                McDynamicProperty mdp = GetProperty(prop);
                if (mdp == null)
                    continue;
                object p = mdp.GetValue();
                if (p == null)
                    continue;
                rs[prop] = p;
            }
            // Works on a cached copy of the standard part. After setting its "t" parameter to this
            // thickness, the part is updated so that its parameter codes reflect it. If the copy
            // is missing, only the properties above are saved.
            McParametricObject partObj = KmMain.ParametricCache.GetCopy(m_uidStdPart);
            if (partObj == null)
                return;
            ExValue t = new ExValue("t", m_rThickness);
            if (partObj.Change(t, false))
            {
                partObj.DbEntity.Update();
                var str = (string)partObj.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                rs["elementID"] = m_uidStdPart;
                rs["PrmCodes"] = str;
                rs["InitialWidthIsSet"] = m__bInitialWidthIsSet;
                rs["InitialLengthIsSet"] = m__bInitialLengthIsSet;
            }
        }

        /// <summary>
        /// Чтение данных из Реестра. 
        /// </summary>
        public void ReadFromRegistry()
        {
            var rs = McKM.UI.KmDialogsUtils.GetRegStorage(new string[] { "Plate" });
            if (rs == null)
                return;
            foreach (var prop in GetPropertyNamesFromRegistry())
                SetPropFromRegistry(rs, prop);
            // Fallback element UID used when no "elementID" has been stored. Convert.ToInt64
            // throws if the stored text is not a number.
            const string SThickness = "4802255812458478080";
            string UID = rs.GetStringOrDefault("elementID", SThickness);
            long sUID = Convert.ToInt64(UID);
            McParametricObject partObj = KmMain.ParametricCache.GetCopy(sUID);
            if (partObj == null)
                return;
            McParametricObjectRef plateRef = new McParametricObjectRef(partObj);
            // The standard comes from the stored parametric element, not from the property list.
            SetStdStandard(plateRef.m_Standard);

            // The flag is cleared when stored as false or not stored. An arbitrary contour always
            // clears it. Convert.ToBoolean throws on text other than true/false.
            if (!Convert.ToBoolean(rs.GetStringOrDefault("InitialWidthIsSet", Convert.ToString(false))) ||
                (m_contourType == KmContourType.Arbitrary))
                Clear_InitialWidthIsSet();
            if (!Convert.ToBoolean(rs.GetStringOrDefault("InitialLengthIsSet", Convert.ToString(false))) ||
                (m_contourType == KmContourType.Arbitrary))
                Clear_InitialLengthIsSet();
        }
        /// <summary>
        /// Uses the stored value, or the default when the key is absent. An empty result leaves the
        /// property unchanged, and an unknown property name does nothing.
        /// </summary>
        public void SetPropFromRegistry(Renlelia.Settings.RegStorage rs, string strPropName)
        {
            McDynamicProperty prop = GetProperty(strPropName);
            if (prop == null)
                return;
            string strDefPropValue;
            GetDefaultPropertyValue(strPropName, out strDefPropValue);
            string strVal = rs.GetStringOrDefault(strPropName, strDefPropValue);
            if (!String.IsNullOrEmpty(strVal))
                prop.SetValue(strVal);
        }
        #endregion

        /// <summary>
        /// Метод для создания плиты без послеследующего размещения
        /// </summary>
        /// <param name="planarContour">Самостоятельно созданный плоский контур. Перед применением следует сдвинуть в координаты (0,0).</param>
        public bool SetContourPlate(Curve3d planarContour)
        {
            // Open or non-planar contours are refused before any modification is recorded.
            if (!planarContour.IsClosed())
                return false;
            Plane3d plateContourPlane;
            //Если передать плоскость контура -> можно будет удобно определять направление (как в версии через Extrude по плоскости) + можно вытаскивать угол наклона детали, если нужно)
            if (!planarContour.IsPlanar(out plateContourPlane, KmUtil.Tol))
                return false;
            TryModify();
            // A fresh 3D implementation replaces any earlier one before placement.
            m_3dImpl = new Km3dCommonImpl(this);
            m_3dImpl.OnCreate(true);/*нужно чтобы в cnt.hst появлялась запись PolySolid.*/
            m__bCreateByContour = true;/*Необходимо для корректного пересозданоия детали при Copy-Paste*/
            m_platePlane = plateContourPlane;
            PlaceObject(McEntity.PlaceFlags.Create3DHostByContourFlag);/*Данный метод уже устанавливает значения последовательно - вставка/выбор/вставка*/
            Vector3d dirX = default, dirY = default;
            Point3d center3D = default;
            plateContourPlane.GetCoordSystem(ref center3D, ref dirX, ref dirY);
            // The local system has its origin at the contour's start point and its axes along the
            // plane. After the inverse transform the loop starts at (0,0) in local XY.
            m_tfm = Matrix3d.SetCoordinateSystem(planarContour.StartPoint, dirX, dirY, plateContourPlane.Normal);
            LocationLoops contourLocLoops = new LocationLoops(planarContour.TransformBy(m_tfm.Inverse()) as Polyline3d);
            Loops_xy = contourLocLoops;
            TryModify();//Нужно внести в meta для перестроения плиты при копировании
            DbEntity.Update();
            return true;
        }
        public KmContourType TypePlateContour
        {
            // The setter routes through _SetContourType, not a direct field write.
            get { return m_contourType; }
            set { _SetContourType(value); }
        }
        public double ThicknessPlate
        {
            get { return m_rThickness; }
            set { SetThickness(value); }//Задавать с проверками
        }
        /// <summary>
        /// Reads Length and writes through SetLength.
        /// </summary>
        public double PlateLength
        {
            get { return Length; }
            set { SetLength(value); }
        }
        public double PlateWidth
        {
            get { return Width; }
            set { SetWidth(value); }
        }

        /// <summary>
        /// Типы работы KmJoin/KmCut с несколькими пластинами на отдельном виде.
        /// При сноске на документы:
        /// kJoin - оставить только 1 деталь на отдельном виде;
        /// kCut - вырезание детали из контура по габаритам и обрезка габаритами при контуре в плоскости.
        /// </summary>
        /// <returns></returns>
        public enum KmContourOperationType
        {
            /// <summary>
            /// kUndefined is 0, kJoin is 1 and kCut is 2.
            /// </summary>
            kUndefined = 0,
            kJoin,
            kCut
        }
    }
}
