/*
 * Checks the reinforcement licence, then creates and places reinforcement objects: bars,
 * distributions, grids, slab areas, contours and frames. Most placements run inside an undo point
 * that is rolled back when any step throws or placement does not return s_Ok. The bar and grid
 * commands call a private insert helper in a loop, and the helpers share static state: a
 * first-object flag, cycle and multiple-mode flags, and the last placed instance. Each command
 * sets the first-object flag before its loop and clears the last instance after it. Successful
 * settings are written back to a register storage, so the next run starts from them.
 */
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Renlelia.Settings;

namespace McKM
{
    /// <summary>
    /// All commands for Ojects
    /// </summary>
    internal class RfCommands
    {

        //--------------------------------------------------------------------------
        // Commands interfaces
        //--------------------------------------------------------------------------


        /// <summary>
        /// Создание арматурного стержня (обыкновенного)
        /// </summary>
        public static void cmd_RfBar()
        {
            // Passing true presumably lets the licence check report the failure itself; the
            // command returns without changing any static state.
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            // The helper returns true only while cycle or multiple insertion should continue, and
            // false after any failure, so the empty loop body is intentional.
            while(_InsertRfBarInstance(RfBarInstance.BarPlaceMode.Common))
            {};
            // Dropping the last bar keeps the next command from matching properties against an
            // object from this run.
            m_cmd_LastBarInst = null;
        }


        /// <summary>
        /// Создание арматурного стержня в сечении
        /// </summary>
        public static void cmd_RfDot()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            // In Section mode the helper turns multiple insertion on by itself, so this loop
            // repeats until a placement fails or is aborted.
            while (_InsertRfBarInstance(RfBarInstance.BarPlaceMode.Section))
            { }; ;
            m_cmd_LastBarInst = null;
        }


