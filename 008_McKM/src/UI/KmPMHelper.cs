/*
 * Carries out project-manager commands against the KM project of the active document, and hands
 * spec-type changes and theme or spec events to listeners. A caller fills the static Command_*
 * fields and calls RunCommand, which asks the host to run its "stProjectManagerExecuteCommand"
 * command; the parameterless ExecuteCommand then switches on Command and calls one private
 * handler. Each handler turns project node IDs into fresh wrappers (KmGroup, KmMetaObject,
 * KmMetaPlate and so on) through the Get* lookups and changes them, often inside an McUndoPoint
 * with a temporary instance and an edit dialog. The Command_* fields are shared state that stays
 * set until ResetCommand. Spec-type settings accepted in their dialog are held in static fields
 * until RestoreProjectSpecTypes writes them to the project that supplied them, and three keyed
 * events on one manager carry spec-type, theme and rolled-metal-spec changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;


using static Renlelia.Gate.IMGate;
using McKM.UI;
using McKM.UI.Views;
using McKM.UI.ViewModels;
using McKM.ProjectManager.ViewModels;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Wpf;
using McPrj = Pelvira.Projects.McPrjNode;
using McBasePrjNode = Pelvira.Projects.McBasePrjNode;
using McNodeGroup = Pelvira.Projects.McNodeGroup;
using McObjNode = Pelvira.Projects.McObjNode;
using McProject = Pelvira.Projects.McProject;

using System.Windows.Interop;
using System.Windows;
using System.Runtime.InteropServices;
using McUnits;
using Renlelia.Gate;

namespace McKM.UI
{
    public partial class KmPMHelper
    {
        /// <summary>
        /// Win32 focus call that ExecuteCommand uses to move keyboard focus to the host's main
        /// window before a command runs.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetFocus(IntPtr hWnd);

        /// <summary>
        /// Registry folder name given to KmObjectInstance_EditDialogViewModel by both
        /// MetaObject_Edit and _CreateMetaObjectWithoutInstances, so editing and creating a meta
        /// object share whatever the view model stores under this folder.
        /// </summary>
        private static String sKmMetaObjectEditDialog_RegistryFolder = "KmMetaObjectEditDialog";
        /// <summary>
        /// Maps the display text of each of the four special "By..." colours to the colour value
        /// itself. Keys come from IMGate.Gate.FormatColorValue, so a lookup must use text formatted
        /// the same way. The collection initializer calls Add, so two colours that format to the
        /// same text would throw when the type is first used.
        /// </summary>
        public static Dictionary<String, Color> sPlmColorStdValuesDict = new Dictionary<String, Color>
            {
                { IMGate.Gate.FormatColorValue(McDbEntity.ByLineType), McDbEntity.ByLineType },
                { IMGate.Gate.FormatColorValue(McDbEntity.ByLayer), McDbEntity.ByLayer },
                { IMGate.Gate.FormatColorValue(McDbEntity.ByBlock), McDbEntity.ByBlock },
                { IMGate.Gate.FormatColorValue(McDbEntity.ByObject), McDbEntity.ByObject }
            };

        /// <summary>
        /// Builds a new list from the dictionary keys on every read, so callers may change the
        /// returned list without affecting the dictionary.
        /// </summary>
        public static List<String> sPlmStdColorNamesList => sPlmColorStdValuesDict.Keys.ToList();

        
        /// <summary>
        /// Colour choices offered in the property grid beyond real colours. Group_SetAsmColor
        /// compares the incoming value with this same localized "by element type" text to turn off
        /// assembly colouring of faces; the Color.Blue stored with it is not read there.
        /// </summary>
        public static Dictionary<String, Color> sPMPropGridColorDict = new Dictionary<String, Color>
            {
                { McKM.Resources.Strings.ByElementType, Color.Blue },
            };

        /// <summary>
        /// A new list on every read, built from the dictionary's keys.
        /// </summary>
        public static List<String> sPMPropGridColorNamesList => sPMPropGridColorDict.Keys.ToList();

     
        /// <summary>
        /// Tells the _Create_*Inst helpers which side supplies the data when a temporary instance
        /// is made: the existing meta object fills the instance, or the instance's template values
        /// fill the meta object.
        /// </summary>
        private enum eKmInstUpdateDirection
        {
            /// <summary>
            /// Used on the create paths: the meta object has just been created and is updated from
            /// the new instance's values.
            /// </summary>
            eUpdateFromInstToMetaObject = 1,
            /// <summary>
            /// Used on the edit paths when the meta object has no instance yet: the temporary
            /// instance is bound to the meta object and shows its data.
            /// </summary>
            eUpdateFromMetaObjectToInst = 2
        }

        #region Functions for current command execution
        /// <summary>The name of the property that the expression reads (a resource key, for example).</summary>
        public static string GetName<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            return Util.GetNameOf(property);
        }

        /// <summary>The object of the active document's project at the project node (null when none).</summary>
        public static KmObject GetKmObject(McObjectId kmObjPrjNodeID)
        {
            // Unlike the other lookups this one chains null checks: no active document, no
            // KmProject for it, a null Project, or a node that is not an McPrj each end in null.
            McDocument doc = McDocumentsManager.GetActiveDoc();
            KmProject kmProj = doc == null ? null : KmProject.GetProject(doc.ID);
            McPrj node = kmProj?.Project?.GetNode(kmObjPrjNodeID.ToGuid()) as McPrj;
            // A new wrapper is built on every call, so two calls for the same node return
            // different KmObject objects around the same node.
            return node == null ? null : new KmObject(node);
        }

        /// <summary>
        /// Active-document form of GetGroup; it returns null when no document is active, and every
        /// typed lookup below has the same pair of forms.
        /// </summary>
        public static KmGroup GetGroup(McObjectId groupPrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetGroup(doc.ID, groupPrjNodeID);
            }
            return null;
        }

        /// <summary>
        /// Resolves the KmProject of the document, finds the node by the ID's Guid and wraps it in
        /// a new KmGroup. The only type test is that the node is an McPrj, so a missing project, a
        /// missing node or another node class all give null.
        /// </summary>
        public static KmGroup GetGroup(McObjectId documentID, McObjectId groupPrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;
                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(groupPrjNodeID.ToGuid());
                    McPrj nodeGroup = basePrjNode as McPrj;
                    if (nodeGroup != null)
                    {
                        return new KmGroup(nodeGroup);
                    }
                }
            }
            return null;
        }

        public static KmView GetView(McObjectId viewPrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetView(doc.ID, viewPrjNodeID);
            }
            return null;

        }

        /// <summary>
        /// Unlike the other lookups, this one does not go through KmProject: it checks that the
        /// document ID is set, loads the document itself and asks McProjectManager for that
        /// document's current project.
        /// </summary>
        public static KmView GetView(McObjectId documentID, McObjectId viewPrjNodeID)
        {
            McPrj viewPrjNode = null;

            if (!documentID.IsNull)
            {
                McDocument doc = McDocumentsManager.GetDocument(documentID);

                if (doc != null)
                {
                    // The project is looked up by the "TCM" type string; a document without a
                    // project of that type gives null, and so does the whole lookup.
                    McProject prj = McProjectManager.GetProject(doc, McProjectManager.GetPrjType.GetCurrent, "TCM", null);

                    if (null != prj)
                    {
                        McBasePrjNode basePrjNode = prj.GetNode(viewPrjNodeID.ToGuid());

                        // IsKindOf is tested first so that Cast is only called on nodes of the
                        // McPrj kind; any other node leaves viewPrjNode null.
                        if (basePrjNode != null && basePrjNode.IsKindOf(typeof(McPrj)))
                        {
                            viewPrjNode = basePrjNode.Cast<McPrj>();
                        }

                    }
                }
            }

            if (viewPrjNode != null)
            {
                return new KmView(viewPrjNode);
            }

            return null;
        }

        public static KmMetaObject GetMetaObject(McObjectId metaobjPrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetMetaObject(doc.ID, metaobjPrjNodeID);
            }
            return null;
        }

        /// <summary>
        /// Same lookup pattern as GetGroup: project of the document, node by Guid, McPrj test, then
        /// a new KmMetaObject wrapper.
        /// </summary>
        public static KmMetaObject GetMetaObject(McObjectId documentID, McObjectId metaobjPrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;

                if (null != prj)
                {
                    // WE DONT NEED TO CHECK TYPE IN TIME OF GET, ONLY IN TIME OF CAST
                    McBasePrjNode basePrjNode = prj.GetNode(metaobjPrjNodeID.ToGuid());

                    // A missing node and a node of another class both end as null here, so the
                    // caller cannot tell them apart.
                    McPrj metaObjPrj = basePrjNode as McPrj;

                    if (metaObjPrj != null)
                    {
                        return new KmMetaObject(metaObjPrj);
                    }
                }
            }
            return null;
        }

        public static KmMetaPlate GetPlate(McObjectId platePrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetPlate(doc.ID, platePrjNodeID);
            }
            return null;
        }

        /// <summary>
        /// Same lookup pattern, returning a new KmMetaPlate for any McPrj node found.
        /// </summary>
        public static KmMetaPlate GetPlate(McObjectId documentID, McObjectId platePrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;

                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(platePrjNodeID.ToGuid());

                    McPrj plateObjPrj = basePrjNode as McPrj;

                    if (plateObjPrj != null)
                    {
                        return new KmMetaPlate(plateObjPrj);
                    }
                }
            }
            return null;
        }
        public static RfMetaObject GetRfMetaObject(McObjectId rfMetaObjPrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetRfMetaObject(doc.ID, rfMetaObjPrjNodeID);
            }
            return null;
        }
        /// <summary>
        /// The RF meta object is built by the RfMetaObject.CreateMetaObject factory rather than by
        /// a constructor, so the run-time subtype is the factory's choice;
        /// RfMetaBar_GetLengthFromObject and RfMetaObject_Edit test that subtype.
        /// </summary>
        public static RfMetaObject GetRfMetaObject(McObjectId documentID, McObjectId rfMetaObjPrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;
                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(rfMetaObjPrjNodeID.ToGuid());
                    McPrj nodeGroup = basePrjNode as McPrj;

                    if (nodeGroup != null)
                    {
                        return RfMetaObject.CreateMetaObject(nodeGroup);
                    }
                }
            }
            return null;
        }
        public static KmMetaPile GetKmMetaPile(McObjectId kmMetaPilePrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetKmMetaPile(doc.ID, kmMetaPilePrjNodeID);
            }
            return null;
        }

        /// <summary>
        /// Same lookup pattern, returning a new KmMetaPile for the node.
        /// </summary>
        public static KmMetaPile GetKmMetaPile(McObjectId documentID, McObjectId kmMetaPilePrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;

                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(kmMetaPilePrjNodeID.ToGuid());

                    McPrj kmMetaPilePrj = basePrjNode as McPrj;

                    if (kmMetaPilePrj != null)
                    {
                        return new KmMetaPile(kmMetaPilePrj);
                    }
                }
            }
            return null;
        }
        public static KmMetaFence GetKmMetaFence(McObjectId kmMetaFencePrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetKmMetaFence(doc.ID, kmMetaFencePrjNodeID);
            }
            return null;
        }

        /// <summary>
        /// Same lookup pattern, returning a new KmMetaFence for the node.
        /// </summary>
        public static KmMetaFence GetKmMetaFence(McObjectId documentID, McObjectId kmMetaFencePrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;

                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(kmMetaFencePrjNodeID.ToGuid());

                    McPrj kmMetaFencePrj = basePrjNode as McPrj;

                    if (kmMetaFencePrj != null)
                    {
                        return new KmMetaFence(kmMetaFencePrj);
                    }
                }
            }
            return null;
        }


        public static KmMetaBoltedConnection GetKmMetaBoltedConnection(McObjectId kmMetaBoltConnPrjNodeID)
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (null != doc)
            {
                return GetKmMetaBoltedConnection(doc.ID, kmMetaBoltConnPrjNodeID);
            }
            return null;
        }
        /// <summary>
        /// Same lookup pattern, returning a new KmMetaBoltedConnection for the node;
        /// MetaObject_ClearPropertyOverriding also resolves its node through this method.
        /// </summary>
        public static KmMetaBoltedConnection GetKmMetaBoltedConnection(McObjectId documentID, McObjectId kmMetaBoltConnPrjNodeID)
        {
            KmProject kmProj = KmProject.GetProject(documentID);
            if (kmProj != null)
            {
                McProject prj = kmProj.Project;

                if (null != prj)
                {
                    McBasePrjNode basePrjNode = prj.GetNode(kmMetaBoltConnPrjNodeID.ToGuid());
                    McPrj kmMetaBoltConnPrj = basePrjNode as McPrj;

                    if (kmMetaBoltConnPrj != null)
                    {
                        return new KmMetaBoltedConnection(kmMetaBoltConnPrj);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Public entry to the reinforcement spec-type settings. A WPF parent window is turned into
        /// a Win32 handle; with no window the handle stays zero and RfSpecificationsSettings uses
        /// the main window instead.
        /// </summary>
        public static void RunSpecificationSettingsDialog(System.Windows.Window parentWindow, RfElementType.RfTypeData scrollTo_TypeData = null, Boolean bSaveSpecTypesInGlobalVariable = false)
        {
            IntPtr appWindowHandle = IntPtr.Zero;

            if (parentWindow != null)
            {
                // WindowInteropHelper.Handle is zero for a window that has no Win32 window yet,
                // and that zero also leads to the main-window fallback.
                appWindowHandle = new WindowInteropHelper(parentWindow).Handle;
            }

            RfSpecificationsSettings(appWindowHandle, scrollTo_TypeData, bSaveSpecTypesInGlobalVariable);
        }

        /// <summary>
        /// The settings of the reinforcement specification's types: a copy of the project's types is
        /// edited in their window (at the subtype given). On OK a change is kept, and written to the
        /// project at once, or, when an edit dialog asks (bSaveSpecTypesInGlobalVariable), at the end of
        /// its command (RestoreProjectSpecTypes); the listeners of OnSpecTypesChanged are told.
        /// </summary>
        private static void RfSpecificationsSettings(IntPtr hWndParent, RfElementType.RfTypeData scrollTo_TypeData, Boolean bSaveSpecTypesInGlobalVariable)
        {
            // Without a current KM project the dialog is not shown and no pending state changes.
            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
                return;
            // The dialog works on this object read from the project; the project itself is written
            // only later, by RestoreProjectSpecTypes.
            RfSpecificationTypes types = new RfSpecificationTypes();
            types.ReadFromProject(prj);
            RfSpecificationsSettingsDialogViewModel vm = new RfSpecificationsSettingsDialogViewModel(types, scrollTo_TypeData);
            RfSpecificationsSettingsDialog dlg = new RfSpecificationsSettingsDialog(hWndParent == IntPtr.Zero ? McContext.MainWindowHandle : hWndParent, vm);
            // Cancel, a closed dialog or OK with nothing changed all return here, leaving any
            // earlier pending types in place.
            if (dlg.ShowDialog() != true || !vm.IsChanged)
                return;
            // These three statics are the hand-off to RestoreProjectSpecTypes. The project ID lets
            // it refuse to write into another project if the current one changes meanwhile, and a
            // second accepted dialog before the restore replaces the pending types.
            sSpecTypes = types;
            sSpecTypesProjectID = prj.ID;
            sSpecTypesProbablyChanged = true;
            // With the deferral flag the write waits for a later RestoreProjectSpecTypes call;
            // without it the types are written and listeners told at once.
            if (!bSaveSpecTypesInGlobalVariable)
                RestoreProjectSpecTypes();
        }

        /// <summary>
        /// Set when a dialog accepts a change and cleared first thing in RestoreProjectSpecTypes,
        /// so a second restore call without a new change does nothing.
        /// </summary>
        static Boolean sSpecTypesProbablyChanged = false;
        /// <summary>
        /// Pending spec types awaiting a write; null when nothing is pending.
        /// </summary>
        static RfSpecificationTypes sSpecTypes = null;
        /// <summary>
        /// ID of the project the pending types were read from; null when nothing is pending.
        /// </summary>
        static McObjectId sSpecTypesProjectID = McObjectId.Null;

        /// <summary>
        /// One manager holds the handlers of all three public events, each kept under its own
        /// string key.
        /// </summary>
        static McWeakEventManager m_WeakEventManager = new McWeakEventManager();
        static String s_OnSpecTypesChanged_Key = "OnSpecTypesChanged";
        /// <summary>
        /// Object-manager session of the last spec-type broadcast. Starting at -1 lets the first
        /// call broadcast, unless the current session itself is -1.
        /// </summary>
        static int s_SpecTypesSyncSession = -1;

        /// <summary>
        /// Writes the pending spec types into the current project, updates name prefixes that
        /// changed and notifies listeners. It is a no-op unless a dialog accepted a change since
        /// the last call.
        /// </summary>
        public static void RestoreProjectSpecTypes()
        {
            if (sSpecTypesProbablyChanged == false)
            {
                return;
            }

            // The flag is cleared before any other check, so the pending request is used up even
            // when nothing ends up written.
            sSpecTypesProbablyChanged = false;

            // With no pending types it returns here, without clearing the project ID or notifying
            // listeners.
            if (sSpecTypes == null)
            {
                return;
            }

            KmProject prj = KmProject.TryGetCurrent();
            if (prj != null)
            {
                // Types are written only into the project they were read from; with a different
                // current project a debug message is logged and the types are dropped.
                if (prj.ID == sSpecTypesProjectID)
                {
                    // Order matters: the types are written first, then meta objects and RF meta
                    // objects whose title-name prefix changed are updated from them, and last the
                    // RF session for the types data is reset.
                    sSpecTypes.WriteToProject(prj);

                    //--->>> Update objs, that have changed prefixes of title name.
                    prj.UpdatePrefixForMetaObjs(sSpecTypes.GetKmObjsIdsChangedPrefix());
                    prj.UpdatePrefixForRfMetaObjs(sSpecTypes.ObjsTypeIdsOfChangedPrefix);
                    //---<<<

                    prj.ResetRfSessionForTypesData();
                }
                else
                {
                    KmUtil.DbgErrMsg("Cant restore spec types. Project ID doesn't match.");
                }
            }

            // The pending state is dropped whether or not it was written, including when no
            // project is current.
            sSpecTypes = null;
            sSpecTypesProjectID = McObjectId.Null;

            // Listeners are told even after a project mismatch or with no current project;
            // CallSpecTypesChanged may still skip the broadcast within the same session.
            CallSpecTypesChanged();
        }

        /// <summary>
        /// Handlers are stored in the shared manager under the spec-types key; they run from
        /// CallSpecTypesChanged with a null sender.
        /// </summary>
        public static event EventHandler OnSpecTypesChanged
        {
            add
            {
                m_WeakEventManager.AddEventHandler(s_OnSpecTypesChanged_Key, value);
            }
            remove
            {
                m_WeakEventManager.RemoveEventHandler(s_OnSpecTypesChanged_Key, value);
            }
        }

        /// <summary>
        /// Broadcasts at most once per object-manager session. Example: in session 5 the first call
        /// fires and stores 5, a second call in session 5 returns at once, and the first call after
        /// the session becomes 6 fires again.
        /// </summary>
        public static void CallSpecTypesChanged()
        {
            if (McObjectManager.CurrentSession == s_SpecTypesSyncSession)
            {
                return;
            }

            s_SpecTypesSyncSession = McObjectManager.CurrentSession;
            // Handlers get a null sender and EventArgs.Empty; the property grid of the project
            // manager is refreshed only after they have run.
            m_WeakEventManager.HandleEvent(null, EventArgs.Empty, s_OnSpecTypesChanged_Key);

            KmMain.ProjManager_UpdatePropertyGrid();
        }

        /// <summary>
        /// Key under which theme-change handlers are kept in the shared manager.
        /// </summary>
        static String s_OnThemeChanged_Key = "OnThemeChanged";
        public static event EventHandler OnThemeChanged
        {
            add
            {
                m_WeakEventManager.AddEventHandler(s_OnThemeChanged_Key, value);
            }
            remove
            {
                m_WeakEventManager.RemoveEventHandler(s_OnThemeChanged_Key, value);
            }
        }

        /// <summary>
        /// The image store's dark-image setting is refreshed before handlers run, so a handler that
        /// reloads images gets those of the new theme; there is no per-session limit here.
        /// </summary>
        public static void CallThemeChanged()
        {
            ImageStore.Update_UseDarkUmagesInternalValue();
            m_WeakEventManager.HandleEvent(null, EventArgs.Empty, s_OnThemeChanged_Key);
        }

        /// <summary>
        /// Key under which rolled-metal-spec handlers are kept in the shared manager.
        /// </summary>
        static String s_OnFormationRolledMetalSpecChanged_Key = "OnFormationRolledMetalSpecChanged";
        public static event EventHandler OnFormationRolledMetalSpecChanged
        {
            add
            {
                m_WeakEventManager.AddEventHandler(s_OnFormationRolledMetalSpecChanged_Key, value);
            }
            remove
            {
                m_WeakEventManager.RemoveEventHandler(s_OnFormationRolledMetalSpecChanged_Key, value);
            }
        }

        /// <summary>
        /// Fires on every call, with no per-session limit and a null sender.
        /// </summary>
        public static void CallFormationRolledMetalSpecChanged()
        {
            m_WeakEventManager.HandleEvent(null, EventArgs.Empty, s_OnFormationRolledMetalSpecChanged_Key);
        }
        #endregion //Hepler Functions

        #region Properties related to current command
        /// <summary>
        /// True only while the parameterless ExecuteCommand runs its dispatch; ResetCommand also
        /// clears it.
        /// </summary>
        static Boolean m_IsInCommand = false;
        public static Boolean IsInCommand
        {
            get { return m_IsInCommand; }
        }

        /// <summary>
        /// Main node of the next command, set by the caller before RunCommand. Most handlers do
        /// nothing when it is null, RfElementsSpecification and ElementsSpecificationsSettings fall
        /// back to project scope, and Create_Construction creates a root construction.
        /// </summary>
        public static McObjectId Command_ProjectNodeID = McObjectId.Null;
        /// <summary>
        /// Second node ID: the master group for tables and spec headers, the assembly group in
        /// Group_SetAsmPosition and Change_InclInSpec's group-reference branch.
        /// </summary>
        public static McObjectId Command_ProjectNodeID_02 = McObjectId.Null;
        /// <summary>
        /// Unk is read as KM by Create_Construction and Group_CreateView and as ByContext by Paste
        /// for groups.
        /// </summary>
        public static KmProject.PrjType Command_PrjType = KmProject.PrjType.Unk;
        /// <summary>
        /// Target of ParametricObject_SetProperty; nothing is done while it is null.
        /// </summary>
        public static McParametricObject Command_ParametricObject = null;
        /// <summary>
        /// Name of the property to set or clear; the "isTotalLen" value also makes
        /// MetaObject_SetProperty reset the property grid.
        /// </summary>
        public static string Command_PropertySystemName = string.Empty;
        /// <summary>
        /// Untyped value of the command; each handler converts it in its own way (ToString,
        /// Convert.ToInt32, Convert.ToBoolean, or a test for Boolean, Color or an enum).
        /// </summary>
        public static object Command_SetValue = null;

        /// <summary>
        /// The dispatcher switches on this value; it stays set after the command until
        /// ResetCommand.
        /// </summary>
        public static KmProjectManagerCommand Command = KmProjectManagerCommand.kNoCommand;
        /// <summary>
        /// Group_CreateView does nothing while this is kUndef.
        /// </summary>
        public static KmView.KmViewType Command_ViewType = KmView.KmViewType.kUndef;
        /// <summary>
        /// Type ID text read by Group_CreateRfMetaMaterial, meta-object creation and meta-bar
        /// creation; an empty value stops the first two.
        /// </summary>
        public static String Command_ObjectType = "";

        /// <summary>
        /// Property object that the RF, pile, fence and bolted-connection SetProperty handlers set
        /// to Command_SetValue.
        /// </summary>
        public static McDynamicProperty Command_McDynamicProperty = null;

        /// <summary>
        /// When true at the end of a command, ExecuteCommand clears it and asks the active
        /// project-manager tab to rebuild from the project.
        /// </summary>
        public static Boolean Command_DontSynchronizeViewModel = false;

        /// <summary>
        /// Group nodes whose position display or plate-position sync was changed;
        /// Group_SetShowPositionNum and Group_SyncPlatesPos add to it, and ResetCommand does not
        /// clear it.
        /// </summary>
        public static HashSet<McObjectId> ShowPositionChanged_GroupsNodesSet = new HashSet<McObjectId>();

        /// <summary>
        /// Puts all eleven Command_* fields back to their start values and clears the in-command
        /// flag; ShowPositionChanged_GroupsNodesSet is kept.
        /// </summary>
        public static void ResetCommand()
        {
            Command_ProjectNodeID = McObjectId.Null;
            Command_ProjectNodeID_02 = McObjectId.Null;
            Command_PrjType = KmProject.PrjType.Unk;
            Command_SetValue = null;
            Command_PropertySystemName = string.Empty;
            Command = KmProjectManagerCommand.kNoCommand;
            Command_DontSynchronizeViewModel = false;
            Command_ViewType = KmView.KmViewType.kUndef;
            Command_ObjectType = "";
            Command_ParametricObject = null;
            Command_McDynamicProperty = null;
            m_IsInCommand = false;
        }
        #endregion //Fields related to Current Command

        #region Command for execute
        /// <summary>
        /// Hands control to the host's registered command; any exception thrown while it runs is
        /// dropped, so the caller gets no sign of a failure.
        /// </summary>
        public static void RunCommand()
        {
            try
            {
                McContext.ExecuteCommand("stProjectManagerExecuteCommand", false);
            }

            catch
            {
            }
        }

        /// <summary>Runs the command on the project node.</summary>
        public static void ExecuteCommand(KmProjectManagerCommand command, McObjectId projectNodeID)
        {
            // Only the command and node are set here; Command_SetValue, Command_PropertySystemName
            // and the other fields keep whatever earlier calls left until ResetCommand.
            Command = command;
            Command_ProjectNodeID = projectNodeID;
            RunCommand();
        }

        /// <summary>Runs the command that sets the property of the project node to the value.</summary>
        public static void ExecuteCommand(KmProjectManagerCommand command, McObjectId projectNodeID, string propertySystemName, object value)
        {
            // The value fields are set first and the two-argument overload then sets command and
            // node and runs it, so all four are in place when the handler reads them.
            Command_PropertySystemName = propertySystemName;
            Command_SetValue = value;
            ExecuteCommand(command, projectNodeID);
        }

        //perform current command
        public static void ExecuteCommand()
        {
            // Focus moves to the main window and the project-manager tab's bRestoreKeyboardFocus
            // flag is set before the handler runs, so that tab can take keyboard focus back
            // afterwards.
            SetFocus(McContext.MainWindowHandle);
            m_IsInCommand = true;
            McKM.UI.Views.KmProjectManagerTab.bRestoreKeyboardFocus = true;
            // Any exception from a handler is dropped here; the code after the catch still clears
            // the in-command flag and does the view-model sync.
            try
            {
                switch (Command)
                {
                    case KmProjectManagerCommand.kGroup_SetName:
                        Group_SetName();
                        break;
                    case KmProjectManagerCommand.kGroup_SetDesignation:
                        Group_SetDesignation();
                        break;
                    case KmProjectManagerCommand.kGroup_SetCount:
                        Group_SetCount();
                        break;
                    case KmProjectManagerCommand.kGroup_SetIncludeInSpec:
                        Group_SetIncludeInSpec();
                        break;
                    case KmProjectManagerCommand.kGroup_UpdateKMSpecification:
                        Group_UpdateKMSpecification();
                        break;
                    case KmProjectManagerCommand.kGroup_UpdateKMStatement:
                        Group_UpdateKMStatement();
                        break;
                    case KmProjectManagerCommand.kGroup_SetPosition:
                        Group_SetPosition();
                        break;
                    case KmProjectManagerCommand.kGroup_SetRfPosition:
                        Group_SetRfPosition();
                        break;
                    case KmProjectManagerCommand.kGroup_SetAsmPosition:
                        Group_SetAsmPosition();
                        break;
                    case KmProjectManagerCommand.kGroup_SetConstructionType:
                        Group_SetConstructionType();
                        break;
                    // The position-for-objects command is handled by Group_SetShowPositionNum.
                    case KmProjectManagerCommand.kGroup_SetAsmPosForObjects:
                        Group_SetShowPositionNum();
                        break;
                    case KmProjectManagerCommand.kGroup_SetAsmColor:
                        Group_SetAsmColor();
                        break;
                    case KmProjectManagerCommand.kGroup_SyncPlatesPos:
                        Group_SyncPlatesPos();
                        break;
                    case KmProjectManagerCommand.kMetaObject_SetProperty:
                        MetaObject_SetProperty();
                        break;
                    case KmProjectManagerCommand.kMetaObject_Edit:
                        MetaObject_Edit();
                        break;
                    case KmProjectManagerCommand.kMetaPlate_Edit:
                        MetaPlate_Edit();
                        break;
                    case KmProjectManagerCommand.kMetaPile_Edit:
                        MetaPile_Edit();
                        break;
                    case KmProjectManagerCommand.kMetaFence_Edit:
                        MetaFence_Edit();
                        break;
                    case KmProjectManagerCommand.kMetaFence_Create:
                        MetaFence_Create();
                        break;
                    case KmProjectManagerCommand.kFenceElemSpec:
                        FenceElemSpec();
                        break;
                    case KmProjectManagerCommand.kFenceRolledMetalSpec:
                        FenceRolledMetalSpec();
                        break;
                    case KmProjectManagerCommand.kMetaObject_Create:
                        MetaObject_Create();
                        break;
                    case KmProjectManagerCommand.kMetaPlate_Create:
                        MetaPlate_Create();
                        break;
                    case KmProjectManagerCommand.kMetaPile_Create:
                        MetaPile_Create();
                        break;
                    case KmProjectManagerCommand.kRfMetaBar_Create:
                        RfMetaBar_Create();
                        break;
                    case KmProjectManagerCommand.kRfMetaGrid_Create:
                        RfMetaGrid_Create();
                        break;
                    case KmProjectManagerCommand.kMetaObject_ClearLengthOverriding:
                        MetaObject_ClearLengthOverriding();
                        break;
                    case KmProjectManagerCommand.kMetaObject_ClearCountOverriding:
                        MetaObject_ClearCountOverriding();
                        break;
                    case KmProjectManagerCommand.kMetaObject_GetLengthFromObject:
                        MetaObject_GetLengthFromObject();
                        break;
                    case KmProjectManagerCommand.kObjectInstance_SetProperty:
                        ObjectInstance_SetProperty();
                        break;
                    // The four include-in-spec commands share one handler, which switches on
                    // Command again to choose what to collect.
                    case KmProjectManagerCommand.kKmMetaObj_InclInSpec:
                    case KmProjectManagerCommand.kRfMetaObj_InclInSpec:
                    case KmProjectManagerCommand.kRfGroup_InclInSpec:
                    case KmProjectManagerCommand.kGroupRef_InclInSpec:
                        Change_InclInSpec();
                        break;
                    case KmProjectManagerCommand.kView_SetName:
                        View_SetName();
                        break;
                    case KmProjectManagerCommand.kView_CreateAsmOcc:
                        View_CreateAsmOcc();
                        break;
                    case KmProjectManagerCommand.kMcParametricObject_SetProperty:
                        ParametricObject_SetProperty();
                        break;
                    case KmProjectManagerCommand.kCreate_Construction:
                        Create_Construction();
                        break;
                    case KmProjectManagerCommand.kDeleteSelectedNodes:
                        DeleteSelectedNodes();
                        break;
                    case KmProjectManagerCommand.kGroup_CreateView:
                        Group_CreateView();
                        break;
                    case KmProjectManagerCommand.kPasteNodes:
                        PasteNodes();
                        break;
                    case KmProjectManagerCommand.kDragDropSelectedNodes:
                        DragDropSelectedNodes();
                        break;
                    case KmProjectManagerCommand.kGroup_SetActive:
                        Group_SetActive();
                        break;
                    case KmProjectManagerCommand.kPlate_SetProperty:
                        Plate_SetProperty();
                        break;
                    case KmProjectManagerCommand.kPlate_ClearCountOverriding:
                        Plate_ClearCountOverriding();
                        break;
                    case KmProjectManagerCommand.kRfMetaObject_SetProperty:
                        RfMetaObject_SetProperty();
                        break;

                    case KmProjectManagerCommand.kRfSpecificationsSettings:
                        // Run from the project manager: no parent handle, so the main window is
                        // used, and no deferral, so accepted types are written at once.
                        RfSpecificationsSettings(IntPtr.Zero, null, false);
                        break;

                    case KmProjectManagerCommand.kRfElementsSpecification:
                        // One handler places all five RF table kinds; only the spec type passed
                        // differs.
                        RfElementsSpecification(RfSpecificationTable.RfSpecificationType.ElementsSpec);
                        break;

                    case KmProjectManagerCommand.kElementsSpecSettings:
                        ElementsSpecificationsSettings();
                        break;

                    case KmProjectManagerCommand.kRfGroupSpecification:
                        RfElementsSpecification(RfSpecificationTable.RfSpecificationType.GroupSpec);
                        break;

                    case KmProjectManagerCommand.kRfGroupSpecForm8:
                        RfElementsSpecification(RfSpecificationTable.RfSpecificationType.GroupSpecForm8);
                        break;

                    case KmProjectManagerCommand.kRfDetailsList:
                        RfElementsSpecification(RfSpecificationTable.RfSpecificationType.DetailsList);
                        break;

                    case KmProjectManagerCommand.kRfListOfSteel:
                        RfElementsSpecification(RfSpecificationTable.RfSpecificationType.ListOfSteel);
                        break;

                    case KmProjectManagerCommand.kRfMetaObject_ClearCountOverriding:
                        RfMetaObject_ClearCountOverriding();
                        break;
                    case KmProjectManagerCommand.kRfMetaObject_ClearMassOverriding:
                        RfMetaObject_ClearMassOverriding();
                        break;
                    case KmProjectManagerCommand.kRfMetaObject_ClearLengthOverriding:
                        RfMetaObject_ClearLengthOverriding();
                        break;
                    case KmProjectManagerCommand.kRfMetaBar_GetLengthFromObject:
                        RfMetaBar_GetLengthFromObject();
                        break;
                    case KmProjectManagerCommand.kRfMetaObject_Edit:
                        RfMetaObject_Edit();
                        break;
                    case KmProjectManagerCommand.kGroup_ClearCountOverride:
                        Group_ClearCountOverride();
                        break;
                    case KmProjectManagerCommand.kGroup_CreateRfMetaMaterial:
                        Group_CreateRfMetaMaterial();
                        break;
                    case KmProjectManagerCommand.kGroup_CreateEmbeddedGroup:
                        Group_CreateEmbeddedGroup();
                        break;
                    case KmProjectManagerCommand.kGroup_EditSpecHeaders:
                        Group_EditSpecHeaders();
                        break;
                    case KmProjectManagerCommand.kKmMetaPile_SetProperty:
                        KmMetaPile_SetProperty();
                        break;
                    case KmProjectManagerCommand.kKmMetaFence_SetProperty:
                        KmMetaFence_SetProperty();
                        break;

                    case KmProjectManagerCommand.kKmMetaFence_ClearCountOverriding:
                        KmMetaFence_ClearCountOverriding();
                        break;


                    case KmProjectManagerCommand.kMetaBoltedConnection_SetProperty:
                        KmMetaBoltedConnection_SetProperty();
                        break;

                    case KmProjectManagerCommand.kMetaBoltedConnection_ClearCountOverriding:
                        KmMetaBoltedConnection_ClearCountOverriding();
                        break;
                    case KmProjectManagerCommand.kKmMetaPile_ClearCountOverriding:
                        KmMetaPile_ClearCountOverriding();
                        break;
                    case KmProjectManagerCommand.kSendingElementsSpecTable:
                        Group_UpdateSendingElementsSpecTable();
                        break;
                    case KmProjectManagerCommand.kFastenersReport:
                        Group_UpdateFastenersReportTable();
                        break;
                    case KmProjectManagerCommand.kSendingElementsReport:
                        Group_SendingElementsReportTable();
                        break;
                    case KmProjectManagerCommand.kConstructionsColoringReport:
                        Group_ConstructionsColoringReportTable();
                        break;
                    case KmProjectManagerCommand.KmMetaObject_ClearPropertyOverriding:
                        MetaObject_ClearPropertyOverriding();
                        break;
                    // An unknown command is only reported on the debug output; nothing is changed.
                    default:
                        McContext.DebugOutputMessage(String.Format("Error: incorrect CurrentCommmand value \"{0}\".", Enum.GetName(typeof(KmProjectManagerCommand), Command)));
                        break;
                }
            }
            catch
            {
            }
            
            // The in-command flag is cleared before the tab refresh, so code run by UpdateProject
            // sees that no command is running.
            m_IsInCommand = false;

            // The flag is used up here; the refresh happens only when the side bar's active
            // subwindow is a KmProjectManagerTabHost.
            if (Command_DontSynchronizeViewModel == true)
            {
                Command_DontSynchronizeViewModel = false;

                McProjectCtrl prjCtrl = McProjectManager.GetSideBar();
                if (prjCtrl != null)
                {
                    KmProjectManagerTabHost tab = prjCtrl.GetActiveSubWindow() as KmProjectManagerTabHost;
                    if (tab != null)
                    {
                        tab.UpdateProject();
                    }
                }
            }
        }

        /// <summary>
        /// Renames the group; a null value gives an empty name, and a null node ID or missing group
        /// does nothing.
        /// </summary>
        private static void Group_SetName()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);

                if (group != null)
                {
                    string strName = string.Empty;
                    if (Command_SetValue != null)
                    {
                        strName = Command_SetValue.ToString();
                    }
                    group.SetName(strName);
                }
            }
        }

        /// <summary>
        /// Sets the view name; a null value gives an empty name.
        /// </summary>
        private static void View_SetName()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmView view = GetView(Command_ProjectNodeID);

                if (view != null)
                {
                    string strName = string.Empty;
                    if (Command_SetValue != null)
                    {
                        strName = Command_SetValue.ToString();
                    }
                    view.Name = strName;
                }
            }
        }

        /// <summary>
        /// Gets or makes the view's instance (GetInstance(true)) and creates and places an assembly
        /// occurrence through it, then refreshes the project-manager tab directly.
        /// </summary>
        private static void View_CreateAsmOcc()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmView view = GetView(Command_ProjectNodeID);

                if (view != null)
                {
                    KmViewInstance viewInstance = view.GetInstance(true);

                    if (viewInstance != null)
                    {
                        viewInstance.CreateAndPlaceAsmOcc();
                    }
                }

                // The sync flag is cleared and the tab refreshed here, so the dispatcher's own
                // refresh does not run again for this command.
                Command_DontSynchronizeViewModel = false;
                McProjectCtrl prjCtrl = McProjectManager.GetSideBar();
                if (prjCtrl != null)
                {
                    KmProjectManagerTabHost tab = prjCtrl.GetActiveSubWindow() as KmProjectManagerTabHost;
                    if (tab != null)
                    {
                        tab.UpdateProject();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the designation; a null value gives an empty string.
        /// </summary>
        private static void Group_SetDesignation()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);

                if (group != null)
                {
                    string strDesignation = string.Empty;
                    if (Command_SetValue != null)
                    {
                        strDesignation = Command_SetValue.ToString();
                    }
                    group.Designation = strDesignation;
                }
            }
        }

        /// <summary>
        /// Sets the group count from the value. Convert.ToInt32 gives 0 for null, rounds a double
        /// to the nearest integer with halves going to the even one (2.6 → 3, 2.5 → 2), and throws
        /// for text such as "abc", which the catch turns into a count of 0.
        /// </summary>
        private static void Group_SetCount()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);

                if (group != null)
                {
                    int count = 0;
                    try
                    {
                        count = Convert.ToInt32(Command_SetValue);
                    }
                    catch
                    {
                    }

                    group.Count = count;
                }
            }
        }

        /// <summary>
        /// Only a boxed Boolean is read; anything else, the string "true" included, sets the flag
        /// to false.
        /// </summary>
        private static void Group_SetIncludeInSpec()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            Boolean v = false;

            if (Command_SetValue is Boolean)
            {
                v = (Boolean)Command_SetValue;
            }

            group.IncludeInSpecification = v;
        }

        /// <summary>
        /// Sets the group position text; a null value gives an empty string.
        /// </summary>
        private static void Group_SetPosition()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);

                if (group != null)
                {
                    string strPosition = string.Empty;
                    if (Command_SetValue != null)
                    {
                        strPosition = Command_SetValue.ToString();
                    }
                    group.Position = strPosition;
                }
            }
        }

        /// <summary>
        /// Sets the RF assembly position text through SetRfAssemblyPos; a null value gives an empty
        /// string.
        /// </summary>
        private static void Group_SetRfPosition()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);
            if (group == null)
            {
                return;
            }

            String str = String.Empty;

            if (Command_SetValue != null)
            {
                str = Command_SetValue.ToString();
            }

            group.SetRfAssemblyPos(str);
        }

        /// <summary>
        /// Drops the group's count override via ResetCountOverride.
        /// </summary>
        private static void Group_ClearCountOverride()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);
            if (group == null)
            {
                return;
            }

            group.ResetCountOverride();
        }

        /// <summary>
        /// Creates an RF meta material of the type in Command_ObjectType; an empty type or a
        /// missing group does nothing.
        /// </summary>
        private static void Group_CreateRfMetaMaterial()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            String strTypeId = Command_ObjectType;
            if (string.IsNullOrEmpty(strTypeId))
            {
                return;
            }
            KmGroup group = GetGroup(Command_ProjectNodeID);
            if (group == null)
            {
                return;
            }

            group.CreateRfMetaMaterial(strTypeId);
        }

        /// <summary>
        /// Asks the group to create an embedded group in itself.
        /// </summary>
        private static void Group_CreateEmbeddedGroup()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);
            if (group == null)
            {
                return;
            }

            group.CreateEmbeddedGroup();
        }

        /// <summary>
        /// Shows the group's eight spec-header settings in a dialog. On OK they are written back
        /// and the titles of the tables already placed are updated, with Command_ProjectNodeID_02
        /// as the optional master group.
        /// </summary>
        private static void Group_EditSpecHeaders()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);
            if (group == null)
            {
                return;
            }

            GroupSpecHeadersDialogViewModel vm = new GroupSpecHeadersDialogViewModel();
            vm.MetalSpecName = group.MetallSpecName;
            vm.StatementName = group.StatementName;
            vm.ElementsSpecName = group.ElementsSpecName;
            vm.GroupSpecName = group.GroupSpecName;
            vm.DetailsListName = group.DetailsListName;
            vm.ListOfSteelName = group.ListOfSteelName;
            vm.ShowRFGroupNameInElemSpec = group.ShowGroupNameInSpec;
            vm.ShowAssemblyNameInElemSpec = group.ShowAssemblyNameInSpec;

            // Caption text for the dialog. Example: name "Frame" and designation "F1" give "Frame
            // F1"; an empty name gives "F1"; an empty designation gives "Frame " with a trailing
            // space.
            StringBuilder strGroupInfo = new StringBuilder();

            if (!String.IsNullOrEmpty(group.Name))
            {
                strGroupInfo.Append(group.Name);
                strGroupInfo.Append(" ");
            }

            if (!String.IsNullOrEmpty(group.Designation))
            {
                strGroupInfo.Append(group.Designation);
            }

            GroupSpecHeadersDialog wnd = new GroupSpecHeadersDialog(McContext.MainWindowHandle, vm, strGroupInfo.ToString());
            Object dlgRes = wnd.ShowDialog();
            // ShowDialog returns an object here, and only a boxed true counts as OK.
            if (dlgRes != null && dlgRes is Boolean && (Boolean)dlgRes == true)
            {
                group.MetallSpecName = vm.MetalSpecName;
                group.StatementName = vm.StatementName;
                group.ElementsSpecName = vm.ElementsSpecName;
                group.GroupSpecName = vm.GroupSpecName;
                group.DetailsListName = vm.DetailsListName;
                group.ListOfSteelName = vm.ListOfSteelName;
                group.ShowGroupNameInSpec = vm.ShowRFGroupNameInElemSpec;
                group.ShowAssemblyNameInSpec = vm.ShowAssemblyNameInElemSpec;

                KmGroup masterGroup = null;

                if (!Command_ProjectNodeID_02.IsNull)
                {
                    masterGroup = GetGroup(Command_ProjectNodeID_02);
                }

                // The KM metal spec and statement titles are updated every time, each from its own
                // name.
                KmSpecTable specTable = new KmSpecTable();
                specTable.UpdateTitle(group, masterGroup, group.MetallSpecName);

                KmElemReportTable eltReport = new KmElemReportTable();
                eltReport.UpdateTitle(group, masterGroup, group.StatementName);

                // Collects the RF table kinds whose IsAutoUpdate is false and passes them to
                // UpdateTitles; GroupSpecForm8 is not among the four kinds checked.
                List<RfSpecificationTable.RfSpecificationType> autoUpdateSpecTypesList = new List<RfSpecificationTable.RfSpecificationType>();
                if (RfElementsSpecificationTable.IsAutoUpdate == false)
                {
                    autoUpdateSpecTypesList.Add(RfSpecificationTable.RfSpecificationType.ElementsSpec);
                }
                if (RfListOfSteelTable.IsAutoUpdate == false)
                {
                    autoUpdateSpecTypesList.Add(RfSpecificationTable.RfSpecificationType.ListOfSteel);
                }
                if (RfGroupSpecificationTable.IsAutoUpdate == false)
                {
                    autoUpdateSpecTypesList.Add(RfSpecificationTable.RfSpecificationType.GroupSpec);
                }
                if (RfListOfDetailsTable.IsAutoUpdate == false)
                {
                    autoUpdateSpecTypesList.Add(RfSpecificationTable.RfSpecificationType.DetailsList);
                }

                RfSpecificationTable.UpdateTitles(group, masterGroup, autoUpdateSpecTypesList.ToArray());

            }
        }
        /// <summary>
        /// Edits the element-spec setup of one group when Command_ProjectNodeID is set, or of the
        /// whole project when it is null; a set ID that does not resolve to a group does nothing.
        /// </summary>
        private static void ElementsSpecificationsSettings()
        {
            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return;
            }

            KmGroup group = null;
            RfElsSpecSetup elsSpecSetup;
            if (Command_ProjectNodeID.IsNull)
            {
                elsSpecSetup = prj.RfTypesData.ElsSpecSetup;
            }
            else
            {
                group = GetGroup(Command_ProjectNodeID);
                if (group == null)
                {
                    return;
                }
                elsSpecSetup = group.RfElsSpecData;
            }

            IntPtr appWindowHandle = McContext.MainWindowHandle;

            RfSpecificationTypes defaultTypes = prj.RfTypesData;

            // The group's setup can also be null, and then no dialog is shown.
            if (elsSpecSetup == null || defaultTypes == null)
            {
                return;
            }

            ElementSpecificationDialogViewModel vm = new ElementSpecificationDialogViewModel(elsSpecSetup, defaultTypes, group);


            ElementSpecificationDialog wndRFSRFSFSpecificationsSettings = new ElementSpecificationDialog(appWindowHandle, vm);
            Object dlgRes = wndRFSRFSFSpecificationsSettings.ShowDialog();

            // OK saves the group's setup, or writes the project types and resets their RF session;
            // Cancel resets the same session data that OK would have saved.
            if (dlgRes != null && dlgRes is Boolean && (Boolean)dlgRes == true)
            {
                if (group != null)
                {
                    group.SaveRfElsSpecSetup();
                }
                else
                {
                    defaultTypes.WriteToProject(prj);
                    prj.ResetRfSessionForTypesData();
                }
            }
            else
            {
                if (group != null)
                {
                    group.ResetRfSessionForElSpecSetup();
                }
                else
                {
                    prj.ResetRfSessionForTypesData();
                }
            }
        }
        /// <summary>
        /// Places the element composition spec for the fence, with its host group passed as the
        /// second group.
        /// </summary>
        private static void FenceElemSpec()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaFence fence = GetKmMetaFence(Command_ProjectNodeID);
            if (fence == null)
            {
                return;
            }

            RfSpecificationTable.PlaceElementCompositionSpecification(fence, fence.HostGroup, RfSpecificationTable.RfSpecificationType.ElementsSpec);
        }
        /// <summary>
        /// Shows the rolled-metal spec table for the fence and its host group through a new
        /// KmSpecTable.
        /// </summary>
        private static void FenceRolledMetalSpec()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaFence fence = GetKmMetaFence(Command_ProjectNodeID);
            if (fence == null)
            {
                return;
            }

            KmSpecTable specTable = new KmSpecTable();

            specTable.ShowUpdatedTable(fence, fence.HostGroup, false);
        }
        /// <summary>
        /// Needs both node IDs: the second group sets the assembly position of the first. A value
        /// Convert.ToInt32 cannot handle makes the catch skip the change.
        /// </summary>
        private static void Group_SetAsmPosition()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                if (false == Command_ProjectNodeID_02.IsNull)
                {
                    KmGroup group = GetGroup(Command_ProjectNodeID);
                    KmGroup asmGroup = GetGroup(Command_ProjectNodeID_02);

                    if (group != null && asmGroup != null)
                    {
                        try
                        {
                            asmGroup.SetAsmPosition(group, Convert.ToInt32(Command_SetValue));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert.ToString gives an empty string for null, so a null value clears the construction
        /// type.
        /// </summary>
        private static void Group_SetConstructionType()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup grp = GetGroup(Command_ProjectNodeID);
            if (grp == null)
            {
                return;
            }

            try
            {
                String v = Convert.ToString(Command_SetValue);
                grp.AsmConstuctionType = v;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only a value of the KmGroup.AsmPosForObjects enum is applied; any other value is ignored
        /// without a message. The node is recorded once in ShowPositionChanged_GroupsNodesSet.
        /// </summary>
        private static void Group_SetShowPositionNum()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup grp = GetGroup(Command_ProjectNodeID);
            if (grp == null)
            {
                return;
            }

            if (Command_SetValue is KmGroup.AsmPosForObjects)
            {
                grp.ShowAsmPosForObjects = (KmGroup.AsmPosForObjects)Command_SetValue;

                if (false == ShowPositionChanged_GroupsNodesSet.Contains(Command_ProjectNodeID))
                {
                    ShowPositionChanged_GroupsNodesSet.Add(Command_ProjectNodeID);
                }
            }
        }

        /// <summary>
        /// A Color sets the assembly colour and turns on face colouring of 3D objects; the
        /// localized "by element type" text turns that colouring off and keeps the colour; anything
        /// else only writes a debug message.
        /// </summary>
        private static void Group_SetAsmColor()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup grp = GetGroup(Command_ProjectNodeID);
            if (grp == null)
            {
                return;
            }

            if (Command_SetValue is Color)
            {
                grp.AsmColor = (Color)Command_SetValue;
                grp.UseAsmColorForFacesOf3dObjects = true;
            }
            else if (McKM.Resources.Strings.ByElementType == (Command_SetValue as string))
            {
                grp.UseAsmColorForFacesOf3dObjects = false;
            }
            else
            {
                String str = "Error! Incorrect color value: ";
                if (Command_SetValue == null)
                {
                    str += "NULL";
                }
                else
                {
                    str += Command_SetValue.ToString();
                }
                McContext.DebugOutputMessage(str);
            }
        }

        /// <summary>
        /// The node is recorded in ShowPositionChanged_GroupsNodesSet even when the group is
        /// missing or Convert.ToBoolean fails, because that step is outside the group check.
        /// </summary>
        private static void Group_SyncPlatesPos()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);

                if (group != null)
                {
                    try
                    {
                        group.SyncPlateAsmPosAndPartPos = Convert.ToBoolean(Command_SetValue);
                    }
                    catch
                    {
                    }
                }

                if (false == ShowPositionChanged_GroupsNodesSet.Contains(Command_ProjectNodeID))
                {
                    ShowPositionChanged_GroupsNodesSet.Add(Command_ProjectNodeID);
                }

            }
        }

        /// <summary>
        /// Shows the updated KM spec table for the group, with the second node as optional master
        /// group.
        /// </summary>
        private static void Group_UpdateKMSpecification()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmSpecTable specTable = new KmSpecTable();

            specTable.ShowUpdatedTable(group, masterGroup, false);
        }

        /// <summary>
        /// Shows the updated element statement table for the group, with the optional master group.
        /// </summary>
        private static void Group_UpdateKMStatement()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmElemReportTable eltReport = new KmElemReportTable();

            eltReport.ShowUpdatedTable(group, masterGroup, false);
        }

        /// <summary>
        /// Shows the updated sending-elements spec table for the group and optional master.
        /// </summary>
        private static void Group_UpdateSendingElementsSpecTable()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmSendingElementsSpecTable specsTable = new KmSendingElementsSpecTable();

            specsTable.ShowUpdatedTable(group, masterGroup);
        }
        /// <summary>
        /// Shows the updated fasteners report table for the group and optional master.
        /// </summary>
        private static void Group_UpdateFastenersReportTable()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmFastenersReportTable specsTable = new KmFastenersReportTable();

            specsTable.ShowUpdatedTable(group, masterGroup);
        }
        /// <summary>
        /// Shows the updated sending-elements report table for the group and optional master.
        /// </summary>
        private static void Group_SendingElementsReportTable()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmSendingElementsReportTable specsTable = new KmSendingElementsReportTable();

            specsTable.ShowUpdatedTable(group, masterGroup);
        }
        /// <summary>
        /// Shows the updated constructions colouring report table for the group and optional
        /// master.
        /// </summary>
        private static void Group_ConstructionsColoringReportTable()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup group = GetGroup(Command_ProjectNodeID);

            if (group == null)
            {
                return;
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            KmConstructionsColoringReportTable specsTable = new KmConstructionsColoringReportTable();

            specsTable.ShowUpdatedTable(group, masterGroup);
        }

        /// <summary>
        /// Unlike the KM table handlers this one goes on with a null group when the node ID is null
        /// or unresolved, and PlaceSpecification receives null for it.
        /// </summary>
        private static void RfElementsSpecification(RfSpecificationTable.RfSpecificationType specType)
        {
            KmGroup group = null;

            if (false == Command_ProjectNodeID.IsNull)
            {
                group = GetGroup(Command_ProjectNodeID);
            }

            KmGroup masterGroup = null;

            if (false == Command_ProjectNodeID_02.IsNull)
            {
                masterGroup = GetGroup(Command_ProjectNodeID_02);
            }

            RfSpecificationTable.PlaceSpecification(group, masterGroup, specType);
        }
        /// <summary>
        /// Sets the named property and then updates the objects of the meta object so its instances
        /// reflect it; the value the setter returns through resultValue is not used.
        /// </summary>
        private static void MetaObject_SetProperty()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmMetaObject metaObject = GetMetaObject(Command_ProjectNodeID);

                if (metaObject != null)
                {
                    object resultValue = null;

                    metaObject.SetPropertyValue(Command_PropertySystemName, Command_SetValue, ref resultValue);
                    metaObject.UpdateObjects();

                    // After a change to "isTotalLen" the whole property grid is reset rather than
                    // just refreshed.
                    if ("isTotalLen" == Command_PropertySystemName)
                    {
                        KmMain.ProjManager_ResetPropertyGrid();
                    }
                }
            }
        }


        /// <summary>
        /// Edits a meta object through a dialog on one of its instances. If it has none, a
        /// temporary instance is made for the dialog and erased afterwards; the undo point rolls
        /// back everything on Cancel or failure.
        /// </summary>
        private static void MetaObject_Edit()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaObject metaObject = GetMetaObject(Command_ProjectNodeID);

            if (metaObject == null)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                KmObjectInstance kmObjInst = null;

                // bInstanceWasCreated - создал ли я
                // instance ведь есть может быть передан для редактирования
                // итог надо уничтожить instance, чтобы не остался временный объект
                // созданный для того чтобы открыть команду редактирования
                Boolean bInstanceWasCreated = false;

                // When instances exist, the first one is edited directly and the dialog is told it
                // is not temporary.
                List<KmObjectInstance> instancesList = metaObject.GetInstances(false);
                if (instancesList == null || instancesList.Count == 0)
                {
                    bInstanceWasCreated = true;

                    // A temporary instance takes its data from the meta object; if creating it
                    // fails, any partly made instance is erased and the undo point rolls back the
                    // rest.
                    if (false == _Create_KmObjectInst(metaObject.HostGroup, metaObject, metaObject.LocalizedObjTypeName, eKmInstUpdateDirection.eUpdateFromMetaObjectToInst, out kmObjInst))
                    {
                        if (kmObjInst != null)
                        {
                            kmObjInst.DbEntity.Erase();
                        }

                        undoPoint.Undo();
                        return;
                    }
                }
                else
                {
                    kmObjInst = instancesList[0];
                }

                if (kmObjInst == null)
                {
                    undoPoint.Undo();
                    return;
                }

                KmObjectInstance_EditDialogViewModel vm = new KmObjectInstance_EditDialogViewModel(kmObjInst,
                    null,
                    bInstanceWasCreated,
                    sKmMetaObjectEditDialog_RegistryFolder,
                    false);

                // The dialog shows only the properties that belong to the meta object.
                vm.DisplayOnlyMetaObjectProperties = true;

                using (KmObjectInstance_EditDialog edit_wnd = new KmObjectInstance_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        // On OK the edited instance's values are copied back into the meta object,
                        // and the chosen standard item goes into the dialog's history.
                        metaObject.UpdateByTemplate(kmObjInst, true);

                        vm.AddSelectedStdItemToHistory();
                    }

                    // The temporary instance is erased before the undo decision, so on Cancel the
                    // Undo reverts its creation and erasure along with any other change.
                    if (bInstanceWasCreated)
                    {
                        kmObjInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }

                    return;
                }
            }

        }
        /// <summary>
        /// Runs creation inside an undo point and rolls all of it back when the helper reports no
        /// confirmed result.
        /// </summary>
        private static void MetaObject_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }
            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();
                if (!_CreateMetaObjectWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }

        }

        /// <summary>
        /// Creates a meta object in the group, shows the edit dialog on a temporary instance and
        /// returns whether the user pressed OK. Any exception gives false, so MetaObject_Create
        /// undoes everything.
        /// </summary>
        private static Boolean _CreateMetaObjectWithoutInstances()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return false;
                }

                KmProject prj = KmProject.TryGetCurrent();

                if (prj == null)
                {
                    return false;
                }
                KmGroup group = GetGroup(Command_ProjectNodeID);
                if (group == null)
                {
                    return false;
                }
                String strTypeId = Command_ObjectType;
                if (string.IsNullOrEmpty(strTypeId))
                {
                    return false;
                }



                // GetSubTypeIDByLocalisedObjNameType - поиск по типу объекта (KM или GC)
                string sSubTypeId = prj.GetSubTypeIDByLocalisedObjNameType(strTypeId);
                // Command_ObjectType holds a localized type name, which the project turns into a
                // subtype ID before creating the meta object.
                KmMetaObject mo = prj.CreateMetaObject(group, sSubTypeId);

                if (mo == null)
                {
                    return false;
                }

                // Only the subtype ID "Column" marks the meta object as a column; that flag later
                // decides how _Create_KmObjectInst builds the object and instance.
                if (sSubTypeId == "Column")
                {
                    mo.SetIsColumn(true);
                }
                else
                {
                    mo.SetIsColumn(false);
                }

                KmObjectInstance kmObjInst;

                // The instance is created in the inst-to-meta-object direction, so the new meta
                // object takes its values from the instance's registry defaults.
                if (false == _Create_KmObjectInst(group, mo, strTypeId, eKmInstUpdateDirection.eUpdateFromInstToMetaObject, out kmObjInst))
                {
                    if (kmObjInst != null)
                    {
                        kmObjInst.DbEntity.Erase();
                    }
                    return false;
                }

                KmObjectInstance_EditDialogViewModel vm = new KmObjectInstance_EditDialogViewModel(kmObjInst,
                    null,
                    true,
                    sKmMetaObjectEditDialog_RegistryFolder,
                    false);

                vm.DisplayOnlyMetaObjectProperties = true;

                using (KmObjectInstance_EditDialog edit_wnd = new KmObjectInstance_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        // On OK the meta object is protected from deletion and its objects are
                        // updated; the temporary instance is erased in both cases and the dialog
                        // result is returned.
                        mo.DeletionProhibited = true;
                        mo.UpdateObjects();

                        vm.AddSelectedStdItemToHistory();
                    }

                    kmObjInst.DbEntity.Erase();
                    return dlg_Apply;
                }
            }
            catch
            {
            }

            return false;
        }

        private static void RfMetaBar_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                if (false == _CreateMetaBarWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }
        }

        /// <summary>
        /// Creates a bar instance that makes and binds a new meta bar, shows the bar dialog and
        /// returns whether the user pressed OK; the instance is always erased on the way out of a
        /// normal return, and exceptions give false.
        /// </summary>
        private static Boolean _CreateMetaBarWithoutInstances()
        {
            try
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);
                if (group == null)
                {
                    return false;
                }

                RfBarInstance barInst;

                if (false == _Create_RfBarInstance(group, null, out barInst))
                {
                    if (barInst != null)
                    {
                        barInst.DbEntity.Erase();
                    }
                    return false;
                }

                // A non-empty Command_ObjectType sets the object type on the new bar before the
                // dialog opens.
                if (false == string.IsNullOrEmpty(Command_ObjectType))
                {
                    barInst.SetObjType(Command_ObjectType);
                }
                RfBar_EditDialogViewModel vm = new RfBar_EditDialogViewModel(barInst, false);
                vm.DisplayOnlyMetaObjectProperties = true;


                var barf_props = new RfBarf_EditDialog(McContext.MainWindow().Handle, vm);

                Boolean dlg_Apply = false;
                Boolean? ok = barf_props.ShowDialog();
                if (ok.HasValue) { dlg_Apply = ok.Value; }

                if (dlg_Apply)
                {
                    // On OK the new meta bar is protected from deletion, so it stays after its
                    // only instance is erased.
                    barInst.RfMetaObj.DeletionProhibited = true;
                    vm.AddSelectedStdItemToHistory();
                }

                barInst.DbEntity.Erase();
                return dlg_Apply;
            }


            catch
            {
            }
            return false;
            

        }

        /// <summary>
        /// Runs grid creation inside an undo point and rolls it back when the helper returns false.
        /// </summary>
        private static void RfMetaGrid_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                if (false == _CreateMetaGridWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }
        }

        /// <summary>
        /// Creates a grid instance that makes and binds a new meta grid, shows the grid dialog and
        /// returns whether the user pressed OK; exceptions give false.
        /// </summary>
        private static Boolean _CreateMetaGridWithoutInstances()
        {
            try
            {
                KmGroup group = GetGroup(Command_ProjectNodeID);
                if (group == null)
                {
                    return false;
                }

                RfGridInstance gridInst;

                if (false == _Create_RfGridInstance(group, null, out gridInst))
                {
                    if (gridInst != null)
                    {
                        gridInst.DbEntity.Erase();
                    }
                    return false;
                }

                RfGrid_EditDialogViewModel vm = new RfGrid_EditDialogViewModel(gridInst, false);

                vm.DisplayOnlyMetaObjectProperties = true;

                var grid_props = new RfGrid_EditDialog(McContext.MainWindow().Handle, vm);

                Boolean dlg_Apply = false;
                Boolean? ok = grid_props.ShowDialog();
                if (ok.HasValue) { dlg_Apply = ok.Value; }

                if (dlg_Apply)
                {
                    // On OK the meta grid is protected from deletion and the dialog's content
                    // history is updated before the temporary instance is erased.
                    gridInst.RfMetaObj.DeletionProhibited = true;

                    vm.UpdateContentHistory();
                }

                gridInst.DbEntity.Erase();

                return dlg_Apply;
            }
            catch
            {
            }

            return false;

        }

        /// <summary>
        /// Clears the length override only when one is set.
        /// </summary>
        private static void MetaObject_ClearLengthOverriding()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmMetaObject metaObject = GetMetaObject(Command_ProjectNodeID);

                if (metaObject != null)
                {
                    if (metaObject.IsLengthOverriden)
                    {
                        metaObject.ClearLengthOverriding();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the count override with no check on whether one is set.
        /// </summary>
        private static void MetaObject_ClearCountOverriding()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmMetaObject metaObject = GetMetaObject(Command_ProjectNodeID);

                if (metaObject != null)
                {
                    metaObject.ClearCountOverriding();
                }
            }
        }

        /// <summary>
        /// Lets the user pick an instance to take the length from, then clears any length override
        /// so the picked length is used; exceptions are dropped.
        /// </summary>
        private static void MetaObject_GetLengthFromObject()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return;
                }

                KmMetaObject metaObject = GetMetaObject(Command_ProjectNodeID);
                if (metaObject == null)
                {
                    return;
                }

                _GetLegthFromObject(metaObject);

                if (metaObject.IsLengthOverriden)
                {
                    metaObject.ClearLengthOverriding();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the fence's count override.
        /// </summary>
        private static void KmMetaFence_ClearCountOverriding()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmMetaFence kmMetaFence = GetKmMetaFence(Command_ProjectNodeID);

                if (kmMetaFence != null)
                {
                    kmMetaFence.ClearCountOverriding();
                }
            }
        }

        /// <summary>
        /// The node ID here is the ID of an object instance, resolved through McObjectManager
        /// rather than through a project; the value the setter returns is not used.
        /// </summary>
        private static void ObjectInstance_SetProperty()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmObjectInstance kmObjInst = McObjectManager.GetObject(Command_ProjectNodeID) as KmObjectInstance;

            if (kmObjInst == null)
            {
                return;
            }

            object resultValue = null;

            kmObjInst.SetPropertyValue(Command_PropertySystemName, Command_SetValue, ref resultValue);
        }

        /// <summary>
        /// Lets the user switch include-in-spec flags interactively. The branch chosen by Command
        /// collects KM object instances, RF entities or assembly occurrences, shows them all,
        /// colours them by their flags and loops over a selection prompt until a plain selection or
        /// Cancel.
        /// </summary>
        private static void Change_InclInSpec()
        {
            // The active sheet is needed so the candidates can be brought into its active view.
            McDocument doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
            {
                return;
            }

            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return;
            }

            McProject mcPrj = prj.Project;

            if (mcPrj == null)
            {
                return;
            }


            if (KmProjectManagerCommand.kKmMetaObj_InclInSpec == Command)
            {
                McPrj prjNode = mcPrj.GetNode(Command_ProjectNodeID.ToGuid()) as McPrj;

                if (prjNode == null)
                {
                    return;
                }

                // The generic meta object is resolved from the node's name together with the node.
                IKmGenericMetaObj genmo = KmProject.GetKmGenericMetaObject(prjNode.Name, prjNode);
                if (genmo == null)
                {
                    return;
                }

                List<IKmGenericObj> kmObjs = KmGenericObjects.GetBoundKmObjs(genmo, false);

                if (kmObjs == null || kmObjs.Count == 0)
                {
                    return;
                }
                // Maps entity ID to instance. Add needs each ID once; a repeated ID throws, which
                // ends the command through the dispatcher's catch. includedInCalcSet is the
                // on-screen preview of the included instances.
                Dictionary<McObjectId, IKmGenericObjInst> objIDToInstDict = new Dictionary<McObjectId, IKmGenericObjInst>();
                HashSet<IKmGenericObjInst> includedInCalcSet = new HashSet<IKmGenericObjInst>();
                foreach (var kmObj in kmObjs)
                {
                    if (kmObj != null && kmObj.PrjNode != null)
                    {
                        //получаем OcNode и McObjNode экземпляров
                        //OcNode = Object class Node - это нода в прож. мен. с DllClassMd = "KmCore.KmGenericObject"
                        //kmObjInst ~ KmPlateInstance и т.п. маркируется через KmGenericObject
                        List<McInsertionNode> insnodes = kmObj.PrjNode.GetInsertions(false);
                        if (insnodes != null && insnodes.Count != 0)
                        {
                            foreach (McInsertionNode insnode in insnodes)
                            {
                                if (insnode != null)
                                {
                                    List<McObjNode> objnodes = insnode.GetObjects();
                                    if (objnodes != null && objnodes.Count != 0)
                                    {
                                        foreach (McObjNode objnode in objnodes)
                                        {
                                            if (objnode != null)
                                            {
                                                McDbEntity ent = objnode.GetObject(false);
                                                if (ent != null)
                                                {
                                                    McEntity dbObj = ent.Entity;

                                                    if (dbObj != null)
                                                    {
                                                        IKmGenericObjInst kmObjInst = dbObj as IKmGenericObjInst;
                                                        if (kmObjInst != null)
                                                        {
                                                            objIDToInstDict.Add(dbObj.ID, kmObjInst);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                // All candidate objects are brought into view before the first prompt.
                doc.ActiveView.MakeObjectsVisible(objIDToInstDict.Keys.ToList());

                InputJig input = new InputJig();
                input.SetCommands(McKM.Resources.Strings.InclInSpecCommandOptions);
                // While the user picks, a pick outside the map is refused by setting args.Result
                // false; a pick inside it flips that instance in the preview set and re-colours
                // only it, and does not yet change the stored flag.
                input.SelectionAddFilter = ((object _em, SelectionChangedEventArgs args) =>
                {
                    IKmGenericObjInst lo_objInst = null;
                    if (objIDToInstDict.ContainsKey(args.ObjectId))
                    {
                        lo_objInst = objIDToInstDict[args.ObjectId];
                    }
                    if (lo_objInst == null)
                    {
                        args.Result = false;
                        return;
                    }
                    if (includedInCalcSet.Contains(lo_objInst))
                    {
                        includedInCalcSet.Remove(lo_objInst);
                    }
                    else
                    {
                        includedInCalcSet.Add(lo_objInst);
                    }

                    HighlightInclInCalcInstances(objIDToInstDict.Values.ToList(), includedInCalcSet, lo_objInst);
                });
                // Un-picking flips the preview in the same way as picking, so the colours follow
                // each click.
                input.SelectionRemoveFilter = ((object _em, SelectionChangedEventArgs args) =>
                {
                    IKmGenericObjInst lo_objInst = null;
                    if (objIDToInstDict.ContainsKey(args.ObjectId))
                    {
                        lo_objInst = objIDToInstDict[args.ObjectId];
                    }
                    if (lo_objInst == null)
                    {
                        args.Result = false;
                        return;
                    }
                    if (includedInCalcSet.Contains(lo_objInst))
                    {
                        includedInCalcSet.Remove(lo_objInst);
                    }
                    else
                    {
                        includedInCalcSet.Add(lo_objInst);
                    }

                    HighlightInclInCalcInstances(objIDToInstDict.Values.ToList(), includedInCalcSet, lo_objInst);

                });

                // Each pass reloads the preview set from the stored flags and re-colours
                // everything, so changes made by a command option show on the next prompt.
                while (true)
                {
                    UpdateInclInCalcSet(objIDToInstDict.Values.ToList(), ref includedInCalcSet);
                    HighlightInclInCalcInstances(objIDToInstDict.Values.ToList(), includedInCalcSet);
                    List<McObjectId> objIDsList = new List<McObjectId>();
                    InputResult.ResultCode resultCode = input.SelectObjects(McKM.Resources.Strings.InclInSpecCommandPrompt, ref objIDsList);
                    if (resultCode == InputResult.ResultCode.Command)
                    {
                        // Option 1 includes all candidates, 2 excludes all, 3 inverts each one;
                        // the change is stored at once and the loop prompts again.
                        int command_Id = input.GetCommand().CommandID;
                        foreach (IKmGenericObjInst lo_objInst in objIDToInstDict.Values.ToList())
                        {
                            if (lo_objInst != null)
                            {
                                if (1 == command_Id)
                                {
                                    if (!lo_objInst.IncludeInSpecification)
                                    {
                                        lo_objInst.SetIncludeInSpecification(true);
                                    }
                                }
                                else if (2 == command_Id)
                                {
                                    if (lo_objInst.IncludeInSpecification)
                                    {
                                        lo_objInst.SetIncludeInSpecification(false);
                                    }
                                }
                                else if (3 == command_Id)
                                {
                                    if (lo_objInst.IncludeInSpecification)
                                    {
                                        lo_objInst.SetIncludeInSpecification(false);
                                    }
                                    else
                                    {
                                        lo_objInst.SetIncludeInSpecification(true);
                                    }
                                }
                            }

                        }
                    }
                    else if (resultCode == InputResult.ResultCode.Normal || resultCode == InputResult.ResultCode.Normal)
                    {

                        // A finished selection flips the stored flag of each selected candidate
                        // and ends the loop; IDs outside the map are skipped.
                        foreach (McObjectId objID in objIDsList)
                        {
                            IKmGenericObjInst lo_objInst = null;
                            if (objIDToInstDict.ContainsKey(objID))
                            {
                                lo_objInst = objIDToInstDict[objID];
                            }

                            if (lo_objInst != null)
                            {
                                if (lo_objInst.IncludeInSpecification)
                                {
                                    lo_objInst.SetIncludeInSpecification(false);
                                }
                                else
                                {
                                    lo_objInst.SetIncludeInSpecification(true);
                                }
                            }
                        }
                        break;
                    }
                    else if (resultCode == InputResult.ResultCode.Cancel)
                    {
                        // Cancel ends the loop; flags already changed by command options stay
                        // changed.
                        break;
                    }
                }
            }
            else if (KmProjectManagerCommand.kRfMetaObj_InclInSpec == Command || KmProjectManagerCommand.kRfGroup_InclInSpec == Command)
            {
                // RF branch: the candidates are entities of the RF meta object's bound insertions,
                // or of the group's embedded RF insertions, and their flags are read and set
                // through RfMetaObject.GetIncludeInCalc and SetIncludeInCalc.
                List<McInsertionNode> boundInsertionsList = null;

                if (KmProjectManagerCommand.kRfMetaObj_InclInSpec == Command)
                {
                    RfMetaObject lo_rfMetaObj = GetRfMetaObject(Command_ProjectNodeID);
                    if (lo_rfMetaObj == null)
                    {
                        return;
                    }
                    boundInsertionsList = lo_rfMetaObj.GetBoundInsertions(false);
                }
                else if (KmProjectManagerCommand.kRfGroup_InclInSpec == Command)
                {
                    KmGroup lo_group = GetGroup(Command_ProjectNodeID);
                    if (lo_group == null)
                    {
                        return;
                    }
                    boundInsertionsList = lo_group.GetBoundRfEmbeddedInsertions(false);
                }

                if (boundInsertionsList == null || boundInsertionsList.Count == 0)
                {
                    return;
                }

                Dictionary<McObjectId, McDbEntity> boundEntMap = new Dictionary<McObjectId, McDbEntity>();
                foreach (var insertion in boundInsertionsList)
                {
                    if (insertion != null)
                    {
                        List<McObjNode> objectNodesList = insertion.GetObjects();
                        if (objectNodesList != null && objectNodesList.Count != 0)
                        {
                            foreach (McObjNode objectNode in objectNodesList)
                            {
                                if (objectNode != null)
                                {
                                    McDbEntity dbEnt = objectNode.GetObject(false);
                                    if (dbEnt != null)
                                    {
                                        // The indexer overwrites, so an entity reached through two
                                        // insertions appears once.
                                        boundEntMap[dbEnt.ID] = dbEnt;
                                    }
                                }
                            }
                        }
                    }
                }

                doc.ActiveView.MakeObjectsVisible(boundEntMap.Keys.ToList());

                HashSet<McDbEntity> inclInCalcSet = new HashSet<McDbEntity>();
                {
                    InputJig input = new InputJig();
                    input.SetCommands(McKM.Resources.Strings.InclInSpecCommandOptions);
                    // Same preview toggling as the KM branch, on entities.
                    input.SelectionAddFilter = ((object _em, SelectionChangedEventArgs args) =>
                    {
                        McDbEntity dbEnt = null;
                        if (boundEntMap.ContainsKey(args.ObjectId))
                        {
                            dbEnt = boundEntMap[args.ObjectId];
                        }

                        if (dbEnt == null)
                        {
                            args.Result = false;
                            return;
                        }
                        if (inclInCalcSet.Contains(dbEnt))
                        {
                            inclInCalcSet.Remove(dbEnt);
                        }
                        else
                        {
                            inclInCalcSet.Add(dbEnt);
                        }

                        HighlightInclInCalcInstances(boundEntMap, inclInCalcSet, dbEnt);
                    });
                    input.SelectionRemoveFilter = ((object _em, SelectionChangedEventArgs args) =>
                    {
                        McDbEntity dbEnt = null;
                        if (boundEntMap.ContainsKey(args.ObjectId))
                        {
                            dbEnt = boundEntMap[args.ObjectId];
                        }

                        if (dbEnt == null)
                        {
                            args.Result = false;
                            return;
                        }
                        if (inclInCalcSet.Contains(dbEnt))
                        {
                            inclInCalcSet.Remove(dbEnt);
                        }
                        else
                        {
                            inclInCalcSet.Add(dbEnt);
                        }

                        HighlightInclInCalcInstances(boundEntMap, inclInCalcSet, dbEnt);
                    });

                    // Same loop as the KM branch: reload and re-colour, then prompt; options 1, 2
                    // and 3 act on all entities, a selection flips each selected entity and ends,
                    // Cancel ends.
                    while (true)
                    {
                        RF_UpdateInclInCalcSet(boundEntMap, ref inclInCalcSet);
                        HighlightInclInCalcInstances(boundEntMap, inclInCalcSet);
                        List<McObjectId> objIDsList = new List<McObjectId>();
                        InputResult.ResultCode resultCode = input.SelectObjects(McKM.Resources.Strings.InclInSpecCommandPrompt, ref objIDsList);
                        if (resultCode == InputResult.ResultCode.Command)
                        {
                            int command_Id = input.GetCommand().CommandID;
                            foreach (McDbEntity dbEnt in boundEntMap.Values.ToList())
                            {
                                if (dbEnt != null)
                                {
                                    if (1 == command_Id)
                                    {
                                        if (!RfMetaObject.GetIncludeInCalc(dbEnt))
                                        {
                                            RfMetaObject.SetIncludeInCalc(dbEnt, true);
                                        }
                                    }
                                    else if (2 == command_Id)
                                    {
                                        if (RfMetaObject.GetIncludeInCalc(dbEnt))
                                        {
                                            RfMetaObject.SetIncludeInCalc(dbEnt, false);
                                        }
                                    }
                                    else if (3 == command_Id)
                                    {
                                        if (RfMetaObject.GetIncludeInCalc(dbEnt))
                                        {
                                            RfMetaObject.SetIncludeInCalc(dbEnt, false);
                                        }
                                        else
                                        {
                                            RfMetaObject.SetIncludeInCalc(dbEnt, true);
                                        }
                                    }
                                }
                            }
                        }
                        else if (resultCode == InputResult.ResultCode.Normal || resultCode == InputResult.ResultCode.Normal)
                        {

                            foreach (McObjectId objID in objIDsList)
                            {
                                McDbEntity dbEnt = null;
                                if (boundEntMap.ContainsKey(objID))
                                {
                                    dbEnt = boundEntMap[objID];
                                }

                                if (dbEnt != null)
                                {
                                    if (RfMetaObject.GetIncludeInCalc(dbEnt))
                                    {
                                        RfMetaObject.SetIncludeInCalc(dbEnt, false);
                                    }
                                    else
                                    {
                                        RfMetaObject.SetIncludeInCalc(dbEnt, true);
                                    }
                                }
                            }
                            break;
                        }
                        else if (resultCode == InputResult.ResultCode.Cancel)
                        {
                            break;
                        }
                    }
                }
            }
            else if (KmProjectManagerCommand.kGroupRef_InclInSpec == Command)
            {
                // Group-reference branch: needs both IDs; the candidates are the assembly
                // occurrences of the first group inside the second.
                if (Command_ProjectNodeID.IsNull || Command_ProjectNodeID_02.IsNull)
                {
                    return;
                }

                KmGroup embeddedGroup = GetGroup(Command_ProjectNodeID);
                if (embeddedGroup == null)
                {
                    return;
                }

                KmGroup assemblyGroup = GetGroup(Command_ProjectNodeID_02);
                if (assemblyGroup == null)
                {
                    return;
                }

                List<KmAsmOccInst> asmOccsList = assemblyGroup.GetAsmOccInstances(embeddedGroup);
                if (asmOccsList == null || asmOccsList.Count == 0)
                {
                    return;
                }

                Dictionary<McObjectId, KmAsmOccInst> asmOccMap = new Dictionary<McObjectId, KmAsmOccInst>();
                foreach (var kmAsmOccInst in asmOccsList)
                {
                    if (kmAsmOccInst != null)
                    {
                        // Keyed by occurrence ID; a repeated ID keeps the last occurrence.
                        asmOccMap[kmAsmOccInst.ID] = kmAsmOccInst;
                    }
                }

                doc.ActiveView.MakeObjectsVisible(asmOccMap.Keys.ToList());

                HashSet<KmAsmOccInst> inclInCalcSet = new HashSet<KmAsmOccInst>();

                {
                    InputJig input = new InputJig();
                    input.SetCommands(McKM.Resources.Strings.InclInSpecCommandOptions);
                    // Same preview toggling as the other branches, on assembly occurrences.
                    input.SelectionAddFilter = ((object _em, SelectionChangedEventArgs args) =>
                    {
                        KmAsmOccInst asmOccInst = null;
                        if (asmOccMap.ContainsKey(args.ObjectId))
                        {
                            asmOccInst = asmOccMap[args.ObjectId];
                        }

                        if (asmOccInst == null)
                        {
                            args.Result = false;
                            return;
                        }
                        if (inclInCalcSet.Contains(asmOccInst))
                        {
                            inclInCalcSet.Remove(asmOccInst);
                        }
                        else
                        {
                            inclInCalcSet.Add(asmOccInst);
                        }

                        HighlightInclInCalcInstances(asmOccMap, inclInCalcSet, asmOccInst);
                    });
                    input.SelectionRemoveFilter = ((object _em, SelectionChangedEventArgs args) =>
                    {
                        KmAsmOccInst asmOccInst = null;
                        if (asmOccMap.ContainsKey(args.ObjectId))
                        {
                            asmOccInst = asmOccMap[args.ObjectId];
                        }

                        if (asmOccInst == null)
                        {
                            args.Result = false;
                            return;
                        }
                        if (inclInCalcSet.Contains(asmOccInst))
                        {
                            inclInCalcSet.Remove(asmOccInst);
                        }
                        else
                        {
                            inclInCalcSet.Add(asmOccInst);
                        }

                        HighlightInclInCalcInstances(asmOccMap, inclInCalcSet, asmOccInst);
                    });

                    // Same prompt loop, with flags read and set on each occurrence's
                    // IncludeInSpecification.
                    while (true)
                    {
                        KmAsmOccInst_UpdateInclInCalcSet(asmOccMap, ref inclInCalcSet);
                        HighlightInclInCalcInstances(asmOccMap, inclInCalcSet);
                        List<McObjectId> objIDsList = new List<McObjectId>();
                        InputResult.ResultCode resultCode = input.SelectObjects(McKM.Resources.Strings.InclInSpecCommandPrompt, ref objIDsList);
                        if (resultCode == InputResult.ResultCode.Command)
                        {
                            int command_Id = input.GetCommand().CommandID;
                            foreach (KmAsmOccInst asmOccInst in asmOccMap.Values.ToList())
                            {
                                if (asmOccInst != null)
                                {
                                    if (1 == command_Id)
                                    {
                                        if (!asmOccInst.IncludeInSpecification)
                                        {
                                            asmOccInst.SetIncludeInSpecification(true);
                                        }
                                    }
                                    else if (2 == command_Id)
                                    {
                                        if (asmOccInst.IncludeInSpecification)
                                        {
                                            asmOccInst.SetIncludeInSpecification(false);
                                        }
                                    }
                                    else if (3 == command_Id)
                                    {
                                        if (asmOccInst.IncludeInSpecification)
                                        {
                                            asmOccInst.SetIncludeInSpecification(false);
                                        }
                                        else
                                        {
                                            asmOccInst.SetIncludeInSpecification(true);
                                        }
                                    }
                                }
                            }
                        }
                        else if (resultCode == InputResult.ResultCode.Normal || resultCode == InputResult.ResultCode.Normal)
                        {

                            foreach (McObjectId objID in objIDsList)
                            {
                                KmAsmOccInst asmOccInst = null;
                                if (asmOccMap.ContainsKey(objID))
                                {
                                    asmOccInst = asmOccMap[objID];
                                }

                                if (asmOccInst != null)
                                {
                                    if (asmOccInst.IncludeInSpecification)
                                    {
                                        asmOccInst.SetIncludeInSpecification(false);
                                    }
                                    else
                                    {
                                        asmOccInst.SetIncludeInSpecification(true);
                                    }
                                }
                            }
                            break;
                        }
                        else if (resultCode == InputResult.ResultCode.Cancel)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Colours KM instances by whether they are in the included set. Given a changed instance,
        /// only that one is re-coloured; otherwise every instance is. Highlight is turned off
        /// before being turned on with the new colour so the colour replaces the old one; a null
        /// set leaves every instance in the enabled colour.
        /// </summary>
        private static void HighlightInclInCalcInstances(List<IKmGenericObjInst> instancesList, HashSet<IKmGenericObjInst> includedInCalcSet, IKmGenericObjInst changedObjInst = null)
        {
            // An empty list returns before a changed instance is looked at, so nothing is
            // re-coloured at all.
            if (instancesList == null || instancesList.Count == 0)
            {
                return;
            }

            if (changedObjInst != null)
            {
                McDbEntity ent = changedObjInst.GetDbEntity();

                if (ent == null)
                {
                    return;
                }

                ent.Highlight(false);

                Color clr = KmUtil.ColorObjEnabled;
                if (includedInCalcSet != null && includedInCalcSet.Contains(changedObjInst) == false)
                {
                    clr = KmUtil.ColorObjDisabled;
                }

                ent.Highlight(true, clr);

                return;
            }

            foreach (IKmGenericObjInst instance in instancesList)
            {
                if (instance != null)
                {
                    McDbEntity ent = instance.GetDbEntity();

                    if (ent == null)
                    {
                        continue;
                    }

                    ent.Highlight(false);

                    Color clr = KmUtil.ColorObjEnabled;
                    if (includedInCalcSet != null && includedInCalcSet.Contains(instance) == false)
                    {
                        clr = KmUtil.ColorObjDisabled;
                    }

                    ent.Highlight(true, clr);
                }
            }
        }

        /// <summary>
        /// Rebuilds the included set from the stored IncludeInSpecification flags. It is passed by
        /// ref so a null set can be replaced with a new one, and it is cleared before filling so
        /// earlier preview toggles are dropped.
        /// </summary>
        private static void UpdateInclInCalcSet(List<IKmGenericObjInst> instancesList, ref HashSet<IKmGenericObjInst> includedInCalcSet)
        {
            if (includedInCalcSet == null)
            {
                includedInCalcSet = new HashSet<IKmGenericObjInst>();
            }

            includedInCalcSet.Clear();

            if (instancesList == null || instancesList.Count == 0)
            {
                return;
            }

            foreach (IKmGenericObjInst instance in instancesList)
            {
                if (instance != null)
                {
                    if (instance.IncludeInSpecification == true)
                    {
                        includedInCalcSet.Add(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Same colouring as the KM overload, for RF entities; a null map does nothing, and the
        /// changed entity needs no lookup.
        /// </summary>
        private static void HighlightInclInCalcInstances(Dictionary<McObjectId, McDbEntity> allBoundEntMap, HashSet<McDbEntity> inclInCalcSet, McDbEntity changedDbEnt = null)
        {
            if (allBoundEntMap == null)
            {
                return;
            }

            if (changedDbEnt != null)
            {
                changedDbEnt.Highlight(false);

                Color clr = KmUtil.ColorObjEnabled;
                if (inclInCalcSet != null && inclInCalcSet.Contains(changedDbEnt) == false)
                {
                    clr = KmUtil.ColorObjDisabled;
                }

                changedDbEnt.Highlight(true, clr);

                return;
            }

            foreach (McObjectId entId in allBoundEntMap.Keys)
            {
                McDbEntity dbEnt = allBoundEntMap[entId];
                if (dbEnt != null)
                {
                    dbEnt.Highlight(false);

                    Color clr = KmUtil.ColorObjEnabled;
                    if (inclInCalcSet != null && inclInCalcSet.Contains(dbEnt) == false)
                    {
                        clr = KmUtil.ColorObjDisabled;
                    }

                    dbEnt.Highlight(true, clr);
                }
            }
        }

        /// <summary>
        /// Rebuilds the RF included set from RfMetaObject.GetIncludeInCalc of each mapped entity,
        /// after clearing it; null entities are skipped.
        /// </summary>
        private static void RF_UpdateInclInCalcSet(Dictionary<McObjectId, McDbEntity> allBoundEntMap, ref HashSet<McDbEntity> inclInCalcSet)
        {
            if (inclInCalcSet == null)
            {
                inclInCalcSet = new HashSet<McDbEntity>();
            }

            inclInCalcSet.Clear();

            if (allBoundEntMap == null)
            {
                return;
            }

            foreach (McObjectId entId in allBoundEntMap.Keys)
            {
                McDbEntity dbEnt = allBoundEntMap[entId];
                if (dbEnt != null)
                {
                    if (RfMetaObject.GetIncludeInCalc(dbEnt) == true)
                    {
                        inclInCalcSet.Add(dbEnt);
                    }
                }
            }
        }

        /// <summary>
        /// Same colouring for assembly occurrences, done on each occurrence's DbEntity.
        /// </summary>
        private static void HighlightInclInCalcInstances(Dictionary<McObjectId, KmAsmOccInst> asmOccMap, HashSet<KmAsmOccInst> inclInCalcSet, KmAsmOccInst changedAsmOccInst = null)
        {
            if (asmOccMap == null)
            {
                return;
            }

            if (changedAsmOccInst != null)
            {
                changedAsmOccInst.DbEntity.Highlight(false);

                Color clr = KmUtil.ColorObjEnabled;
                if (inclInCalcSet != null && inclInCalcSet.Contains(changedAsmOccInst) == false)
                {
                    clr = KmUtil.ColorObjDisabled;
                }

                changedAsmOccInst.DbEntity.Highlight(true, clr);

                return;
            }

            foreach (McObjectId entId in asmOccMap.Keys)
            {
                KmAsmOccInst asmOccInst = asmOccMap[entId];
                if (asmOccInst != null)
                {
                    asmOccInst.DbEntity.Highlight(false);

                    Color clr = KmUtil.ColorObjEnabled;
                    if (inclInCalcSet != null && inclInCalcSet.Contains(asmOccInst) == false)
                    {
                        clr = KmUtil.ColorObjDisabled;
                    }

                    asmOccInst.DbEntity.Highlight(true, clr);
                }
            }
        }

        /// <summary>
        /// Rebuilds the occurrence set from each occurrence's IncludeInSpecification after clearing
        /// it.
        /// </summary>
        private static void KmAsmOccInst_UpdateInclInCalcSet(Dictionary<McObjectId, KmAsmOccInst> asmOccMap, ref HashSet<KmAsmOccInst> inclInCalcSet)
        {
            if (inclInCalcSet == null)
            {
                inclInCalcSet = new HashSet<KmAsmOccInst>();
            }

            inclInCalcSet.Clear();

            if (asmOccMap == null)
            {
                return;
            }

            foreach (McObjectId entId in asmOccMap.Keys)
            {
                KmAsmOccInst asmOccInst = asmOccMap[entId];
                if (asmOccInst != null)
                {
                    if (asmOccInst.IncludeInSpecification == true)
                    {
                        inclInCalcSet.Add(asmOccInst);
                    }
                }
            }
        }


        /// <summary>
        /// Needs both a target object and a property name; the value is wrapped in an ExValue with
        /// that name and passed to Change with false as the second argument.
        /// </summary>
        private static void ParametricObject_SetProperty()
        {
            if (Command_ParametricObject != null && !string.IsNullOrEmpty(Command_PropertySystemName))
            {
                ExValue modifiedValue = new ExValue(Command_PropertySystemName, Command_SetValue);

                if (modifiedValue != null)
                {
                    Command_ParametricObject.Change(modifiedValue, false);
                }
            }
        }

        /// <summary>
        /// With a node ID, adds a "kmconstruction" subgroup to that group and marks the group
        /// expanded in the tree. Without one, creates a root construction of the command's project
        /// type.
        /// </summary>
        private static void Create_Construction()
        {
            if (false == Command_ProjectNodeID.IsNull)
            {
                KmGroup grpParent = GetGroup(Command_ProjectNodeID);

                if (grpParent != null)
                {
                    grpParent.CreateSubGroup("kmconstruction");
                    // The test covers a missing entry and an entry set to false; in both cases the
                    // entry ends as true.
                    if (!McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary.ContainsKey(Command_ProjectNodeID)
                        || !McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary[Command_ProjectNodeID])
                    {
                        McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary[Command_ProjectNodeID] = true;
                    }
                }
            }
            else
            {
                KmProject prj = KmProject.TryGetCurrent();

                if (prj != null)
                {
                    // Unk is read as KM for the new root construction.
                    KmProject.PrjType prjType = Command_PrjType;
                    if (prjType == KmProject.PrjType.Unk)
                    {
                        prjType = KmProject.PrjType.KM;
                    }

                    KmGroup rootGrp = prj.CreateRootConstruction(prjType);

                    if (rootGrp != null)
                    {
                        // The new root group is activated only when the project has no active
                        // group.
                        if (prj.GetActiveGroup() == null)
                        {
                            prj.ActivateGroup(rootGrp);
                        }
                    }

                    // The root node of this project type is marked expanded in the tree so the new
                    // construction shows.
                    if (false == McKM.ProjectManager.ViewModels.KmRootNodeViewModel.m_ExpandedRoots.Contains(prjType))
                    {
                        McKM.ProjectManager.ViewModels.KmRootNodeViewModel.m_ExpandedRoots.Add(prjType);
                    }
                }
            }
        }


        /// <summary>
        /// Deletes every node in the shared delete set, in a way chosen by node kind, then removes
        /// them from any copy or cut set, clears the delete set and activates another group if an
        /// active one was deleted. It does nothing unless the set's operation is eDelete.
        /// </summary>
        private static void DeleteSelectedNodes()
        {
            if (McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete == null)
            {
                return;
            }

            if (McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete.m_NodesSet == null)
            {
                return;
            }

            if (McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eDelete != McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete.m_Operation)
            {
                return;
            }

            List<KmProject.PrjType> activeGroupIsNotSetList = new List<KmProject.PrjType>();

            foreach (var nodeInfo in McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete.m_NodesSet)
            {
                if (nodeInfo == null)
                {
                    continue;
                }

                if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kGroup == nodeInfo.NodeType)
                {
                    KmGroup inner_group = nodeInfo.GetGroup();
                    if (inner_group == null)
                    {
                        continue;
                    }
                    // The project type of each active group being deleted is noted once, so the
                    // code after the loop can activate a replacement.
                    if (KmProject.PrjType.Unk != inner_group.ProjType && inner_group.Active && !activeGroupIsNotSetList.Contains(inner_group.ProjType))
                    {
                        activeGroupIsNotSetList.Add(inner_group.ProjType);
                    }
                    inner_group.Delete();
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kGroupRef == nodeInfo.NodeType)
                {
                    KmGroup inner_group = nodeInfo.GetGroup();
                    if (inner_group == null)
                    {
                        continue;
                    }

                    KmGroup hostGrp = nodeInfo.GetHostGroup();
                    if (hostGrp == null)
                    {
                        continue;
                    }

                    // For a group reference, placed occurrences of the group in the host are
                    // erased. With none placed and no containing occurrences counted, the group
                    // node is taken out of the host's "asms" node groups instead.
                    List<KmAsmOccInst> asmOccInstances = hostGrp.GetAsmOccInstances(inner_group);

                    if (asmOccInstances == null || asmOccInstances.Count == 0)
                    {
                        if (inner_group.GetCountOfContainingAsmOccs(false, hostGrp) == 0)
                        {
                            List<McNodeGroup> nodeGroupsList = hostGrp.PrjNode.GetGroups("asms");
                            if (nodeGroupsList != null && nodeGroupsList.Count > 0)
                            {
                                foreach (McNodeGroup nodeGroup in nodeGroupsList)
                                {
                                    nodeGroup.Items.Remove(inner_group.PrjNode);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (KmAsmOccInst asmOcc in asmOccInstances)
                        {
                            if (asmOcc != null && asmOcc.DbEntity != null)
                            {
                                asmOcc.DbEntity.Erase();
                            }
                        }
                    }
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kKmMetaObject == nodeInfo.NodeType)
                {
                    KmMetaObject metaObj = nodeInfo.GetKmMetaObject();
                    if (metaObj == null)
                    {
                        continue;
                    }
                    metaObj.Delete();
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPile == nodeInfo.NodeType)
                {
                    KmMetaPile metaPile = nodeInfo.GetMetaPile();
                    if (metaPile == null)
                    {
                        continue;
                    }

                    metaPile.Delete();
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaFence == nodeInfo.NodeType)
                {
                    KmMetaFence metaFence = nodeInfo.GetMetaFence();
                    if (metaFence != null)
                    {
                        metaFence.Delete();
                    }
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPlate == nodeInfo.NodeType)
                {
                    KmMetaPlate metaPlate = nodeInfo.GetMetaPlate();
                    if (metaPlate == null)
                    {
                        continue;
                    }
                    metaPlate.Delete();
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaBoltedConnection == nodeInfo.NodeType)
                {
                    KmMetaBoltedConnection metaBoltedConnection = nodeInfo.GetMetaBoltedConnection();
                    if (metaBoltedConnection != null)
                    {
                        metaBoltedConnection.Delete();
                    }
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kRfMetaObject == nodeInfo.NodeType)
                {
                    RfMetaObject rfMetaObject = nodeInfo.GetRfMetaObject();
                    if (rfMetaObject != null)
                    {
                        rfMetaObject.Delete();
                    }
                }
                else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kView == nodeInfo.NodeType)
                {
                    KmView view = nodeInfo.GetView();
                    if (view != null)
                    {
                        view.Delete();
                    }
                }
            }


            // Deleted nodes are removed from the copy or cut set so a later paste does not use
            // them.
            if (McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo != null)
            {
                McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.RemoveNodes(McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete);
            }

            McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesForDelete.Clear();

            // When an active group was deleted and none is active now, the list is extended with
            // every other non-Unk type after the deleted ones. The first type with a working group
            // decides: that group is activated unless it is already active, and the search stops.
            // Example: deleting the active KM group tries KM first, then the rest in enum order.
            if (activeGroupIsNotSetList.Count > 0)
            {
                KmProject prj = KmProject.TryGetCurrent();
                if (prj != null)
                {
                    if (prj.GetActiveGroup() == null)
                    {
                        foreach (KmProject.PrjType type in Enum.GetValues(typeof(KmProject.PrjType)))
                        {
                            if (KmProject.PrjType.Unk != type)
                            {
                                if (!activeGroupIsNotSetList.Contains(type))
                                {
                                    activeGroupIsNotSetList.Add(type);
                                }
                            }
                        }

                        foreach (KmProject.PrjType type in activeGroupIsNotSetList)
                        {
                            if (KmProject.PrjType.Unk != type)
                            {
                                KmGroup strongGroup = prj.GetWorkingGroup(false, type);
                                if (strongGroup != null)
                                {
                                    if (strongGroup.Active)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        prj.ActivateGroup(strongGroup);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a view of Command_ViewType in the XY plane for the optional group, with Unk read
        /// as KM for the project type. When PlaceObject returns s_Ok, the group named by
        /// Command_ProjectNodeID is made active. Exceptions are dropped.
        /// </summary>
        private static void Group_CreateView()
        {
            if (KmView.KmViewType.kUndef == Command_ViewType)
            {
                return;
            }

            KmGroup groupOfCreatedView = null;

            if (false == Command_ProjectNodeID.IsNull)
            {
                groupOfCreatedView = GetGroup(Command_ProjectNodeID);
            }

            try
            {
                KmProject.PrjType activeObjectGroupProjType = Command_PrjType;
                if (KmProject.PrjType.Unk == activeObjectGroupProjType)
                {
                    activeObjectGroupProjType = KmProject.PrjType.KM;
                }
                KmProject prj = KmProject.TryGetCurrent();
                if (prj != null)
                {
                    var kmView = prj.CreateView(groupOfCreatedView, Command_ViewType, Plane3d.XYPlane, null, activeObjectGroupProjType);
                    if (kmView != null)
                    {
                        if (kmView.PlaceObject() == hresult.s_Ok)
                        {
                            Group_SetActive();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pastes the nodes of the shared copy or cut set into the command's node inside one undo
        /// point, rolling it all back when _PasteNodes asks for it. After a cut the set is cleared
        /// whether or not the paste worked.
        /// </summary>
        private static void PasteNodes()
        {
            if (McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo == null)
            {
                return;
            }

            if (McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_NodesSet == null)
            {
                return;
            }

            if (McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eCopy != McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_Operation &&
                McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eCut != McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_Operation)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                Boolean bMakeUndo = false;

                _PasteNodes(out bMakeUndo);

                if (bMakeUndo)
                {
                    undoPoint.Undo();
                }
            }

            if (McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eCut == McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_Operation)
            {
                McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.Clear();
            }
        }


        /// <summary>
        /// For a copy, meta objects are first copied together with their instances in one call;
        /// their source IDs are then skipped in the per-node loop. Every other node, and every node
        /// of a cut, goes through Paste. The first failure, or any exception, stops the loop and
        /// asks for an undo.
        /// </summary>
        private static void _PasteNodes(out Boolean bMakeUndo)
        {
            bMakeUndo = false;

            try
            {
                Boolean bIsCut = McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eCut == McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_Operation;
                HashSet<McObjectId> pastedObjNodesSet = new HashSet<McObjectId>();
                if (McKM.ProjectManager.ViewModels.MultipleNodesOperationInfo.eOperation.eCopy == McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_Operation)
                {
                    HashSet<McObjectId> metaObjsToCopyNodesSet = new HashSet<McObjectId>();
                    foreach (var nodeInfo in McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_NodesSet)
                    {
                        if (nodeInfo == null)
                        {
                            continue;
                        }

                        if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kKmMetaObject == nodeInfo.NodeType ||
                            McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPlate == nodeInfo.NodeType ||
                            McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPile == nodeInfo.NodeType ||
                            McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaFence == nodeInfo.NodeType ||
                            McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kRfMetaObject == nodeInfo.NodeType)
                        {
                            // Only node IDs that are set are collected, and each at most once.
                            if (false == nodeInfo.NodeID.IsNull)
                            {
                                if (!metaObjsToCopyNodesSet.Contains(nodeInfo.NodeID))
                                {
                                    metaObjsToCopyNodesSet.Add(nodeInfo.NodeID);
                                }
                            }
                        }
                    }

                    if (metaObjsToCopyNodesSet.Count > 0)
                    {
                        KmProject prj = KmProject.TryGetCurrent();
                        KmGroup grp = GetGroup(Command_ProjectNodeID);

                        if (prj != null && grp != null)
                        {
                            Boolean allMetaObjsWasSuccessfullyCopied;
                            prj.CopyAllMetaObjsIncludeInstances(grp, metaObjsToCopyNodesSet.ToList(), bIsCut, out allMetaObjsWasSuccessfullyCopied);

                            // If any meta object was not copied, the whole paste is undone.
                            if (false == allMetaObjsWasSuccessfullyCopied)
                            {
                                bMakeUndo = true;
                                return;
                            }

                            // The source node IDs are recorded so the per-node loop below does not
                            // copy them a second time.
                            foreach (var pastedMetaObjId in metaObjsToCopyNodesSet)
                            {
                                if (!pastedMetaObjId.IsNull)
                                {
                                    pastedObjNodesSet.Add(pastedMetaObjId);
                                }
                            }
                        }
                    }
                }

                foreach (var nodeInfo in McKM.ProjectManager.ViewModels.KmProjectManagerViewModel.sMultipleNodesOperationInfo.m_NodesSet)
                {
                    if (nodeInfo == null)
                    {
                        continue;
                    }

                    if (nodeInfo.NodeID.IsNull == false)
                    {
                        if (pastedObjNodesSet.Contains(nodeInfo.NodeID))
                        {
                            continue;
                        }
                    }

                    Boolean paste_wasnt_successfully;

                    // Paste's return value is not read: a node it cannot handle is passed over,
                    // and only its undo request stops the loop.
                    Paste(Command_ProjectNodeID, nodeInfo, Command_PrjType, bIsCut, out paste_wasnt_successfully);
                    if (paste_wasnt_successfully)
                    {
                        bMakeUndo = true;
                        return;
                    }
                }
            }
            catch
            {
                bMakeUndo = true;
                return;
            }

            return;
        }

        /// <summary>
        /// Moves the dragged nodes into the command's node as a cut, one by one, inside one undo
        /// point. The first failure or any exception undoes the whole move, and the drag info is
        /// cleared in all cases.
        /// </summary>
        private static void DragDropSelectedNodes()
        {
            if (McKM.UI.Views.KmProjectManagerTab.sSelectedNodesDragDropInfo == null)
            {
                return;
            }

            if (McKM.UI.Views.KmProjectManagerTab.sSelectedNodesDragDropInfo.m_NodesSet == null)
            {
                return;
            }

            if (MultipleNodesOperationInfo.eOperation.eUndefined == McKM.UI.Views.KmProjectManagerTab.sSelectedNodesDragDropInfo.m_Operation)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                Boolean bMakeUndo = false;
                try
                {
                    foreach (var nodeInfo in McKM.UI.Views.KmProjectManagerTab.sSelectedNodesDragDropInfo.m_NodesSet)
                    {
                        if (nodeInfo == null)
                        {
                            continue;
                        }

                        Paste(Command_ProjectNodeID, nodeInfo, Command_PrjType, true, out bMakeUndo);

                        if (bMakeUndo)
                        {
                            break;
                        }
                    }
                }

                catch 
                {
                    bMakeUndo = true;
                }

                if (bMakeUndo)
                {
                    undoPoint.Undo();
                }
            }

            McKM.UI.Views.KmProjectManagerTab.sSelectedNodesDragDropInfo.Clear();
        }


        /// <summary>
        /// Copies or moves one node into the destination group. destGroup is null when the
        /// destination ID is null or does not resolve, which only group nodes accept. bMakeUndo is
        /// set only when a copy fails; a false result alone means the node was not handled.
        /// </summary>
        private static Boolean Paste(McObjectId destNodeID, McKM.ProjectManager.ViewModels.KmNodeInfo pasteNodeInfo, KmProject.PrjType prjType, Boolean bIsCut, out Boolean bMakeUndo)
        {
            bMakeUndo = false;
            KmGroup destGroup = null;

            if (false == destNodeID.IsNull)
            {
                destGroup = GetGroup(destNodeID);
            }

            if (pasteNodeInfo == null)
            {
                return false;
            }

            if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kGroup == pasteNodeInfo.NodeType)
            {
                KmGroup pasteGroup = pasteNodeInfo.GetGroup();
                if (pasteGroup == null)
                {
                    return false;
                }
                // Unk is passed on as ByContext for groups.
                KmProject.PrjType prjTypeToPaste = prjType;
                if (KmProject.PrjType.Unk == prjTypeToPaste)
                {
                    prjTypeToPaste = KmProject.PrjType.ByContext;
                }
                KmProject destProject = KmProject.TryGetCurrent();
                if (bIsCut)
                {
                    return pasteGroup.MoveToAnotherGroup(destGroup, destProject, prjTypeToPaste);
                }
                else
                {
                    // The view-instance set of extra object IDs to copy is started empty before a
                    // group copy and set back to null after a successful one.
                    if (KmViewInstance.s_otherObjIds2Copy == null)
                    {
                        KmViewInstance.s_otherObjIds2Copy = new HashSet<McObjectId>();
                    }

                    KmGroup copiedGroup = pasteGroup.CopyToAnotherGroup(destGroup, destProject, prjTypeToPaste);
                    if (copiedGroup == null)
                    {
                        bMakeUndo = true;
                        return false;
                    }

                    KmViewInstance.s_otherObjIds2Copy = null;

                    // The destination group, or the root of a concrete project type when there is
                    // no destination, is marked expanded so the copied group shows.
                    if (destGroup != null)
                    {
                        if (!McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary.ContainsKey(destNodeID)
                            || !McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary[destNodeID])
                        {
                            McKM.ProjectManager.ViewModels.KmNodeViewModel.ExpandDictionary[destNodeID] = true;
                        }
                    }
                    else if (KmProject.PrjType.Unk != prjType && KmProject.PrjType.ByContext != prjType && false == McKM.ProjectManager.ViewModels.KmRootNodeViewModel.m_ExpandedRoots.Contains(prjType))
                    {
                        McKM.ProjectManager.ViewModels.KmRootNodeViewModel.m_ExpandedRoots.Add(prjType);
                    }

                    return true;
                }
            }
            else
            {
                if (destGroup != null)
                {
                    if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kKmMetaObject == pasteNodeInfo.NodeType ||
                        McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPlate == pasteNodeInfo.NodeType ||
                        McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPile == pasteNodeInfo.NodeType ||
                        McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaFence == pasteNodeInfo.NodeType ||
                        McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaBoltedConnection == pasteNodeInfo.NodeType)
                    {
                        IKmGenericMetaObj pasteMetaObject = null;

                        if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kKmMetaObject == pasteNodeInfo.NodeType)
                        {
                            pasteMetaObject = pasteNodeInfo.GetKmMetaObject();
                        }
                        else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPlate == pasteNodeInfo.NodeType)
                        {
                            pasteMetaObject = pasteNodeInfo.GetMetaPlate();
                        }
                        else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaPile == pasteNodeInfo.NodeType)
                        {
                            pasteMetaObject = pasteNodeInfo.GetMetaPile();
                        }
                        else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaFence == pasteNodeInfo.NodeType)
                        {
                            pasteMetaObject = pasteNodeInfo.GetMetaFence();
                        }
                        else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kMetaBoltedConnection == pasteNodeInfo.NodeType)
                        {
                            pasteMetaObject = pasteNodeInfo.GetMetaBoltedConnection();
                        }

                        if (pasteMetaObject == null)
                        {
                            return false;
                        }

                        if (pasteMetaObject.Project == null)
                        {
                            return false;
                        }

                        // Meta objects are first copied with their instances by the source
                        // project, at the identity transform. When that returns null, the generic
                        // copy of the meta object is tried next; the code notes this is for
                        // instance insertions made under Tekla or Rm.
                        IKmGenericMetaObj newMetaObj = pasteMetaObject.Project.CopyKmMetaObjIncludeInstances(destGroup, pasteMetaObject, bIsCut, Matrix3d.Identity, null, false);
                        //--->>> for use instance insertions, that maked under Tekla or Rm:
                        if (null == newMetaObj)
                        {
                            Boolean bCopyResult = false;
                            newMetaObj = KmGenericObjects.CopyKmGenericMetaObject(destGroup, pasteMetaObject, false, null, false, ref bCopyResult);
                        }
                        //---<<<

                        if (newMetaObj == null)
                        {
                            bMakeUndo = true;
                            return false;
                        }

                        // A cut deletes the source only after the copy has succeeded.
                        if (bIsCut)
                        {
                            pasteMetaObject.Delete();
                        }

                        return true;
                    }
                    else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kView == pasteNodeInfo.NodeType)
                    {
                        // Views are moved for a cut and copied otherwise; a failed copy asks for
                        // an undo.
                        KmView pasteView = pasteNodeInfo.GetView();
                        if (pasteView == null)
                        {
                            return false;
                        }
                        if (bIsCut)
                        {
                            return pasteView.MoveToAnotherGroup(destGroup);
                        }
                        else
                        {
                            KmView copiedRmViewFromOtherDoc = pasteView.CopyToAnotherGroup(destGroup);
                            if (copiedRmViewFromOtherDoc == null)
                            {
                                bMakeUndo = true;
                                return false;
                            }
                            return true;
                        }
                    }
                    else if (McKM.ProjectManager.ViewModels.KmNodeInfo.KmNodeType.kRfMetaObject == pasteNodeInfo.NodeType)
                    {
                        // RF meta objects follow the same pattern: copy with instances through the
                        // source project, then KmProject.CopyRfMetaObject as a fallback, and
                        // delete the source on a cut.
                        RfMetaObject rfMetaObj = pasteNodeInfo.GetRfMetaObject();
                        if (rfMetaObj == null)
                        {
                            return false;
                        }
                        RfMetaObject newRfObj = rfMetaObj.Project.CopyRfMetaObjIncludeInstances(destGroup, rfMetaObj, bIsCut, Matrix3d.Identity, null, false);
                        if(newRfObj == null)
                        {
                            newRfObj = KmProject.CopyRfMetaObject(destGroup, rfMetaObj);
                        }

                        if(null == newRfObj)
                        {
                            bMakeUndo = true;
                            return false;
                        }

                        if(bIsCut)
                        {
                            rfMetaObj.Delete();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the command's group the active group of the current project; Group_CreateView also
        /// calls it after placing a view.
        /// </summary>
        private static void Group_SetActive()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmGroup activeGrp = GetGroup(Command_ProjectNodeID);
            if (activeGrp == null)
            {
                return;
            }

            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return;
            }

            prj.ActivateGroup(activeGrp);
        }

        /// <summary>
        /// Sets the property object the caller put in Command_McDynamicProperty; the node ID is not
        /// read.
        /// </summary>
        private static void RfMetaObject_SetProperty()
        {
            if (Command_McDynamicProperty == null)
                return;

            Command_McDynamicProperty.SetValue(Command_SetValue);
        }
        /// <summary>
        /// Finds the named property on the meta plate and sets it; an unknown name is ignored.
        /// </summary>
        private static void Plate_SetProperty()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaPlate metaPlate = GetPlate(Command_ProjectNodeID);

            if (metaPlate != null)
            {
                McDynamicProperty prop = metaPlate.GetProperty(Command_PropertySystemName);
                if (prop != null)
                {
                    prop.SetValue(Command_SetValue);
                }
            }
        }
        /// <summary>
        /// Clears the plate's count override.
        /// </summary>
        private static void Plate_ClearCountOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaPlate metaPlate = GetPlate(Command_ProjectNodeID);
            if (metaPlate != null)
            {
                metaPlate.ClearCountOverriding();
            }
        }


        /// <summary>
        /// Same flow as MetaObject_Edit, for plates: it edits the first instance or a temporary
        /// one, copies values back on OK, erases a temporary instance and undoes on Cancel.
        /// </summary>
        private static void MetaPlate_Edit()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaPlate metaPlate = GetPlate(Command_ProjectNodeID);

            if (metaPlate == null)
            {
                return;
            }


            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                KmPlateInstance platInst = null;

                // bInstanceWasCreated - создал ли я
                // instance ведь есть может быть передан для редактирования
                // итог надо уничтожить instance, чтобы не остался временный объект
                // созданный для того чтобы открыть команду редактирования
                Boolean bInstanceWasCreated = false;

                List<KmPlateInstance> instancesList = metaPlate.GetInstances(false);
                if (instancesList == null || instancesList.Count == 0)
                {
                    bInstanceWasCreated = true;

                    if (false == _Create_KmPlateInst(metaPlate.HostGroup, metaPlate, eKmInstUpdateDirection.eUpdateFromMetaObjectToInst, out platInst))
                    {
                        if (platInst != null)
                        {
                            platInst.DbEntity.Erase();
                        }

                        undoPoint.Undo();
                        return;
                    }
                }
                else
                {
                    platInst = instancesList[0];
                }

                if (platInst == null)
                {
                    undoPoint.Undo();
                    return;
                }

                PlateEditDialog_ViewModel vm = new PlateEditDialog_ViewModel(platInst, null, false);

                vm.DisplayOnlyMetaObjectProperties = true;

                using (PlateEditDialog edit_wnd = new PlateEditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        metaPlate.UpdateByTemplate(platInst, true);

                        vm.AddSelectedStdItemToHistory();
                    }

                    if (bInstanceWasCreated)
                    {
                        platInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Runs plate creation in an undo point and rolls it back unless confirmed.
        /// </summary>
        private static void MetaPlate_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }
            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();
                if (!_CreateMetaPlateWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }
        }

        /// <summary>
        /// Creates a meta plate of subtype "Plate", shows the plate dialog on a temporary instance,
        /// keeps the plate only on OK and erases the instance in both cases; exceptions give false.
        /// </summary>
        private static Boolean _CreateMetaPlateWithoutInstances()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return false;
                }

                KmProject prj = KmProject.TryGetCurrent();

                if (prj == null)
                {
                    return false;
                }
                KmGroup group = GetGroup(Command_ProjectNodeID);
                if (group == null)
                {
                    return false;
                }

                KmMetaPlate plate = prj.CreateMetaPlate(group, "Plate");
                if (plate == null)
                {
                    return false;
                }

                KmPlateInstance platInst;

                if (false == _Create_KmPlateInst(group, plate, eKmInstUpdateDirection.eUpdateFromInstToMetaObject, out platInst))
                {
                    if (platInst != null)
                    {
                        platInst.DbEntity.Erase();
                    }
                    return false;
                }

                PlateEditDialog_ViewModel vm = new PlateEditDialog_ViewModel(platInst, null, false);

                vm.DisplayOnlyMetaObjectProperties = true;

                using (PlateEditDialog edit_wnd = new PlateEditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        plate.DeletionProhibited = true;
                        plate.UpdateObjects();

                        vm.AddSelectedStdItemToHistory();
                    }

                    platInst.DbEntity.Erase();
                    return dlg_Apply;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same flow as the other edit commands, for piles, with a pile dialog limited to meta-pile
        /// properties.
        /// </summary>
        private static void MetaPile_Edit()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaPile metaPile = GetKmMetaPile(Command_ProjectNodeID);

            if (metaPile == null)
            {
                return;
            }


            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                KmPileInst pileInst = null;

                // bInstanceWasCreated - создал ли я
                // instance ведь есть может быть передан для редактирования
                // итог надо уничтожить instance, чтобы не остался временный объект
                // созданный для того чтобы открыть команду редактирования
                Boolean bInstanceWasCreated = false;

                List<KmPileInst> instancesList = metaPile.GetInstances(false);
                if (instancesList == null || instancesList.Count == 0)
                {
                    bInstanceWasCreated = true;

                    if (false == _Create_KmPileInst(metaPile.HostGroup, metaPile, eKmInstUpdateDirection.eUpdateFromMetaObjectToInst, out pileInst))
                    {
                        if (pileInst != null)
                        {
                            pileInst.DbEntity.Erase();
                        }

                        return;
                    }
                }
                else
                {
                    pileInst = instancesList[0];
                }

                if (pileInst == null)
                {
                    undoPoint.Undo();
                    return;
                }

                Pile_EditDialogViewModel vm = new Pile_EditDialogViewModel(pileInst, null, false);

                vm.DisplayOnlyMetaPileProperties = true;

                using (Pile_EditDialog wnd = new Pile_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        // On OK the pile's meta object is updated from the edited instance.
                        metaPile.UpdateByTemplate(pileInst, true);
                    }
                    
                    if (bInstanceWasCreated)
                    {
                        pileInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }
                }
            }
        }

        private static void MetaPile_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                if (false == _CreateMetaPileWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }
        }

        /// <summary>
        /// Creates a generic meta object in the "metapiles" collection with node name "metapile"
        /// and subtype "Pile"; any result that is not a KmMetaPile counts as failure.
        /// </summary>
        private static Boolean _CreateMetaPileWithoutInstances()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return false;
                }

                KmProject prj = KmProject.TryGetCurrent();

                if (prj == null)
                {
                    return false;
                }

                KmGroup hostGrp = GetGroup(Command_ProjectNodeID);
                if (hostGrp == null)
                {
                    return false;
                }

                KmMetaPile pile = prj.CreateKmGenericMetaObject("metapiles", "metapile", hostGrp, "Pile") as KmMetaPile;

                if (pile == null)
                {
                    return false;
                }

                KmPileInst pileInst;

                if (false == _Create_KmPileInst(hostGrp, pile, eKmInstUpdateDirection.eUpdateFromInstToMetaObject, out pileInst))
                {
                    if (pileInst != null)
                    {
                        pileInst.DbEntity.Erase();
                    }
                    return false;
                }

                Pile_EditDialogViewModel vm = new Pile_EditDialogViewModel(pileInst, null, false);

                vm.DisplayOnlyMetaPileProperties = true;

                using (Pile_EditDialog wnd = new Pile_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        // On OK the pile is protected from deletion and updated from the instance
                        // with false as the second argument, unlike the edit path's true.
                        pile.DeletionProhibited = true;
                        pile.UpdateByTemplate(pileInst, false);
                    }

                    pileInst.DbEntity.Erase();
                    return dlg_Apply;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Sets the property object supplied by the caller to the command value.
        /// </summary>
        private static void KmMetaPile_SetProperty()
        {
            if (Command_McDynamicProperty == null)
                return;

            Command_McDynamicProperty.SetValue(Command_SetValue);
        }

        /// <summary>
        /// Sets the property object supplied by the caller to the command value.
        /// </summary>
        private static void KmMetaFence_SetProperty()
        {
            if (Command_McDynamicProperty == null)
                return;

            Command_McDynamicProperty.SetValue(Command_SetValue);
        }


        /// <summary>
        /// Sets the property object supplied by the caller to the command value.
        /// </summary>
        private static void KmMetaBoltedConnection_SetProperty()
        {
            if (Command_McDynamicProperty == null)
                return;

            Command_McDynamicProperty.SetValue(Command_SetValue);
        }
        /// <summary>
        /// Clears the count override of the bolted connection.
        /// </summary>
        private static void KmMetaBoltedConnection_ClearCountOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaBoltedConnection metaObj = GetKmMetaBoltedConnection(Command_ProjectNodeID);
            if (metaObj != null)
            {
                metaObj.ClearCountOverriding();
            }
        }

        /// <summary>
        /// Same edit flow for fences, with a fence dialog limited to meta-object properties.
        /// </summary>
        private static void MetaFence_Edit()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            KmMetaFence metaFence = GetKmMetaFence(Command_ProjectNodeID);

            if (metaFence == null)
            {
                return;
            }


            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                KmFenceInst fenceInst = null;

                // bInstanceWasCreated - создал ли я
                // instance ведь есть может быть передан для редактирования
                // итог надо уничтожить instance, чтобы не остался временный объект
                // созданный для того чтобы открыть команду редактирования
                Boolean bInstanceWasCreated = false;

                List<KmFenceInst> instancesList = metaFence.GetInstances(false);
                if (instancesList == null || instancesList.Count == 0)
                {
                    bInstanceWasCreated = true;

                    if (false == _Create_KmFenceInst(metaFence.HostGroup, metaFence, eKmInstUpdateDirection.eUpdateFromMetaObjectToInst, out fenceInst))
                    {
                        if (fenceInst != null)
                        {
                            fenceInst.DbEntity.Erase();
                        }

                        return;
                    }
                }
                else
                {
                    fenceInst = instancesList[0];
                }

                if (fenceInst == null)
                {
                    undoPoint.Undo();
                    return;
                }

                Fence_EditDialogViewModel vm = new Fence_EditDialogViewModel(fenceInst, null, false);

                vm.DisplayOnlyMetaObjectProperties = true;

                using (Fence_EditDialog wnd = new Fence_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        metaFence.UpdateByTemplate(fenceInst,true);
                    }

                    if (bInstanceWasCreated)
                    {
                        fenceInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }
                }
            }
        }

        private static void MetaFence_Create()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            using (McUndoPoint undoPoint = new McUndoPoint())
            {
                undoPoint.Start();

                if (false == _CreateMetaFenceWithoutInstances())
                {
                    undoPoint.Undo();
                }
            }
        }


        /// <summary>
        /// Creates a generic meta object in the "metafences" collection with node name "metafence"
        /// and subtype "Fence", shows the fence dialog on a temporary instance and keeps the fence
        /// only on OK.
        /// </summary>
        private static Boolean _CreateMetaFenceWithoutInstances()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return false;
                }

                KmProject prj = KmProject.TryGetCurrent();

                if (prj == null)
                {
                    return false;
                }

                KmGroup hostGrp = GetGroup(Command_ProjectNodeID);
                if (hostGrp == null)
                {
                    return false;
                }

                KmMetaFence fence = prj.CreateKmGenericMetaObject("metafences", "metafence", hostGrp, "Fence") as KmMetaFence;

                if (fence == null)
                {
                    return false;
                }

                KmFenceInst fenceInst;

                if (false == _Create_KmFenceInst(hostGrp, fence, eKmInstUpdateDirection.eUpdateFromInstToMetaObject, out fenceInst))
                {
                    if (fenceInst != null)
                    {
                        fenceInst.DbEntity.Erase();
                    }
                    return false;
                }

                Fence_EditDialogViewModel vm = new Fence_EditDialogViewModel(fenceInst, null, false);

                vm.DisplayOnlyMetaObjectProperties = true;

                using (Fence_EditDialog wnd = new Fence_EditDialog(McContext.MainWindow().Handle, vm))
                {
                    Boolean dlg_Apply = false;
                    Boolean? ok = wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        fence.DeletionProhibited = true;
                        fence.UpdateByTemplate(fenceInst, true);
                    }

                    fenceInst.DbEntity.Erase();

                    return dlg_Apply;
                }
            }
            catch
            {
            }

            return false;
        }

        private static void KmMetaPile_ClearCountOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }
        }

        /// <summary>
        /// Drops the custom count of the RF meta object.
        /// </summary>
        private static void RfMetaObject_ClearCountOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            RfMetaObject metaObj = GetRfMetaObject(Command_ProjectNodeID);
            if (metaObj != null)
            {
                metaObj.ResetCustomCount();
            }
        }

        /// <summary>
        /// Drops the custom mass of the RF meta object.
        /// </summary>
        private static void RfMetaObject_ClearMassOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            RfMetaObject metaObj = GetRfMetaObject(Command_ProjectNodeID);
            if (metaObj != null)
            {
                metaObj.ResetCustomMass();
            }
        }

        /// <summary>
        /// Drops the custom length of the RF meta object.
        /// </summary>
        private static void RfMetaObject_ClearLengthOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            RfMetaObject metaObj = GetRfMetaObject(Command_ProjectNodeID);
            if (metaObj != null)
            {
                metaObj.ResetCustomLength();
            }
        }

        /// <summary>
        /// Clears the override of one named property. The node is wrapped through
        /// GetKmMetaBoltedConnection, and only properties that implement IOverridableMcProperty are
        /// cleared.
        /// </summary>
        private static void MetaObject_ClearPropertyOverriding()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(Command_PropertySystemName))
            {
                return;
            }

            var metaObj = GetKmMetaBoltedConnection(Command_ProjectNodeID);

            if (metaObj == null)
            {
                return;
            }

            IOverridableMcProperty prop = metaObj.GetProperty(Command_PropertySystemName) as IOverridableMcProperty;

            if (prop == null)
            {
                return;
            }

            prop.ClearOverridedValue();
        }

        /// <summary>
        /// Works only for RF meta bars: any custom length is dropped first, then RfUtil starts the
        /// pick of the object to take the length from; exceptions are dropped.
        /// </summary>
        private static void RfMetaBar_GetLengthFromObject()
        {
            try
            {
                if (Command_ProjectNodeID.IsNull)
                {
                    return;
                }

                RfMetaBar metaBar = GetRfMetaObject(Command_ProjectNodeID) as RfMetaBar;
                if (metaBar == null)
                {
                    return;
                }

                if (metaBar.HasCustomLength)
                {
                    metaBar.ResetCustomLength();
                }

                RfUtil.StartGetLegthFromObject(metaBar);

                return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Edits an RF meta bar or meta grid through its dialog on its first instance, or on a
        /// temporary one. Unlike the KM edits, nothing is copied back here on OK; the dialog's
        /// history is updated and the undo point is kept only on OK.
        /// </summary>
        private static void RfMetaObject_Edit()
        {
            if (Command_ProjectNodeID.IsNull)
            {
                return;
            }

            RfMetaObject metaObject = GetRfMetaObject(Command_ProjectNodeID);

            if (metaObject == null)
            {
                return;
            }


            if (metaObject is RfMetaBar)
            {
                RfMetaBar metaBar = metaObject as RfMetaBar;

                if (metaBar == null)
                {
                    return;
                }

                using (McUndoPoint undoPoint = new McUndoPoint())
                {
                    undoPoint.Start();

                    // bInstanceWasCreated - создал ли я
                    // instance ведь есть может быть передан для редактирования
                    // итог надо уничтожить instance, чтобы не остался временный объект
                    // созданный для того чтобы открыть команду редактирования
                    Boolean bInstanceWasCreated = false;
                    RfBarInstance rfBarInst = null;

                    // Both arguments false are passed to the bar's instance query.
                    List<RfBarInstance> instancesList = metaBar.GetInstances(false, false);
                    if (instancesList == null || instancesList.Count == 0)
                    {
                        bInstanceWasCreated = true;

                        if (false == _Create_RfBarInstance(metaBar.HostGroup, metaBar, out rfBarInst))
                        {
                            if (rfBarInst != null)
                            {
                                rfBarInst.DbEntity.Erase();
                            }

                            undoPoint.Undo();
                            return;
                        }
                    }
                    else
                    {
                        rfBarInst = instancesList[0];
                    }

                    if (rfBarInst == null)
                    {
                        undoPoint.Undo();
                        return;
                    }

                    RfBar_EditDialogViewModel vm = new RfBar_EditDialogViewModel(rfBarInst, false);

                    vm.DisplayOnlyMetaObjectProperties = true;

                    RfBarf_EditDialog edit_wnd = new RfBarf_EditDialog(McContext.MainWindow().Handle, vm);

                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        vm.AddSelectedStdItemToHistory();
                    }

                    if (bInstanceWasCreated)
                    {
                        rfBarInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }
                }
            }
            else if (metaObject is RfMetaGrid)
            {
                RfMetaGrid metaBar = metaObject as RfMetaGrid;

                if (metaBar == null)
                {
                    return;
                }

                using (McUndoPoint undoPoint = new McUndoPoint())
                {
                    undoPoint.Start();

                    // bInstanceWasCreated - создал ли я
                    // instance ведь есть может быть передан для редактирования
                    // итог надо уничтожить instance, чтобы не остался временный объект
                    // созданный для того чтобы открыть команду редактирования
                    Boolean bInstanceWasCreated = false;
                    RfGridInstance rfGridInst = null;

                    // The first generic instance must be an RfGridInstance; any other kind leaves
                    // the instance null and the edit is undone.
                    List <IRfGenericObjInst> objList = metaBar.GetGenericInstances(false, false);
                    if (objList == null || objList.Count == 0)
                    {
                        bInstanceWasCreated = true;

                        if (false == _Create_RfGridInstance(metaBar.HostGroup, metaBar, out rfGridInst))
                        {
                            if (rfGridInst != null)
                            {
                                rfGridInst.DbEntity.Erase();
                            }

                            undoPoint.Undo();
                            return;
                        }
                    }
                    else
                    {
                        rfGridInst = objList[0] as RfGridInstance;
                    }

                    if (rfGridInst == null)
                    {
                        undoPoint.Undo();
                        return;
                    }

                    RfGrid_EditDialogViewModel vm = new RfGrid_EditDialogViewModel(rfGridInst, false);

                    vm.DisplayOnlyMetaObjectProperties = true;

                    RfGrid_EditDialog edit_wnd = new RfGrid_EditDialog(McContext.MainWindow().Handle, vm);

                    Boolean dlg_Apply = false;
                    Boolean? ok = edit_wnd.ShowDialog();
                    if (ok.HasValue) { dlg_Apply = ok.Value; }

                    if (dlg_Apply)
                    {
                        vm.UpdateContentHistory();
                    }

                    if (bInstanceWasCreated)
                    {
                        rfGridInst.DbEntity.Erase();
                    }

                    if (false == dlg_Apply)
                    {
                        undoPoint.Undo();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a temporary KmObjectInstance for a meta object: a KmObject in the group, an
        /// instance added to the current document, a "pri" insertion under the object's node
        /// holding the instance, and a binding in the chosen direction. On false, kmObjInst may
        /// already exist, and the callers erase it.
        /// </summary>
        private static Boolean _Create_KmObjectInst(KmGroup group, KmMetaObject metaObject, String strLocalizedObjTypeID, eKmInstUpdateDirection instUpdateDir, out KmObjectInstance kmObjInst)
        {
            kmObjInst = null;

            if (group == null)
            {
                return false;
            }

            if (metaObject == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(strLocalizedObjTypeID))
            {
                return false;
            }

            KmObject kmObj = group.Project.CreateObjectInGroup(group, metaObject.IsColumn, null);
            if (kmObj == null)
            {
                return false;
            }

            kmObjInst = new KmObjectInstance(false, metaObject.IsColumn);

            // The instance is flagged as being in its first edit before any binding or template
            // update is done on it.
            kmObjInst.m__bInInitialEdit = true;

            if (kmObjInst.DbEntity.DocumentID.IsNull)
            {
                if (!kmObjInst.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }
            }

            // An instance not yet tied to a project node gets a new "pri" insertion under the new
            // object's node, in the instance's document.
            if (kmObjInst.DbEntity.ProjectNode == null)
            {
                String attribName = "pri";

                McInsertionNode insertionNode = kmObj.PrjNode.CreateInsertion(kmObjInst.DbEntity.Document, attribName);
                if (insertionNode == null)
                {
                    return false;
                }

                if (false == insertionNode.SetObject(kmObjInst.DbEntity))
                {
                    return false;
                }
            }



            // Edit direction: the instance is bound to the existing meta object; the result of
            // this bind is not checked.
            if (KmPMHelper.eKmInstUpdateDirection.eUpdateFromMetaObjectToInst == instUpdateDir)
            {
                KmGenericObjects.BindKmObjectInstance(metaObject, kmObjInst, true);
            }
            else
            {
                // Create direction: the object is bound to the meta object first, then the
                // instance reads its registry defaults, and only then is the meta object updated
                // from the instance, so it takes those defaults.
                if (false == KmGenericObjects.BindKmObject(metaObject, kmObj, true))
                {
                    return false;
                }

                kmObjInst.ReadFromRegistry();

                if (false == metaObject.UpdateByTemplate(kmObjInst, false))
                {
                    return false;
                }
            }

            // The localized type name is set last, after binding or updating.
            kmObjInst.SetObjType(strLocalizedObjTypeID, true);

            return true;
        }


        /// <summary>
        /// Same steps as _Create_KmObjectInst for plates. The new instance is initialised and its
        /// initial-length and initial-width flags are cleared before it enters the document.
        /// </summary>
        private static Boolean _Create_KmPlateInst(KmGroup group, KmMetaPlate metaPlate, eKmInstUpdateDirection instUpdateDir, out KmPlateInstance plateInst)
        {
            plateInst = null;

            if (group == null)
            {
                return false;
            }

            if (metaPlate == null)
            {
                return false;
            }

            KmPlate kmPlate = group.Project.CreatePlateInGroup(group);
            if (kmPlate == null)
            {
                return false;
            }


            plateInst = new KmPlateInstance(false);

            plateInst.Initialize();

            plateInst.Clear_InitialLengthIsSet();
            plateInst.Clear_InitialWidthIsSet();

            if (plateInst.DbEntity.DocumentID.IsNull)
            {
                if (!plateInst.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }
            }

            if (plateInst.DbEntity.ProjectNode == null)
            {
                String attribName = "pri";

                McInsertionNode insertionNode = kmPlate.PrjNode.CreateInsertion(plateInst.DbEntity.Document, attribName);
                if (insertionNode == null)
                {
                    return false;
                }

                if (false == insertionNode.SetObject(plateInst.DbEntity))
                {
                    return false;
                }
            }

            // In the create direction the meta plate is updated from the instance before the plate
            // object is bound to it, the reverse of the order used for KM objects.
            if (KmPMHelper.eKmInstUpdateDirection.eUpdateFromMetaObjectToInst == instUpdateDir)
            {
                KmGenericObjects.BindKmObjectInstance(metaPlate, plateInst, true);
            }
            else
            {
                if (false == metaPlate.UpdateByTemplate(plateInst, false))
                {
                    return false;
                }

                if (false == KmGenericObjects.BindKmObject(metaPlate, kmPlate, true))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Same steps for piles; in the create direction the pile object is bound with false as the
        /// third argument.
        /// </summary>
        private static Boolean _Create_KmPileInst(KmGroup group, KmMetaPile metaPile, eKmInstUpdateDirection instUpdateDir, out KmPileInst pileInst)
        {
            pileInst = null;

            if (group == null)
            {
                return false;
            }

            if (metaPile == null)
            {
                return false;
            }

            KmPile kmPile = group.Project.CreatePileInGroup(group);
            if (kmPile == null)
            {
                return false;
            }

            pileInst = new KmPileInst();

            if (pileInst.DbEntity.DocumentID.IsNull)
            {
                if (!pileInst.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }
            }

            if (pileInst.DbEntity.ProjectNode == null)
            {
                String attribName = "pri";

                McInsertionNode insertionNode = kmPile.PrjNode.CreateInsertion(pileInst.DbEntity.Document, attribName);
                if (insertionNode == null)
                {
                    return false;
                }

                if (false == insertionNode.SetObject(pileInst.DbEntity))
                {
                    return false;
                }
            }

            if (KmPMHelper.eKmInstUpdateDirection.eUpdateFromMetaObjectToInst == instUpdateDir)
            {
                KmGenericObjects.BindKmObjectInstance(metaPile, pileInst, true);
            }
            else
            {
                if (false == metaPile.UpdateByTemplate(pileInst, false))
                {
                    return false;
                }

                if (false == KmGenericObjects.BindKmObject(metaPile, kmPile, false))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Same steps for fences; in the create direction the fence object is bound with false as
        /// the third argument.
        /// </summary>
        private static Boolean _Create_KmFenceInst(KmGroup group, KmMetaFence metaFence, eKmInstUpdateDirection instUpdateDir, out KmFenceInst fenceInst)
        {
            fenceInst = null;

            if (group == null)
            {
                return false;
            }

            if (metaFence == null)
            {
                return false;
            }

            KmFence kmFence = group.Project.CreateFenceInGroup(group);
            if (kmFence == null)
            {
                return false;
            }

            fenceInst = new KmFenceInst();

            if (fenceInst.DbEntity.DocumentID.IsNull)
            {
                if (!fenceInst.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }
            }

            if (fenceInst.DbEntity.ProjectNode == null)
            {
                String attribName = "pri";

                McInsertionNode insertionNode = kmFence.PrjNode.CreateInsertion(fenceInst.DbEntity.Document, attribName);
                if (insertionNode == null)
                {
                    return false;
                }

                if (false == insertionNode.SetObject(fenceInst.DbEntity))
                {
                    return false;
                }
            }

            if (KmPMHelper.eKmInstUpdateDirection.eUpdateFromMetaObjectToInst == instUpdateDir)
            {
                KmGenericObjects.BindKmObjectInstance(metaFence, fenceInst, true);
            }
            else
            {
                if (false == metaFence.UpdateByTemplate(fenceInst, false))
                {
                    return false;
                }

                if (false == KmGenericObjects.BindKmObject(metaFence, kmFence, false))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a new grid instance to the current document, has the group create its RF insertion,
        /// then binds it to the given meta grid or creates a new meta grid of subtype "Grid".
        /// Success is judged only by the instance having an RfMetaObj afterwards.
        /// </summary>
        private static Boolean _Create_RfGridInstance(KmGroup group, RfMetaGrid metaGrid, out RfGridInstance gridInst)
        {
            gridInst = null;
            if (group == null)
            {
                return false;
            }

            gridInst = new RfGridInstance();
            
            if (false == gridInst.DbEntity.AddToCurrentDocument())
            {
                return false;
            }

            group.CreateRfObjInsertion(gridInst.DbEntity);


            if (metaGrid == null)
            {
                gridInst.CreateMetaGridAndBindObject(group, "Grid");

            }
            else
            {
                
                // An existing meta grid is bound through the instance's project node, which the
                // insertion created just above.
                metaGrid.BindObject(gridInst.DbEntity.ProjectNode, true);

            }

            if (gridInst.RfMetaObj == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps for bars: add to the document, create the group's RF insertion, bind to the
        /// given meta bar or create a new one, then require an RfMetaObj.
        /// </summary>
        private static Boolean _Create_RfBarInstance(KmGroup group, RfMetaBar metaBar, out RfBarInstance barInst)
        {
            barInst = null;
            if (group == null)
            {
                return false;
            }

            barInst = new RfBarInstance();

            if (false == barInst.DbEntity.AddToCurrentDocument())
            {
                return false;
            }

            group.CreateRfObjInsertion(barInst.DbEntity);

            if (metaBar == null)
            {
                barInst.CreateMetaBarAndBindObject(group, "Grid");
            }
            else
            {

                metaBar.BindObject(barInst.DbEntity.ProjectNode, true);

            }

            if (barInst.RfMetaObj == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Lets the user pick, on the active sheet, the instance a meta object's length comes from.
        /// Instances in 2D joint views or in other documents are left out. Inside an undo point the
        /// real entities are hidden and redrawn as transient graphics, the user picks, and the undo
        /// brings the entities back. A zero-length pick is rejected, and the objects are always
        /// regenerated at the end.
        /// </summary>
        internal static void _GetLegthFromObject(KmMetaObject mo)
        {
            int iNearest = -1;
            int idxCurrObjLen = -1;
            Dictionary<int, BoundBlock> idx2bound = null;
            double dPixelSize = 1;
            int iHandleCurrObjLen = -1;

            try
            {
                if (mo == null)
                {
                    return;
                }

                McDocument doc = McDocumentsManager.GetActiveSheet();
                McObjectId docID = McObjectId.Null;

                if (doc != null)
                {
                    docID = doc.ID;
                }

                List<KmObjectInstance> activeDocInstances = new List<KmObjectInstance>();
                // Only instances in the active sheet whose host view exists and is not a 2D joint
                // view are offered.
                foreach (var inst in mo.GetInstances(false))
                {
                    if (inst.DbEntity.DocumentID == docID)
                    {
                        KmViewInstance viewInst = inst.HostViewInst;

                        if (viewInst != null)
                        {
                            if (viewInst.ViewType != KmView.KmViewType.k2dJoint)
                            {
                                activeDocInstances.Add(inst);
                            }
                        }

                    }
                }

                if (activeDocInstances.Count == 0)
                {
                    McContext.ShowNotification(McKM.Resources.Strings.NeedObjectForSel);
                    return;
                }

                Color colorDisable = KmUtil.ColorObjDisabled;
                Color selClr = KmUtil.ColorObjEnabled;
                McTransientGraphics TG = new McTransientGraphics();


                KmObjectInstance objInst = null;
                using (McUndoPoint undoPoint = new McUndoPoint())
                {
                    try
                    {
                        undoPoint.Start();

                        Dictionary<int, List<EntityGeometry>> idx2Graphics = new Dictionary<int, List<EntityGeometry>>();
                        idx2bound = new Dictionary<int, BoundBlock>();
                        Dictionary<int, int> idx2Handle = new Dictionary<int, int>();
                        // For each candidate, its geometry and bounding box are stored by index,
                        // the entity is hidden, and its transient copy is drawn at weight 50: in
                        // the enabled colour for the instance the length now comes from, and in
                        // the disabled colour for the rest.
                        for (int i = 0; i < activeDocInstances.Count; i++)
                        {
                            List<EntityGeometry> graphicsList = KmGenericObjects.GetKmObjectGeoms(activeDocInstances[i], false);
                            idx2Graphics.Add(i, graphicsList);
                            idx2bound.Add(i, activeDocInstances[i].DbEntity.BoundingBox);
                            activeDocInstances[i].DbEntity.Visibility = 0;

                            activeDocInstances[i].DbEntity.Update();

                            if (mo.IdActualObjInstLengthIsSetFrom == activeDocInstances[i].ID)
                            {
                                idxCurrObjLen = i;
                            }

                            foreach (var graphics in graphicsList)
                            {
                                if (idxCurrObjLen == i)
                                {
                                    graphics.Color = selClr;
                                    graphics.Weight = 50;
                                }
                                else
                                {
                                    graphics.Color = colorDisable;
                                    graphics.Weight = 50;
                                }
                            }
                            int iHandle = TG.Show(graphicsList);
                            idx2Handle.Add(i, iHandle);
                        }

                        // On each mouse move the nearest candidate by bounding-box distance is
                        // found, leaving out the current source and invalid boxes. The previous
                        // frame is hidden and a frame drawn around the new nearest one. iNearest
                        // stays -1 when no candidate qualifies.
                        InputJig input = new InputJig();
                        input.MouseMove = ((object _em, InputEventArgs args) =>
                        {
                            iNearest = -1;

                            // 10e100 is 10 × 10^100, far above any real distance, so the first
                            // valid candidate always becomes the nearest.
                            double dDistance = 10e100;
                            for (int i = 0; i < activeDocInstances.Count; i++)
                            {
                                BoundBlock bound;
                                if (i != idxCurrObjLen && idx2bound.TryGetValue(i, out bound) && bound.IsValid)
                                {
                                    double dPnt = bound.DistanceTo(args.Point);
                                    if (dPnt < dDistance)
                                    {
                                        iNearest = i;
                                        dDistance = dPnt;
                                    }
                                }
                            }

                            // The pixel size at the cursor lets the frame keep a fixed on-screen
                            // gap whatever the zoom.
                            dPixelSize = KmUtil.getPixelSizeAtPoint(McObjectId.Null, args.Point);
                            TG.Hide(iHandleCurrObjLen);
                            if (iNearest >= 0)
                            {
                                iHandleCurrObjLen = TG.Show(GetObjFrameSubject2PixelSize(activeDocInstances[iNearest].ID, dPixelSize, selClr, 100));
                            }
                        });

                        // Adds option 4 with key "S"; the loop treats any command result as this
                        // option and brings the current source instance into view.
                        input.BuildCommand(-1, -1).Add(4, "Показать объект с которого берется длина", "S").Complete();

                        while (true)
                        {
                            InputResult result = input.GetPoint(McKM.Resources.Strings.SelectObjToGetLenFrom);

                            if (result.Result == InputResult.ResultCode.Command)
                            {
                                McDocument actualDoc = McDocumentsManager.GetActiveSheet();

                                if (actualDoc != null && idxCurrObjLen >= 0)
                                {
                                    if (actualDoc.ActiveView != null)
                                    {
                                        actualDoc.ActiveView.MakeObjectVisible(activeDocInstances[idxCurrObjLen].ID);
                                    }
                                }
                            }
                            else
                            {
                                // A picked point takes the nearest candidate under the last mouse
                                // move; Cancel or a pick with no nearest candidate leaves objInst
                                // null.
                                if (result.Result != InputResult.ResultCode.Cancel)
                                {
                                    if (iNearest >= 0)
                                    {
                                        objInst = activeDocInstances[iNearest];
                                    }
                                }
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }

                    // The undo runs on every path, after an exception too, which puts back the
                    // visibility of the hidden entities.
                    undoPoint.Undo();
                }

                TG.HideAll();

                if (objInst != null)
                {
                    // A picked instance of zero length is refused with a notification; the return
                    // still runs the finally, so the objects are regenerated.
                    if (KmUtil.Equ(objInst.GetLengthOfThisInstance(false), 0))
                    {
                        McContext.ShowNotification(McKM.Resources.Strings.SelObjHasZeroLen);
                        return;
                    }

                    // Records the picked instance as the length source;
                    // MetaObject_GetLengthFromObject then clears any length override so this
                    // length is used.
                    mo.IdObjInstGetLengthFrom = objInst.ID;
                }
            }
            catch { }
            finally
            {
                // Runs on every exit, early returns included, so the meta object's objects are
                // regenerated after the transient display.
                if (mo != null)
                {
                    mo.UpdateObjects(KmGenericObjects.TypeObjUpdate.Regenerate);
                }
            }
        }

        /// <summary>
        /// Makes a rectangle around an entity's bounding box, widened by 10 pixels in X and Y.
        /// Example: a pixel size of 0.5 gives an offset of 5, so a box from (0,0) to (100,40)
        /// becomes a frame from (-5,-5) to (105,45). It returns null when the ID is not an
        /// McDbEntity.
        /// </summary>
        protected static EntityGeometry GetObjFrameSubject2PixelSize(McObjectId id, double dPixelSize, Color clr, int dWeight)
        {
            McDbEntity dbEnt = id.GetObjectOfType<McDbEntity>();
            if (dbEnt == null)
            {
                return null;
            }

            BoundBlock bound = dbEnt.BoundingBox;

            double dOffsetSub = 10 * dPixelSize;
            Point3d pntMin = bound.MinPoint - Vector3d.XAxis * dOffsetSub - Vector3d.YAxis * dOffsetSub;
            Point3d pntMax = bound.MaxPoint + Vector3d.XAxis * dOffsetSub + Vector3d.YAxis * dOffsetSub;

            EntityGeometry graph = new EntityGeometry(Polyline3d.CreateRectangle(pntMin, pntMax));
            graph.Color = clr;
            graph.Weight = dWeight;

            return graph;
        }


        /// <summary>
        /// Redraws one index of the transient display in a new colour and weight: the old drawing
        /// is hidden, its handle removed, the stored geometry recoloured and shown again under a
        /// new handle. An index with no handle does nothing; one with a handle but no stored
        /// geometry is hidden and not redrawn.
        /// </summary>
        public static void RedrawGeometryForLengthCommand(int idx, Dictionary<int, List<EntityGeometry>> idx2Graphics, Dictionary<int, int> idx2Handle, McTransientGraphics tg, Color color, int weight)
        {
            int iHandle_;
            if (!idx2Handle.TryGetValue(idx,out iHandle_))
            {
                return;
            }

            tg.Hide(iHandle_);
            idx2Handle.Remove(idx);

            List<EntityGeometry> list;
            if (!idx2Graphics.TryGetValue(idx,out list))
            {
                return;
            }
            foreach (var gr in list)
            {
                gr.Color = color;
                gr.Weight = weight;
            }

            iHandle_ = tg.Show(list);
            idx2Handle.Add(idx, iHandle_);
        }
        #endregion


    }
}
