using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

using McKM.Resources;

namespace McKM
{
    /// <summary>
    /// The plug-in's entry: the host's loader starts it (IExtensionApplication). It registers the
    /// commands, asks the host's licence service, holds the parametric cache and the composite
    /// sections, and keeps what the objects register while a command runs (objects copied, cut,
    /// erased, converted, to update) until the command ends, when it processes them.
    /// </summary>
    public class KmMain : IExtensionApplication
    {
        #region Start

        /// <summary>
        /// Commands that the code runs by another name than the rule of RegisterCommands gives
        /// (context menus, KmUtil's command names).
        /// </summary>
        private static readonly Dictionary<string, string> s_commandNames = new Dictionary<string, string>
        {
            { "KMCommands.cmd_GetLegthFromObject", KmUtil.CmdGetLengthFromObjects },
            { "RfCommands.cmd_GetLegthFromObject", KmUtil.RfCmdGetLengthFromObjects },
            { "KmPlateInstance.cmd_cmRemoveHoleInPlate", "stRemoveHole" },
            { "KmPlateInstance.cmd_cmMakeFillet", "stMakeFilletAtPlate" },
            { "KmJointInstance.cmd_cmCreateJointMarker", "stJointMarker" },
            { "KmJointInstance.cmd_cmCreateJointClone", "stNewJointClone" },
            { "Km3dViewCube.cmd_cmChangeFrontLocation", "stChangeFrontView" },
            { "KmObjectInstance.cmd_cmCreateCutingFragment", "stCutFragment" },
            { "KmObjectInstance.cmd_cmShowCutGrips", "stShowCutGripsForProfile" },
        };

        public void Initialize()
        {
            RegisterCommands();
            GlobalEvents.CommandStart += OnCommandStart;
            GlobalEvents.CommandEnded += OnCommandEnded;
            GlobalEvents.ParamChanged += OnParamChanged;
            // The project manager's tab, where the host has a project side bar.
            Pelvira.Projects.McProjectCtrl sideBar = Pelvira.Projects.McProjectManager.GetSideBar();
            if (sideBar != null)
                UI.KmProjectManagerTabHost.AddTo(sideBar);
        }

        public void Terminate()
        {
            GlobalEvents.CommandStart -= OnCommandStart;
            GlobalEvents.CommandEnded -= OnCommandEnded;
            GlobalEvents.ParamChanged -= OnParamChanged;
            ParametricCache.Clear();
        }

        /// <summary>
        /// Registers the static cmd_X methods that carry no [CommandMethod] (the loader registers
        /// those): as the code runs them, "st" and X without its "Cm" prefix (cmd_CmColumn is
        /// stColumn, cmd_cmRebuildJointInst is stRebuildJointInst), or the name in s_commandNames.
        /// </summary>
        private static void RegisterCommands()
        {
            Type[] types;
            try
            {
                types = typeof(KmMain).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                MethodInfo[] methods;
                try
                {
                    methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                }
                catch (TypeLoadException)
                {
                    // A class whose members name types that cannot load here (WPF under Mono)
                    // holds no command.
                    continue;
                }
                foreach (MethodInfo method in methods)
                {
                    if (!method.Name.StartsWith("cmd_", StringComparison.Ordinal) || method.ReturnType != typeof(void) || method.GetParameters().Length != 0)
                        continue;
                    string name;
                    if (!s_commandNames.TryGetValue(type.Name + "." + method.Name, out name))
                    {
                        if (method.IsDefined(typeof(CommandMethodAttribute), false))
                            continue;
                        name = method.Name.Substring(4);
                        if (name.StartsWith("cm", StringComparison.OrdinalIgnoreCase))
                            name = name.Substring(2);
                        name = "st" + name;
                    }
                    CommandDelegate execute = (CommandDelegate)Delegate.CreateDelegate(typeof(CommandDelegate), method);
                    McContext.RegisterCommand(name, execute, KMCommands.cmd_isEnabled, CommandFlags.Modal);
                }
            }
        }

        #endregion

        #region Licence

        /// <summary>Asks the host's licence service for the steel structures (KM) licence.</summary>
        /// <param name="showMessage">Tell the user when there is none.</param>
        public static bool IsKmLicensed(bool showMessage = false)
        {
            return IsLicensed("KM", showMessage, Strings.KmNotLicensed);
        }

        /// <summary>Asks the host's licence service for the reinforcement (RF) licence.</summary>
        /// <param name="showMessage">Tell the user when there is none.</param>
        public static bool IsRfLicensed(bool showMessage = false)
        {
            return IsLicensed("RF", showMessage, Strings.RfNotLicensed);
        }

        private static bool IsLicensed(string feature, bool showMessage, string refusal)
        {
            if (Pelvira.Engine.LicenceService.Request(feature))
                return true;
            if (showMessage)
                McContext.ShowNotification(refusal);
            return false;
        }