        /// <summary>
        /// Создание арматурного стержня типа скоба
        /// </summary>
        public static void cmd_RfClamp()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            while (_InsertRfBarInstance(RfBarInstance.BarPlaceMode.Clamp))
            {};
            m_cmd_LastBarInst = null;
        }


        /// <summary>
        /// Создание арматурного стержня типа шпилька
        /// </summary>
        public static void cmd_RfClaw()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            while (_InsertRfBarInstance(RfBarInstance.BarPlaceMode.Staple))
            {};
            m_cmd_LastBarInst = null;
        }

        /// <summary>
        /// Создание арматурного стержня типа колышек
        /// </summary>
        public static void cmd_RfStud()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            while (_InsertRfBarInstance(RfBarInstance.BarPlaceMode.Pin))
            { };
            m_cmd_LastBarInst = null;
        }


        /// <summary>
        /// Создание распределителя арматуры
        /// </summary>
        public static void cmd_RfDistribution()
        {
            // Places a linear distribution using the settings saved from the previous run, which
            // is stored under the key "DistribPlaceMode".
            if (!KmMain.IsRfLicensed(true)) return;

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                try
                {
                    RfDistributionInstance obj = new RfDistributionInstance();
                    obj.SetTrajectoryByType(RfDistributionTrajectoryType.Linear);

                    RegStorage reg_storage = RfUtil.GetCurrentStorage("DistribPlaceMode");
                    // Stored settings are applied before placement so the user starts from the
                    // last values that succeeded.
                    obj.ReadFromRegister(reg_storage);

                    // Any result other than s_Ok is turned into an exception so the catch rolls
                    // back the undo point.
                    if (obj.PlaceObject() != hresult.s_Ok) throw new System.Exception();
                    // Settings are saved only after a successful placement, so a cancelled run
                    // leaves the stored values unchanged.
                    obj.WriteToRegister(reg_storage);
                    return;
                }
                catch
                {
                    undo.Undo();
                    return;
                }
            }
        }


        /// <summary>
        /// Создание распределителя арматуры по траектории
        /// </summary>
        public static void cmd_RfTrajDistribution()
        {
            // Places a polyline distribution directly, without an undo point or stored settings.
            if (!KmMain.IsRfLicensed(true)) return;

            RfDistributionInstance obj = new RfDistributionInstance();
            obj.SetTrajectoryByType(RfDistributionTrajectoryType.Polyline);
            obj.PlaceObject();
        }

        /// <summary>
        /// Создание арматурной сетки
        /// </summary>
        public static void cmd_RfGrid()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Команда PLACE должна обнулить кэшированный список параметров перед запуском
            m_cmd_bFirstObject = true;

            // Unlike the bar helper, the grid helper has no Section-style case, so it repeats only
            // when the edit dialog was used and enabled cycle or multiple insertion.
            while (_InsertRfGridInstance())
            { };
            m_cmd_LastGridInst = null;
        }

        /// <summary>
        /// Создание разбивки плиты
        /// </summary>
        public static void cmd_RfArea()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // GetCurrent is used here, not TryGetCurrent, so the area command expects a current
            // project to exist.
            KmProject kMProject = KmProject.GetCurrent();

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                try
                {
                    // The reinforced concrete database folder must exist, or be created because of
                    // the true argument, before any object is made.
                    if (!RfUtil.CheckFolderInDB("DB\\BearingStructures\\ReinforcedConcrete\\", true)) throw new System.Exception();

                    RfAreaInstance obj = new RfAreaInstance();
                    // The entity must be in the current document before it is inserted into a
                    // project group and bound to its meta area.
                    if (!obj.DbEntity.AddToCurrentDocument()) throw new System.Exception();

                    // The project type is corrected before the working group is looked up; the
                    // group may be null, and then no insertion record is created.
                    KmGroup kMProjGroup = kMProject.GetWorkingGroup(true, kMProject.CorrectProjType(KmProject.PrjType.RF));

                    if (kMProjGroup != null) kMProjGroup.CreateRfObjInsertion(obj.DbEntity);

                    // The entity is bound to the meta area under the literal name "Product".
                    obj.CreateMetaAreaAndBindObject(kMProjGroup, "Product");

                    RegStorage reg_storage = RfUtil.GetCurrentStorage("AreaPlaceMode");
                    obj.ReadFromRegister(reg_storage);

                    if (obj.PlaceObject() != hresult.s_Ok) throw new System.Exception();
                    obj.WriteToRegister(reg_storage);
                    return;
                }
                catch
                {
                    undo.Undo();
                    return;
                }
            }
        }


        /// <summary>
        /// Разбивка плиты по периметру
        /// </summary>
        public static void cmd_RfContour()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                try
                {
                    if (!RfUtil.CheckFolderInDB("DB\\BearingStructures\\ReinforcedConcrete\\", true)) throw new System.Exception();

                    // Both static flags are cleared so a new contour does not reuse a length or
                    // width that a user entered earlier.
                    RfContourInstance.s_bLengthInitByUser = false;
                    RfContourInstance.s_bWidthInitByUser = false;

                    RfContourInstance obj = new RfContourInstance();

                    if (obj.PlaceObject() != hresult.s_Ok) throw new System.Exception();
                    return;
                }
                catch
                {
                    undo.Undo();
                    return;
                }
            }
        }


        /// <summary>
        /// Создание каркаса
        /// </summary>
        public static void cmd_RfFrame()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                try
                {
                    // The frame command needs the same database folder as the other reinforced
                    // concrete objects, and a missing folder rolls back the undo point.
                    if (!RfUtil.CheckFolderInDB("DB\\BearingStructures\\ReinforcedConcrete\\", true)) throw new System.Exception();

                    RfFrameInstance obj = new RfFrameInstance();
                    if (obj.PlaceObject() != hresult.s_Ok) throw new System.Exception();
                    return;
                }
                catch
                {
                    undo.Undo();
                    return;
                }
            }
        }


        /// <summary>
        /// Создание разветки армирования в сетке
        /// </summary>
        public static void cmd_RfCutGrid()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            // Grid cutting is handled by its own command object, without an undo point here.
            RfCutGridCommand command = new RfCutGridCommand();
            command.RunCommand();
        }


        /// <summary>
        /// Places a specification table for the active group of the current project. It does
        /// nothing when there is no project or no active group.
        /// </summary>
        public static void cmd_RfSpecification()
        {
            if (!KmMain.IsRfLicensed(true)) return;

            KmProject kMProject = KmProject.TryGetCurrent();
            if (kMProject == null) return;


            KmGroup kMProjGroup = kMProject.GetActiveGroup();
            if (kMProjGroup == null) return;

            RfSpecificationTable.PlaceSpecification(kMProjGroup);
        }


        /// <summary>
        /// Взять длину из однов выбранного объекта или из одного выбранного
        /// </summary>
        public static void cmd_GetLegthFromObject()
        {
            if (!KmMain.IsKmLicensed(true)) return;

            // The objects already selected are used first; the user is asked to pick only when
            // nothing is selected.
            ICollection<McObjectId> mcObjIds = McObjectManager.SelectionSet.CurrentSelection;
            if (mcObjIds == null || mcObjIds.Count==0)
            {
                McObjectId objId = McObjectManager.SelectObject(Resources.Strings.SelectMarksProfile);

                if (!objId.IsNull)
                {
                    // A new list is needed only when the selection returned null, so the picked
                    // object has a collection to go into.
                    if(mcObjIds == null) mcObjIds = new List<McObjectId>();
                    mcObjIds.Add(objId);
                }
            }

            if (mcObjIds != null && mcObjIds.Count > 0)
            {
                // Only the first usable object is taken: a bar, or a distribution that has a
                // source bar. Any other object is skipped.
                foreach (McObjectId objId in mcObjIds)
                {
                    if (!objId.IsNull)
                    {
                        McObject mcObj = McObjectManager.GetObject(objId);

                        if (mcObj is RfBarInstance barInst)
                        {
                            RfUtil.StartGetLegthFromObject(barInst.RfMetaObj);
                            break;
                        }
                        else
                        {
                            if (mcObj is RfDistributionInstance rfDist)
                            {
                                // For a distribution the length comes from the bar it distributes,
                                // because the distribution's own meta object is not used.
                                RfBarInstance sourceRfBar = rfDist.SourceRfBar;

                                if (sourceRfBar != null)
                                {
                                    RfUtil.StartGetLegthFromObject(sourceRfBar.RfMetaObj);
                                    break;
                                }
                            }

                        }
                    }
                }
            }
        }



        //--------------------------------------------------------------------------
        #region Private Functions
        //--------------------------------------------------------------------------

        static bool m_cmd_bFirstObject = true;
        /// <summary>
        /// Cycle and multiple modes come from the edit dialog and decide whether the insert loops
        /// keep going; later iterations that copy properties do not change them.
        /// </summary>
        static bool m_cmd_bCycleMode = false;
        static bool m_cmd_bMultipleMode = false;

        /// <summary>
        /// These hold the last successfully placed bar or grid, which later objects copy properties
        /// from while multiple mode is on.
        /// </summary>
        static RfBarInstance m_cmd_LastBarInst = null;
        static RfGridInstance m_cmd_LastGridInst = null;

        /// <summary>
        /// Creates and places one bar inside an undo point and returns whether the calling command
        /// should loop again. For example, in Section mode without the dialog, the first call sets
        /// multiple mode and returns true. Later calls copy the previous bar and also return true,
        /// until a placement fails.
        /// </summary>
        static bool _InsertRfBarInstance(RfBarInstance.BarPlaceMode barPlaceMode)
        {
            // Запросим значение параметра режима циклической вставки (посмотреть состояние CTRL в command line)
            bool bPlaceMode = McParamManager.GetBoolParam(22101);

            // Команда BarPlace должна обнулить кэшированный список параметров перед запуском
            if (m_cmd_bFirstObject) 
            { 
                // On the first call of a command run, all shared state is reset, so modes from an
                // earlier command do not carry over.
                m_cmd_bFirstObject = false;
                m_cmd_bCycleMode = false;
                m_cmd_bMultipleMode = false;
                m_cmd_LastBarInst = null;
            }

            KmProject kMProject = KmProject.GetCurrent();
            bool result = true;

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                // One exception instance is thrown from every failure point, because the catch
                // only needs to roll back.
                System.Exception exception = new System.InvalidOperationException();
                try
                {
                    if (!RfUtil.CheckFolderInDB("DB\\BearingStructures\\ReinforcedConcrete\\", true)) throw exception;

                    // The storage key includes the enum name, for example "BarPlaceMode_Section",
                    // so each place mode keeps its own saved settings.
                    RegStorage reg_storage = RfUtil.GetCurrentStorage("BarPlaceMode_" + barPlaceMode.ToString());

                    // Создание новой арматуры (обыкновенный тип)
                    RfBarInstance obj = new RfBarInstance();
                    obj.PlaceMode = barPlaceMode;

                    // The new bar gets a base shape before it is added to the document: a segment
                    // from the origin, 100 units along Y.
                    obj.SetBaseShape(new LineSeg3d(Point3d.Origin, new Point3d(0, 100, 0)));

                    if (!obj.DbEntity.AddToCurrentDocument()) throw exception;

                    KmGroup kMProjGroup = kMProject.GetWorkingGroup(true, kMProject.CorrectProjType(KmProject.PrjType.RF));
                    if (kMProjGroup != null) kMProjGroup.CreateRfObjInsertion(obj.DbEntity);

                    hresult result_init = hresult.s_Ok;
                    // In multiple mode after the first bar, properties are copied from the
                    // previous bar instead of being read from storage, and the edit dialog is
                    // skipped.
                    if (m_cmd_bMultipleMode && m_cmd_LastBarInst != null)
                    {
                        // The complemented mask copies every property except the ones named. The
                        // unchecked conversion lets that complemented long become the enum value.
                        obj.DbEntity.MatchProperties(m_cmd_LastBarInst.DbEntity, unchecked((MatchPropEnum)(~(long)(MatchPropEnum.Direction | MatchPropEnum.Object | MatchPropEnum.Object))));
                        obj.IsMultipleInsertion = m_cmd_bMultipleMode;
                    }
                    else
                    {
                        obj.ReadFromRegister(reg_storage);
                        // Without the dialog, the length is not treated as user-entered, and
                        // Section mode switches on multiple insertion by itself.
                        if (!bPlaceMode)
                        {
                            RfBarInstance.s_bLengthInitByUser = false;

                            if (barPlaceMode == RfBarInstance.BarPlaceMode.Section)
                            {
                                m_cmd_bMultipleMode = true;
                                obj.IsMultipleInsertion = m_cmd_bMultipleMode;
                            }
                        }

                        // The meta bar is created after the stored settings are read, so the
                        // subtype chosen from the project reflects those settings.
                        string sSubTypeId = obj.GetTempSubTypeIdOrDefault(kMProject);
                        obj.CreateMetaBarAndBindObject(kMProjGroup, sSubTypeId);

                        if (bPlaceMode)
                        {
                            // The edit dialog decides the cycle and multiple modes for the rest of
                            // the run; closing it with Escape counts as an abort.
                            result_init = obj.initialEdit();
                            m_cmd_bCycleMode = obj.IsCycleInsertion;
                            m_cmd_bMultipleMode = obj.IsMultipleInsertion;

                            if (obj.IsEditDlgClosedByEscape) result_init = hresult.e_Abort;
                        }
                    }

                    // Placement runs only when initialisation succeeded, so an aborted dialog
                    // never reaches PlaceObject.
                    if (result_init == hresult.s_Ok) result_init = obj.PlaceObject();
                    if (result_init != hresult.s_Ok)
                    {
                        _ = m_cmd_LastBarInst;

                        throw exception;
                    }

                    // Looping stops unless cycle or multiple mode is on. Without the dialog, only
                    // Section mode may continue.
                    if (!m_cmd_bCycleMode && !m_cmd_bMultipleMode) result = false;
                    if (!bPlaceMode && barPlaceMode!= RfBarInstance.BarPlaceMode.Section) result = false;

                    // The entity is updated and remembered before its settings are saved, so the
                    // next iteration can match its properties.
                    obj.DbEntity.Update();

                    m_cmd_LastBarInst = obj;
                    obj.WriteToRegister(reg_storage);
                }
                catch (System.Exception ex)
                {
                    ex.GetType();
                    // Rolling back removes the entity that was added to the document and the group
                    // insertion created in this call.
                    undo.Undo();
                    // Any failure ends the caller's loop.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates and places one grid the same way the bar helper does, storing its settings under
        /// the key "GridPlaceMode".
        /// </summary>
        static bool _InsertRfGridInstance()
        {
            // Запросим значение параметра режима циклической вставки (посмотреть состояние CTRL в command line)
            bool bPlaceMode = McParamManager.GetBoolParam(30042);

            // Команда BarPlace должна обнулить кэшированный список параметров перед запуском
            if (m_cmd_bFirstObject) 
            { 
                m_cmd_bFirstObject = false;
                m_cmd_bCycleMode = false;
                m_cmd_bMultipleMode = false;
                m_cmd_LastGridInst = null;
            }

            KmProject kMProject = KmProject.GetCurrent();
            bool result = true;

            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();
                try
                {
                    if (!RfUtil.CheckFolderInDB("DB\\BearingStructures\\ReinforcedConcrete\\", true)) throw new System.Exception();

                    RegStorage reg_storage = RfUtil.GetCurrentStorage("GridPlaceMode");

                    // Создание новой арматурной сетки
                    RfGridInstance obj = new RfGridInstance();
                    if (!obj.DbEntity.AddToCurrentDocument()) throw new System.Exception();


                    KmGroup kMProjGroup = kMProject.GetWorkingGroup(true, kMProject.CorrectProjType(KmProject.PrjType.RF));
                    if (kMProjGroup != null) kMProjGroup.CreateRfObjInsertion(obj.DbEntity);

                    hresult result_init = hresult.s_Ok;
                    if (m_cmd_bMultipleMode && m_cmd_LastGridInst != null)
                    {
                        obj.DbEntity.MatchProperties(m_cmd_LastGridInst.DbEntity, unchecked((MatchPropEnum)(~(long)(MatchPropEnum.Direction | MatchPropEnum.Object | MatchPropEnum.Object))));
                        // A grid copied from the previous one keeps its length and width as if the
                        // user had entered them.
                        RfGridInstance.s_bLengthInitByUser = true;
                        RfGridInstance.s_bWidthInitByUser = true;
                    }
                    else
                    {
                        obj.ReadFromRegister(reg_storage);
                        // Without the dialog, length and width go back to non-user values, so
                        // defaults can apply.
                        if (!bPlaceMode)
                        {
                            RfGridInstance.s_bLengthInitByUser = false;
                            RfGridInstance.s_bWidthInitByUser = false;
                        }

                        // The grid is bound to a meta object named "Grid" after the stored
                        // settings are applied.
                        obj.CreateMetaGridAndBindObject(kMProjGroup, "Grid");

                        if (bPlaceMode)
                        {
                            result_init = obj.initialEdit();
                            m_cmd_bCycleMode = obj.IsCycleInsertion;
                            m_cmd_bMultipleMode = obj.IsMultipleInsertion;

                            if (obj.IsEditDlgClosedByEscape) result_init = hresult.e_Abort;
                        }
                    }

                    if (result_init == hresult.s_Ok) result_init = obj.PlaceObject();
                    if (result_init != hresult.s_Ok)
                    {
                        throw new System.Exception();
                    }

                    if (!m_cmd_bCycleMode && !m_cmd_bMultipleMode) result = false;
                    // Without the dialog the grid command places a single grid, even when multiple
                    // mode is still set from earlier.
                    if (!bPlaceMode) result = false;

                    obj.DbEntity.Update();

                    // The placed grid becomes the source for property matching in the next loop
                    // iteration.
                    m_cmd_LastGridInst = obj;
                    obj.WriteToRegister(reg_storage);
                }
                catch (System.Exception ex)
                {
                    ex.GetType();
                    undo.Undo();
                    result = false;
                }
            }

            return result;
        }


        #endregion Private Functions
    }
}