        #endregion

        #region Host and command

        /// <summary>The 3D mode of the projects: the host's 3D modeller is there.</summary>
        public static bool Is3dAllowed
        {
            get { return true; }
        }

        /// <summary>Assembly occurrences are made from the 3D model.</summary>
        public static bool IsAsmOccAllowed
        {
            get { return Is3dAllowed; }
        }

        /// <summary>The name of the running command, empty between commands.</summary>
        public static string CurrentCommandName { get; private set; } = string.Empty;

        public static McObjectManager.CommandMode CurrentCommandMode
        {
            get { return McObjectManager.CurrentCommandMode; }
        }

        /// <summary>The standard of materials (parameter 22001) changed during the running command.</summary>
        public static bool IsStdMaterialChanged { get; private set; }

        private const int StdMaterialParam = 22001;

        private static void OnParamChanged(object sender, ParamEventArgs e)
        {
            if (e.idParam == StdMaterialParam)
                IsStdMaterialChanged = true;
        }

        private static void OnCommandStart(object sender, StringEventArgs e)
        {
            CurrentCommandName = e.Value ?? string.Empty;
        }

        private static void OnCommandEnded(object sender, StringEventArgs e)
        {
            try
            {
                ProcessRegisteredObjects();
                // the specification's types changed in a dialog of the command
                UI.KmPMHelper.RestoreProjectSpecTypes();
            }
            finally
            {
                ClearRegistries();
                CurrentCommandName = string.Empty;
                IsStdMaterialChanged = false;
            }
        }

        #endregion

        #region Caches

        /// <summary>The parts of the host's database, read once.</summary>
        public static McParametricCache ParametricCache { get; } = new McParametricCache();

        /// <summary>
        /// The UID of the channels of GOST 8240-97 in the host's parts database, converted when a
        /// drawing is read. That database is not here and no part of the stand-in's has this UID.
        /// </summary>
        internal const long _sChannelUID_GOST_8240_97 = -1L;

        private static readonly Dictionary<KmObject.KmCompositeSectionType, List<CompositeSection>> s_compositeSections = new Dictionary<KmObject.KmCompositeSectionType, List<CompositeSection>>();

        /// <summary>
        /// The composite section of a type, read from the host's data (CompositeSectionsStore): the
        /// one of the standard item, or the first of the type.
        /// </summary>
        public static CompositeSection GetCompositeSection(KmObject.KmCompositeSectionType sectionType, long stdItemId = 0)
        {
            List<CompositeSection> sections;
            if (!s_compositeSections.TryGetValue(sectionType, out sections))
            {
                sections = CompositeSectionsStore.LoadCompositeSections(CompositeSectionsStore.DefaultPath, sectionType) ?? new List<CompositeSection>();
                s_compositeSections[sectionType] = sections;
            }
            return sections.FirstOrDefault(s => stdItemId != 0 && s.m_UniqueUID == stdItemId) ?? sections.FirstOrDefault();
        }

        /// <summary>The contents of the views copied from, as they were when the copy began.</summary>
        public static readonly Dictionary<McObjectId, HashSet<McObjectId>> s_srcViewIdToItsInitialCont = new Dictionary<McObjectId, HashSet<McObjectId>>();

        #endregion

        #region Copies

        /// <summary>The copies made by the running command, by their ids, with their sources' ids.</summary>
        private static readonly Dictionary<McObjectId, McObjectId> s_copies = new Dictionary<McObjectId, McObjectId>();

        /// <summary>A copy made outside the model (it keeps no host view), with its transform.</summary>
        public static void RegCopiedObject(string sourceId, McObjectId copyId, ref Matrix3d tfm)
        {
            s_copies[copyId] = McObjectId.Parse(sourceId);
        }

        /// <summary>A copy made in the model, whose source stays where it was.</summary>
        public static void RegCutObject(string sourceId, McObjectId copyId)
        {
            s_copies[copyId] = McObjectId.Parse(sourceId);
        }

        /// <summary>The transform that a copy got after it was made (nothing here reads a copy's transform).</summary>
        public static void ReportNewTfmForCopiedObject(McObjectId copyId, ref Matrix3d tfm)
        {
        }

        public static bool IsObjectInCopyProcessing(McObjectId id)
        {
            return s_copies.ContainsKey(id);
        }

        public static bool IsOriginObjectInCopyProcessing(McObjectId sourceId)
        {
            return s_copies.ContainsValue(sourceId);
        }

        #endregion

        #region Registries processed when the command ends

        private static readonly List<McObjectId> s_toErase = new List<McObjectId>();
        private static readonly List<McObjectId> s_toUpdateAllDepended = new List<McObjectId>();
        private static readonly Dictionary<McObjectId, HashSet<McObjectId>> s_toUpdateDepended = new Dictionary<McObjectId, HashSet<McObjectId>>();
        private static readonly List<IKmGenericMetaObj> s_erasedKmMetaObjects = new List<IKmGenericMetaObj>();
        private static readonly List<RfMetaObject> s_erasedRfMetaObjects = new List<RfMetaObject>();
        private static readonly List<KmJoint> s_erasedJoints = new List<KmJoint>();
        private static readonly List<McObjectId> s_toConvert = new List<McObjectId>();
        private static readonly List<McObjectId> s_channelsToConvert = new List<McObjectId>();
        private static readonly List<McObjectId> s_projViewsToUpdate = new List<McObjectId>();
        private static readonly List<AddRfBarsToProjectTask> s_rfBarsTasks = new List<AddRfBarsToProjectTask>();

        /// <summary>An object to erase when the command ends (a copy that may not stay).</summary>
        public static void RegObjectToEnsureErasing(McObjectId id)
        {
            s_toErase.Add(id);
        }

        /// <summary>An object whose depended objects (IRfDependedObjectsUpdater) are all updated when the command ends.</summary>
        public static void RegObjectToUpdateAllDependedObjects(McObjectId id)
        {
            if (!s_toUpdateAllDepended.Contains(id))
                s_toUpdateAllDepended.Add(id);
        }

        /// <summary>One depended object of an object, updated by it when the command ends.</summary>
        public static void RegObjectToUpdateDependedObject(McObjectId id, McObjectId dependedId)
        {
            HashSet<McObjectId> set;
            if (!s_toUpdateDepended.TryGetValue(id, out set))
                s_toUpdateDepended[id] = set = new HashSet<McObjectId>();
            set.Add(dependedId);
        }

        /// <summary>An instance erased or taken off its element: the element goes when no instance is left.</summary>
        public static void RegErasedKmObjInst(IKmGenericObjInst objInst)
        {
            IKmGenericMetaObj meta = objInst?.KmO?.MetaObj;
            if (meta != null && !s_erasedKmMetaObjects.Contains(meta))
                s_erasedKmMetaObjects.Add(meta);
        }

        /// <summary>A reinforcement element that may be left without objects: it goes when none is left.</summary>
        public static void RegErasedRfMetaObject(RfMetaObject metaObject)
        {
            if (metaObject != null && !s_erasedRfMetaObjects.Contains(metaObject))
                s_erasedRfMetaObjects.Add(metaObject);
        }

        /// <summary>An erased joint instance: its joint goes when no instance is left.</summary>
        public static void RegErasedJointInst(KmJointInstance jointInst)
        {
            KmJoint joint = jointInst?.KmJ;
            if (joint != null && !s_erasedJoints.Contains(joint))
                s_erasedJoints.Add(joint);
        }

        /// <summary>Objects read from an older format, converted (OnConvert) when the command ends.</summary>
        public static void RegObjectToConvert(KmObjectInstance obj) { s_toConvert.Add(obj.ID); }

        public static void RegObjectToConvert(KmPlateInstance obj) { s_toConvert.Add(obj.ID); }

        public static void RegObjectToConvert(KmViewInstance obj) { s_toConvert.Add(obj.ID); }

        /// <summary>A channel of GOST 8240-97 read from a drawing: rebuilt from its standard when the command ends.</summary>
        public static void RegChannelsToConvert(KmObjectInstance obj)
        {
            s_channelsToConvert.Add(obj.ID);
        }

        /// <summary>A projection view whose view cube changed, updated when the command ends.</summary>
        public static void RegProjViewToUpdate(KmViewInstance view)
        {
            if (!s_projViewsToUpdate.Contains(view.ID))
                s_projViewsToUpdate.Add(view.ID);
        }

        /// <summary>Bars made by exploding a distribution, added to the project when the command ends.</summary>
        public static void RegTaskToAddRfBarsToProject(AddRfBarsToProjectTask task)
        {
            s_rfBarsTasks.Add(task);
        }

        /// <summary>
        /// An object to tell (IKmSolidBodyFeatureBuiltEventReceiver) when the solid body of a part is
        /// built later by the host's modeller. The modeller of the console host builds a body at once
        /// and raises no such event, so there is nothing to wait for.
        /// </summary>
        public static void RegEventWhenSolidBodyFeatureIsBuilt(McObjectId partId, McObjectId receiverId)
        {
        }

        /// <summary>An assembly group of reinforcement left without embedded objects is deleted.</summary>
        public static bool TryDeleteRfAssemblyGroup(KmGroup group)
        {
            if (group == null || group.GetBoundRfEmbeddedInsertionsCount(false) > 0)
                return false;
            return group.Delete();
        }

        /// <summary>Explodes an object into plain geometry of a document; false when it gives none.</summary>
        public static bool ExplodeToDbGeometry(McDbEntity entity, McDocument document)
        {
            List<EntityGeometry> parts = entity.Explode();
            if (parts == null || parts.Count == 0)
                return false;
            foreach (EntityGeometry part in parts)
                McObjectManager.Add2Document(new Pelvira.DatabaseServices.StandardObjects.DbGeometry { Geometry = part }.DbEntity, document);
            return true;
        }

        /// <summary>
        /// Processes the registries in turn, each as it stands when its turn comes (an object erased
        /// here registers its instance in time for the clean-up of elements that follows); what is
        /// registered into one already processed is dropped with the rest when the command ends.
        /// </summary>
        private static void ProcessRegisteredObjects()
        {
            foreach (McObjectId id in s_toConvert.ToArray())
            {
                object obj = id.GetObject();
                if (obj is KmObjectInstance profile)
                    profile.OnConvert();
                else if (obj is KmPlateInstance plate)
                    plate.OnConvert();
                else if (obj is KmViewInstance view)
                    view.OnConvert();
            }
            foreach (McObjectId id in s_channelsToConvert.ToArray())
                id.GetObjectOfType<KmObjectInstance>()?.DbEntity.Update();

            foreach (AddRfBarsToProjectTask task in s_rfBarsTasks.ToArray())
                AddRfBarsToProject(task);

            foreach (McObjectId id in s_toUpdateAllDepended.ToArray())
                (id.GetObject() as IRfDependedObjectsUpdater)?.UpdateAllDependedObjects();
            foreach (KeyValuePair<McObjectId, HashSet<McObjectId>> pair in s_toUpdateDepended.ToArray())
                (pair.Key.GetObject() as IRfDependedObjectsUpdater)?.UpdateDependedObjects(pair.Value);

            foreach (McObjectId id in s_projViewsToUpdate.ToArray())
                id.GetObjectOfType<KmViewInstance>()?.UpdateObjForProjView();

            foreach (McObjectId id in s_toErase.ToArray())
                id.GetObjectOfType<McDbEntity>()?.Erase();

            foreach (IKmGenericMetaObj meta in s_erasedKmMetaObjects.ToArray())
                if (meta.PrjNode != null && !meta.DeletionProhibited && meta.GetGenericInstances(false).Count == 0)
                    meta.Delete();
            foreach (RfMetaObject meta in s_erasedRfMetaObjects.ToArray())
                if (meta.PrjNode != null && meta.GetGenericInstances(false, false).Count == 0)
                    meta.Delete();
            foreach (KmJoint joint in s_erasedJoints.ToArray())
                if (joint.PrjNode != null && joint.CountJointsIns == 0)
                    joint.Delete();
        }

        private static void AddRfBarsToProject(AddRfBarsToProjectTask task)
        {
            KmViewInstance view = task.m_hostViewId.GetObjectOfType<KmViewInstance>();
            KmGroup group = view?.HostKmGroup;
            if (group != null && group.ID != task.m_hostGroupId)
            {
                var node = group.PrjNode?.Project?.GetNode(task.m_hostGroupId) as Pelvira.Projects.McPrjNode;
                group = node == null ? null : new KmGroup(node);
            }
            if (group == null)
                return;
            List<RfBarInstance> bars = task.m_rfBarInstances.Select(id => id.GetObjectOfType<RfBarInstance>()).Where(b => b != null).ToList();
            foreach (RfMetaBar metaBar in RfUtil.AddRfBarsToProject(bars, view.DbEntity.Document, group))
            {
                if (!string.IsNullOrEmpty(task.m_sPartPosition))
                    metaBar.SetPartPosition(task.m_sPartPosition);
            }
            foreach (RfBarInstance bar in bars)
                RfMetaObject.SetIncludeInCalc(bar.DbEntity.ProjectNode?.Parent, task.m_bUseInSpec);
        }

        private static void ClearRegistries()
        {
            s_copies.Clear();
            s_srcViewIdToItsInitialCont.Clear();
            s_toErase.Clear();
            s_toUpdateAllDepended.Clear();
            s_toUpdateDepended.Clear();
            s_erasedKmMetaObjects.Clear();
            s_erasedRfMetaObjects.Clear();
            s_erasedJoints.Clear();
            s_toConvert.Clear();
            s_channelsToConvert.Clear();
            s_projViewsToUpdate.Clear();
            s_rfBarsTasks.Clear();
        }

        #endregion

        #region Project manager

        /// <summary>
        /// Builds the project manager's property grid anew (the properties shown changed). The
        /// console host has no project manager panel, so there is no grid to build.
        /// </summary>
        public static void ProjManager_ResetPropertyGrid()
        {
        }

        /// <summary>Shows the values of the project manager's property grid anew (none in the console host).</summary>
        public static void ProjManager_UpdatePropertyGrid()
        {
        }

        #endregion
    }
}
