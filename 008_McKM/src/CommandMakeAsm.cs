/*
 * Turns a set of drawing objects into a construction. It takes the current or a newly picked
 * selection and keeps only instances of the two generic object kinds. It then picks a target group
 * and view, and either moves the objects into a new named subgroup with a fresh view or reuses or
 * creates a view in the current group. In assembly-occurrence mode it also creates the occurrence
 * and lets the user drag it or the source view into place. Every step runs inside one undo point,
 * and each failure throws so the catch can roll the whole command back. MakeAsmNames holds the
 * construction and view names and exposes them as two editable dynamic properties through
 * MakeAsmProperty, which sends edits back to its owner.
 */
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using System;
using System.Collections.Generic;
using Pelvira.Runtime;

namespace McKM
{
	#region CommandMakeAsm
	/// <summary>
	/// Holds the command entry point and the static helpers it uses for view checks, geometry
	/// gathering, interactive placement and occurrence creation.
	/// </summary>
	public class CommandMakeAsm
	{
		///<summary>Create construction from objects</summary>
		[CommandMethod("MakeAsmFromObj", CommandFlags.UsePickSet | CommandFlags.Modal | CommandFlags.UndoGrouped)]
		public static void cmd_MakeAsmFromObj(bool bCreateAsmOcc)
		{
			// The command goes ahead if any one of the three license checks passes; it returns
			// quietly only when all three fail.
			if (!KmMain.IsKmLicensed(false) && !KmMain.IsRfLicensed(false) && !KmMain.IsKmLicensed(true))
				return;
			MakeAsmFromObj(bCreateAsmOcc);
		}

		/// <summary>
		/// bCreateAsmOcc selects the mode: when true, all objects must share one host group and an
		/// assembly occurrence is created and placed at the end; when false, objects go under the
		/// project's working group.
		/// </summary>
		private static void MakeAsmFromObj(bool bCreateAsmOcc)
		{
			//Получить предворительно выбранные объекты
			var m_objsForNewAsm = McObjectManager.SelectionSet.CurrentSelection;
			// The same jig is reused only for the fallback selection prompt below.
			var jig = new InputJig();

			// The constructor makes this object the property inspector's source, so both names can
			// be edited while the later prompts are active. They are read only when the subgroup
			// and its view are named.
			MakeAsmNames MkAsmNames = new MakeAsmNames();

			//Если не был совершен выбор объектов, выбрать до вызова диалога
			if (m_objsForNewAsm == null || m_objsForNewAsm.Count < 1)
			{
				#region Select to dialog
				// The prompt text depends on the mode; an empty or cancelled pick ends the command
				// before any undo point is opened.
				string sMess = bCreateAsmOcc ? Resources.Strings.SelectObjsToIncludeInAsmOcc : Resources.Strings.SelectObjectsDrawning;
				m_objsForNewAsm = jig.SelectObjects(sMess);
				if (m_objsForNewAsm == null || m_objsForNewAsm.Count < 1)
					return;
				#endregion
			}
			// Every failure below throws InvalidOperationException (or any other exception), and
			// the catch at the end calls undo.Undo(), reverting all changes made in this block.
			using (McUndoPoint undo = new McUndoPoint(true))
			{
				try
				{
					//Clear selected objects & operation group
					McObjectManager.SelectionSet.ClearSelection();
					// Clears the operation group before objects are moved or transformed, so
					// nothing left from an earlier operation is carried along.
					McObjectManager.SetOperationGroup(new List<McObjectId>());

					#region Validate objs, fill uncorrect objs
					//Validate objs - fill uncorrect objs
					var uncorrObjs = new List<McObjectId>();
					// Entities that are neither kind of generic instance are collected first and
					// removed afterwards, because the selection cannot be changed while it is
					// being enumerated.
					foreach (var objId in m_objsForNewAsm)
					{
						var objEnt = objId.GetObjectOfType<McEntity>();
						if (!(objEnt is IKmGenericObjInst) && !(objEnt is IRfGenericObjInst))
							uncorrObjs.Add(objId);
					}
					if (uncorrObjs.Count > 0)
					{
						#region Remove uncorrect objects
						foreach (var objId in uncorrObjs)
							m_objsForNewAsm.Remove(objId);
						// If every selected object was rejected, the throw rolls back the cleared
						// selection and operation group.
						if (m_objsForNewAsm.Count < 1)
							throw new System.InvalidOperationException();
						#endregion
					}
					#endregion

					#region Check objs in the same or different views
					KmGroup curAsmOccGroup = null; //текущая собираемая сборка
					KmViewInstance CurAsmOccViewInst = null; //текущая выбранный вид сборки
					//Проверки на то сто все объекты в одном виде
					if (bCreateAsmOcc)
					{
						// The first object that has a host fixes the reference group and view;
						// later objects are compared only by group, so objects from different
						// views of one group pass. bDiff is reset on each pass.
						foreach (var objId in m_objsForNewAsm)
						{
							bool bDiff = false;
							var kmObjInst = objId.GetObjectOfType<McEntity>() as IKmGenericObjInst;
							var rfObjInst = objId.GetObjectOfType<McEntity>() as IRfGenericObjInst;
							if (kmObjInst != null)
							{
								if (curAsmOccGroup == null && CurAsmOccViewInst == null)
								{
									curAsmOccGroup = kmObjInst.HostGroup;
									CurAsmOccViewInst = kmObjInst.HostViewInst;
								}
								else
									bDiff = curAsmOccGroup != kmObjInst.HostGroup;
							}
							else if (rfObjInst != null)
							{
								if (curAsmOccGroup == null && CurAsmOccViewInst == null)
								{
									curAsmOccGroup = rfObjInst.HostGroup;
									CurAsmOccViewInst = rfObjInst.HostViewInst;
								}
								else
									bDiff = curAsmOccGroup != rfObjInst.HostGroup;
							}
							if (bDiff)
							{
								// Shows a notice that the command was cancelled because the
								// objects lie in different assemblies, then throws to undo.
								McContext.ShowNotification("Команда отменена, объекты в разных сборках");
								throw new System.InvalidOperationException();
							}
						}
					}
					else
					{
						// Without an assembly occurrence, the target is the project's working
						// group and CurAsmOccViewInst is the host view of the first object that has one.
						curAsmOccGroup = KmProject.TryGetCurrent().GetWorkingGroup(false, KmProject.PrjType.ByContext);
						foreach (var objId in m_objsForNewAsm)
						{
							var ent = objId.GetObjectOfType<McEntity>();
							CurAsmOccViewInst = (ent as IKmGenericObjInst)?.HostViewInst;
							if (CurAsmOccViewInst == null)
								CurAsmOccViewInst = (ent as IRfGenericObjInst)?.HostViewInst;
							if (CurAsmOccViewInst != null)
								break;
						}
					}
					#endregion

					if (curAsmOccGroup == null)
						throw new System.InvalidOperationException();

					var curPrj = curAsmOccGroup.Project;
					if (curPrj == null)
						throw new System.InvalidOperationException();

					#region Create sub group or not
					bool bCreateSubGroup = true;
					// A subgroup is skipped only in occurrence mode when some other view of the
					// same 2D/3D kind lives in a group that passes ValidateSrcAndDstGroups against
					// the reference view's group.
					if (bCreateAsmOcc && ExistAnyOneViewInst4AsmOcc(null, CurAsmOccViewInst))
					{
						bCreateSubGroup = false;
					}
					#endregion

					KmViewInstance newAsmOccSrcView = null;
					if (bCreateSubGroup)
					{
						// Creates the construction subgroup under the target group; its name and
						// its view's name come from MakeAsmNames.
						var subGroup = curAsmOccGroup.CreateSubGroup("kmconstruction");
						if (subGroup == null)
							throw new System.InvalidOperationException();

						subGroup.SetName(MkAsmNames.AsmName);

						#region Create views, pass objs
						// The new view copies the view type of the reference view. If no selected
						// object had a host view, CurAsmOccViewInst is null here, and the
						// exception is caught and undone.
						newAsmOccSrcView = subGroup.CreateView(CurAsmOccViewInst.ViewType, Plane3d.XYPlane, null);
						if (newAsmOccSrcView == null)
							throw new InvalidOperationException();
						var v = newAsmOccSrcView.KmV;
						if (v == null)
							throw new InvalidOperationException();

						v.Name = MkAsmNames.ViewName;

						// cntOps counts each object a move was attempted for, and cnt counts each
						// one actually moved; the two are compared after the loop.
						int cnt = 0;
						int cntOps = 0;
						// One mapping is shared by every meta-object copy call in this loop, so
						// the calls see each other's results.
						var dict4Copy = new Dictionary<McObjectId, McObjectId>();
						// Source view ids of selected occurrences. Generic instances hosted in one
						// of these views are counted in cntOps but not moved, so they show up in
						// the failure count.
						var indivViewInstIds = GetViewInsIdFromAsmOccIds(m_objsForNewAsm); //индивидульные обозначения одного вида 
						foreach (var objId in m_objsForNewAsm)
						{
							if (objId.IsNull)
								continue;

							var obj = objId.GetObjectOfType<McEntity>();
							if (obj == null)
								continue;

							if (obj is KmAsmOccInst)
							{
								#region Move AsmOccInst
								var kmAsmOccInst = obj as KmAsmOccInst;
								if (kmAsmOccInst != null)
								{
									cntOps++;
									// Occurrences whose host group fails validation against the
									// subgroup are counted but left in place.
									if (KmAsmOccInst.ValidateSrcAndDstGroups(kmAsmOccInst.HostGroup, subGroup))
									{
										var srvPrjAsmNode = kmAsmOccInst.InsertionNode;
										if (srvPrjAsmNode != null)
										{
											#region clear parent group infos
											// Both flags are read before the old insertion node is
											// erased and are written back after the occurrence is
											// reinserted into the subgroup.
											var bUniqForBillOfEls = kmAsmOccInst.IsUniqForBillOfEls;
											var bIncludeInSpecification = kmAsmOccInst.IncludeInSpecification;
											if (kmAsmOccInst.SrcGroup.GetCountOfContainingAsmOccs(false, kmAsmOccInst.HostGroup) == 1)
											{
												// if it is a last asm occ for AsmGrp, then remove this asm instruction from source group's groups
												List<McNodeGroup> asmGrps = kmAsmOccInst.HostGroup.PrjNode.GetGroups("asms");
												if (asmGrps != null && asmGrps.Count > 0)
												{
													foreach (McNodeGroup asmGrp in asmGrps)
													{
														asmGrp.Items.Remove(kmAsmOccInst.SrcGroup.PrjNode);
													}//foreach (McNodeGroup asmGrp in asmGrps)
												}
											}

											// fix probable bug of McB
											srvPrjAsmNode.Erase(false);
											srvPrjAsmNode = null;
											#endregion

											#region create into subGroup and try copy data
											// The new insertion node is bound to the occurrence's
											// own database entity, so the same occurrence now
											// hangs under the subgroup.
											var prjASmInstNode = subGroup.PrjNode.CreateInsertion();
											if (prjASmInstNode != null && prjASmInstNode.SetObject(kmAsmOccInst.DbEntity))
											{
												prjASmInstNode.Name = "kmAsmOcc";
												kmAsmOccInst.SetIsUniqForBillOfEls(bUniqForBillOfEls);
												kmAsmOccInst.SetIncludeInSpecification(bIncludeInSpecification);

												McNodeGroup groupAsms = subGroup.PrjNode.GetOrCreateGroup("asms");
												if (groupAsms != null)
												{
													// The count is compared so the subgroup's nodes are
													// rebuilt only when Add really added the source
													// group; if it was already listed, the count stays
													// the same and no update runs.
													int iCount = groupAsms.Items.Count;
													groupAsms.Items.Add(kmAsmOccInst.SrcGroup.PrjNode);
													if (iCount != groupAsms.Items.Count)
														subGroup.UpdateAllNodesAndPos(null, -1, null);
												}

												// Re-hosts the occurrence on the subgroup's new view
												// so later placement treats it as part of that view.
												kmAsmOccInst.SetHostView(newAsmOccSrcView);

												cnt++;
											}
											#endregion
										}
									}
								}
								#endregion
							}
							else if (obj is IKmGenericObjInst)
							{
								#region Move IKmGenericObj
								var kmObj = obj as IKmGenericObjInst;
								if (kmObj != null && kmObj.HostViewInst != null)
								{
									cntOps++;
									if (!indivViewInstIds.Contains(((McObject)kmObj.HostViewInst).ID))
									{
										var sOldGenMetaObj = kmObj.KmO;
										if (sOldGenMetaObj != null)
										{
											var posttransMetaObj = sOldGenMetaObj.MetaObj;
											if (posttransMetaObj != null)
											{
												// Remembers the host view of the last moved object;
												// this view becomes the host for the new occurrence
												// and the reference for placement.
												CurAsmOccViewInst = kmObj.HostViewInst;
												#region copy meta obj -> set post trans props -> set prepost props -> unbind,copy kmobj, bind
												bool bIsNestedMacrodefObj = false;
												// Copies the meta object into the subgroup; a null
												// result leaves the instance where it is and
												// uncounted in cnt.
												var copiedMetaObj = KmGenericObjects.CopyKmGenericMetaObject(subGroup, posttransMetaObj, true, dict4Copy, true, ref bIsNestedMacrodefObj);
												//если у объекта уже был скопирован метаобъект
												if (copiedMetaObj != null)
												{
													// The old object is unbound from its meta object,
													// and that meta object is deleted once nothing stays
													// bound to it.
													KmGenericObjects.UnbindKmObject(posttransMetaObj, sOldGenMetaObj);
													if (KmGenericObjects.GetBoundKmObjs(posttransMetaObj, true).Count < 1)
														posttransMetaObj.Delete();
													// The object itself is copied into the subgroup and
													// bound to the copied meta object before the
													// instance is attached to the new view and moved
													// onto it.
													var newKmObj = curPrj.CopyKmGenericObject(sOldGenMetaObj, subGroup);
													KmGenericObjects.BindKmObject(copiedMetaObj, newKmObj, false /*must_overbind*/);

													newAsmOccSrcView.AttachKmObjInstToProject(newKmObj, kmObj);
													kmObj.ChangeView(newAsmOccSrcView);

													cnt++;
												}
												#endregion
											}
										}
									}
								}
								#endregion
							}
							else if (obj is IRfGenericObjInst)
							{
								#region Move RfGenericObj
								var rfInst = obj as IRfGenericObjInst;
								if (rfInst != null && rfInst.HostViewInst != null)
								{
									cntOps++;
									if (!indivViewInstIds.Contains(((McObject)rfInst.HostViewInst).ID))
									{
										var rfMetaObj = rfInst.GetRfMetaObj();
										if (rfMetaObj != null)
										{
											CurAsmOccViewInst = rfInst.HostViewInst;
											#region copy meta obj -> set post trans props -> set prepost props -> unbind,copy kmobj, bind
											var bIsNestedMacrodefObj = false;
											// Same sequence for the other object kind, using the
											// same shared copy mapping.
											RfMetaObject copiedRfMetaObj = KmProject.CopyRfMetaObject(subGroup, rfMetaObj, dict4Copy, true, ref bIsNestedMacrodefObj);
											//если у объекта уже был скопирован метаобъект
											if (copiedRfMetaObj != null)
											{
												newAsmOccSrcView.AttachRfObjInstToProject(copiedRfMetaObj, rfInst);
												rfInst.ChangeView(newAsmOccSrcView);
												// The original meta object is deleted only after the
												// instance has moved and no insertions remain bound
												// to it.
												if (rfMetaObj.GetBoundInsertionsCount(false) == 0)
													rfMetaObj.Delete();
												cnt++;
											}
											#endregion
										}

									}
								}
								#endregion
							}
						}
						McContext.ShowNotification(string.Format(Resources.Strings.NumOfObjsMoved, MkAsmNames.AsmName, cnt));
						// For example, 5 attempted and 3 moved reports 2 failures.
						if (cnt != cntOps)
							McContext.ShowNotification(string.Format(Resources.Strings.ObjectsMovingFailed, cntOps - cnt));
						#endregion
					}
					else if (bCreateAsmOcc)
					{
						#region Fill selected view (CurAsmOccViewInst) objects if selected objs are not equal view's objects
						// Without a subgroup, the reference view is reused directly if it holds
						// exactly the selected objects; otherwise a new view is created in the
						// same group.
						var v = CurAsmOccViewInst.KmV;
						if (v == null)
							throw new System.InvalidOperationException();
						var viewObjs = v.GetRfObjectsInstancesIds();
						viewObjs.AddRange(v.GetKmObjInstancesIds());
						// The view's object list is filtered by this call before comparison. The
						// check compares counts only: with 6 remaining view objects and 4
						// selected, a new view is created and the 4 are moved into it.
						KmAsmOccInst.RemoveBarInstWithDistribInAsmOcc(viewObjs);
						if (viewObjs.Count != m_objsForNewAsm.Count)
						{
							newAsmOccSrcView = curAsmOccGroup.CreateView(CurAsmOccViewInst.ViewType, Plane3d.XYPlane, null);
							if (newAsmOccSrcView == null)
								throw new System.InvalidOperationException();
							foreach (var objId in m_objsForNewAsm)
							{
								var ent = objId.GetObjectOfType<McEntity>();
								// Occurrences are excluded here so that they fall through to the
								// SetHostView branch instead of ChangeView.
								if (ent is IKmGenericObjInst && !(ent is KmAsmOccInst))
								{
									var kmInst = ent as IKmGenericObjInst;
									if (kmInst != null)
										kmInst.ChangeView(newAsmOccSrcView);
								}
								else if (ent is IRfGenericObjInst)
								{
									var rfInst = ent as IRfGenericObjInst;
									if (rfInst != null)
										rfInst.ChangeView(newAsmOccSrcView);
								}
								else if (ent is KmAsmOccInst)
								{
									var kmAsmOccInst = ent as KmAsmOccInst;
									if (kmAsmOccInst != null)
										kmAsmOccInst.SetHostView(newAsmOccSrcView);
								}
							}
						}
						else
							newAsmOccSrcView = CurAsmOccViewInst;

						// Clearing the reference view when no subgroup was made means the
						// occurrence is created without a host view and the placement block below
						// is skipped.
						if (!bCreateSubGroup)
							CurAsmOccViewInst = null;
						#endregion
					}
					if (bCreateAsmOcc && newAsmOccSrcView != null)
					{
						// A failed creation throws and undoes the moves made above.
						if (!CreateAsmOccFromObj(newAsmOccSrcView, CurAsmOccViewInst))
							throw new System.InvalidOperationException();
						else if (CurAsmOccViewInst != null)
						{
							#region Placement
							McObjectManager.UpdateObjects(m_objsForNewAsm); //Вроде не нужен внутри uow
							foreach (var objId in m_objsForNewAsm)
							{
								// Distribution instances have their source entity updated so the
								// geometry exploded for placement reflects the moved objects.
								var rfDIns = objId.GetObjectOfType<RfDistributionInstance>();
								if (rfDIns != null)
								{
									var srcDbEnt = rfDIns.SourceDbEntity;
									srcDbEnt?.Update();
								}
							}
							Matrix3d tfmPlacementDisp;
							bool bAsmOccPlaced;
							// Placement returns false on cancel or empty geometry, which throws
							// and undoes the entire command.
							if (!PlacementViewOrAsmOcc(newAsmOccSrcView, CurAsmOccViewInst, out tfmPlacementDisp, out bAsmOccPlaced))
								throw new System.InvalidOperationException();
							// The displacement applies to whichever view the user was dragging
							// when placement ended.
							KmViewInstance placedView = CurAsmOccViewInst;
							if (!bAsmOccPlaced)
								placedView = newAsmOccSrcView;
							#region placement
							ICollection<McObjectId> operationGroup = null;
							// The operation group is temporarily limited to the two views during
							// the transform and restored right afterwards.
							List<McObjectId> viewObjIds = new List<McObjectId>() { newAsmOccSrcView.ID, CurAsmOccViewInst.ID };
							operationGroup = McObjectManager.GetOperationGroupForModify();
							McObjectManager.SetOperationGroup(viewObjIds);
							{
								// A locked view is unlocked for the transform and its original
								// lock state is put back.
								var bisLocked = placedView.IsLocked;
								if (bisLocked)
									placedView.IsLocked = false;
								placedView.DbEntity.Transform(tfmPlacementDisp);
								McObjectManager.SetOperationGroup(operationGroup);
								placedView.IsLocked = bisLocked;
								placedView.Redraw(true);
							}
							#endregion
							#endregion
						}
					}
				}
				catch
				{
					undo.Undo();
				}
			}
		}

		#region Функции

		#region ExistAnyOneViewInst4AsmOcc
		/// <summary>
		/// Returns true if at least one view other than srcViewInst has the same Is3d value and a
		/// host group that passes ValidateSrcAndDstGroups against srcViewInst's group. A null view
		/// or host group yields false.
		/// </summary>
		private static bool ExistAnyOneViewInst4AsmOcc(McDocument doc, KmViewInstance srcViewInst)
		{
			if (srcViewInst == null || srcViewInst.HostKmGroup == null)
				return false;
			var asmOccGrp = srcViewInst.HostKmGroup;
			var viewInstList = KmViewInstance.GetViewsInstancesByDoc(doc, true);
			var viewInstCount = 0;
			foreach (var viewInst in viewInstList)
			{
				if (srcViewInst.ID != viewInst.ID && srcViewInst.Is3d == viewInst.Is3d && KmAsmOccInst.ValidateSrcAndDstGroups(asmOccGrp, viewInst.HostKmGroup))
					viewInstCount++;
			}
			return viewInstCount > 0;
		}
		#endregion
		#region SelectViewForAsmOcc
		///<summary>Выбор вида для сбоки - либо создание новго подгруппы для будущей сборки, либо существующий 3d вид, 
		///либо выбор нового вида 3d на чертеже</summary>
		private static bool SelectViewForAsmOcc(
			KmProject prj, //текущий проект
			KmGroup workGroup, //Группа, возможно подозревполагавшат создание подгрупп
			out KmViewInstance view, // Выбраный вид сборки для создания из этого вида сборки при создании из объектов
			out KmGroup group, //группа, с выбранным видом для привязки к ней объектов. группа активной сборки, или подгруппа активной сборки
			out bool bCreateSubGroup //true если создание новой подгруппы для привязки объектов
			)
		{
			// Defaults mean "create a new subgroup, no view chosen"; they are what callers receive
			// on every early return.
			view = null;
			group = null;
			bCreateSubGroup = true;

			if (prj == null)
				return false;

			var activeGroup = prj.GetActiveGroup();
			// When there is no active group, or it is the work group itself, the defaults are kept
			// and the result is true.
			if (activeGroup == null || activeGroup == workGroup) //Если активная группа - текущая (не чертеж) или не выбрана вовсе ничего не делаем
				return true;

			//Иначе проверяем есть ли в дефолтной группе еще сборки

			//Спрашиваем - пихнуть в имеющуюся или создать новую группу для  объединения в сборку
			List<KmViewInstance> allViewsInActiveGroup = activeGroup.GetViewsInstances(true, true);
			if (allViewsInActiveGroup.Count < 1)
				return true; //если нет ни одного вида в дефолтной группе ничего не делаем
			// All candidate views are excluded from the jig's picking, so a click yields a point
			// rather than an object.
			var jig = new InputJig();
			//Добавить все виды для настрек выделения
			foreach (var viewInActiveGroup in allViewsInActiveGroup)
				jig.ExcludeObject(viewInActiveGroup.ID);

			// The first view starts highlighted; the mouse handler moves the highlight to the view
			// the project resolves for the cursor point.
			KmViewInstance selView = allViewsInActiveGroup[0], closeView = selView;

			#region highlight views on mouse move
			selView.DbEntity.Highlight(true);
			jig.MouseMove = (s, e) =>
			{
				closeView = prj.GetOrCreateWorkingViewInstance(null, e.Point, false, true, allViewsInActiveGroup, prj.CorrectProjType(KmProject.PrjType.KM));
				if (closeView != selView)
				{
					closeView.DbEntity.Highlight(true);
					selView.DbEntity.Highlight(false);
					selView = closeView;
				}
			};
			#endregion
			#region get user input
			// Offers one command option, "N", for creating a new view instead of choosing an
			// existing one.
			jig.BuildCommand(-1, -1) //Before run command & no input commands
			.Add(1, "Создать новый вид", "N")
			.Complete(); //after adding

			InputResult res = jig.GetPoint("Выберите вид из активной сбоки");
			// The command option keeps bCreateSubGroup true; a picked point returns the
			// highlighted view and the active group; any other result returns false.
			if (res.Result == InputResult.ResultCode.Command)
				bCreateSubGroup = true;
			else if (res.Result == InputResult.ResultCode.Normal || res.Result == InputResult.ResultCode.Normal)
			{
				view = selView;
				group = activeGroup;
				bCreateSubGroup = false;
			}
			else //Если не было выбора объектов отменяем создание новой сборочной группы
				return false;
			closeView.DbEntity.Highlight(false);
			selView.DbEntity.Highlight(false);
			#endregion

			return true;
		}
		#endregion
		#region GetViewGeomsIncludeObjs
		///<summary>Вернуть все геометрии вида включая собранных объектов + собраны из подгрупп объектов</summary>
		private static List<EntityGeometry> GetViewGeomsIncludeObjs(KmViewInstance view)
		{
			// A null view yields an empty list.
			var result = new List<EntityGeometry>();
			if (view == null)
				return result;
			// The view is updated first when modified, so Explode returns its current geometry
			// rather than stale geometry.
			if (view.DbEntity.IsModified)
				view.DbEntity.Update();
			result = view.DbEntity.Explode();
			// The result is the view's own exploded geometry followed by that of every contained
			// entity that explodes to a non-null list.
			var viewObjIds = view.GetAllContainedObjIds();
			foreach (var objId in viewObjIds)
			{
				var dbEnt = objId.GetObjectOfType<McDbEntity>();
				if (dbEnt != null)
				{
					var entsGeoms = dbEnt.Explode();
					if (entsGeoms != null)
						result.AddRange(entsGeoms);
				}
			}
			return result;
		}
		#endregion
		#region PlacementViewOrAsmOcc
		///<summary> 
		///Размещение AsmOcc или текущего вида относительно вида - пртаскиванием с выбором do-другого, вернуввает return -1 если была нажата отмена</summary>
		private static bool PlacementViewOrAsmOcc(KmViewInstance srcView, KmViewInstance asmOccView, out Matrix3d tfmPlacementDisp, out bool bAsmOccPlaced)
		{
			// Defaults to identity and to moving the occurrence's view, which is the state the
			// loop starts in.
			bAsmOccPlaced = true;
			tfmPlacementDisp = Matrix3d.Identity;
			var asmOccViewGeoms = GetViewGeomsIncludeObjs(asmOccView);
			var srcViewGeoms = GetViewGeomsIncludeObjs(srcView);
			var tryHideObjs = new List<McDbEntity>();
			// Contained objects are hidden while transient copies of their geometry are dragged;
			// they are made visible again after the loop.
			foreach (var objId in asmOccView.GetAllContainedObjIds())
			{
				var cont3dObj = objId.GetObjectOfType<McDbEntity>();
				if (cont3dObj != null)
				{
					cont3dObj.Visibility = 0;
					cont3dObj.Update();
					tryHideObjs.Add(cont3dObj);
				}
			}
			if (asmOccViewGeoms.Count < 1 || srcViewGeoms.Count < 1)
				return false;
			List<EntityGeometry> currGeoms = asmOccViewGeoms; //текущая геометрии для манипуляций
			var currGeomsBbox = KmUtil.GetOrthoBounds(currGeoms, false);
			var currPlacementPt = currGeomsBbox.BasePoint;
			//Все тоже для другого вида, потом не будем
			var srcGeomsBbox = KmUtil.GetOrthoBounds(srcViewGeoms, false);
			// The starting bounding-box base points of both geometry sets are kept, because the
			// final displacement is measured from the base point of whichever set was being moved.
			var firstPlacementPt = currGeomsBbox.BasePoint;
			var secondPlacementPt = srcGeomsBbox.BasePoint;
			var ptPlacement = currPlacementPt;        //Placement point
			InputJig jig = new InputJig();
			jig.For3d = true;
			jig.ExcludeObjects(new List<McObjectId>() { srcView.ID, asmOccView.ID });
			//Transient graphics object
			var TG = new Pelvira.Graphics.McTransientGraphics();
			int iAsmOccViewGraphics = 0,
				iSrcViewGraphics = 0;
			//visibility - dissapear both views & set in background
			asmOccView.DbEntity.Visibility = 0;
			asmOccView.DbEntity.Update();
			srcView.DbEntity.Visibility = 0;
			srcView.DbEntity.Update();
			// Redraws either set by hiding its previous transient handle and showing it again; a
			// null argument leaves that set as it is.
			Action<List<EntityGeometry>, List<EntityGeometry>> drawGeoms = (srcViewListGeoms, asmOccViewListGeoms) =>
			{
				if (srcViewListGeoms != null)
				{
					TG.Hide(iSrcViewGraphics);
					iSrcViewGraphics = TG.Show(srcViewListGeoms);
				}
				if (asmOccViewListGeoms != null)
				{
					TG.Hide(iAsmOccViewGraphics);
					iAsmOccViewGraphics = TG.Show(asmOccViewListGeoms);
				}

			};
			jig.MouseMove = (_em, args) =>
			{
				// Shifts the active geometry by the cursor's offset from the last placement point.
				// Example: ptPlacement (0,0,0) and cursor (10,5,0) move the geometry by (10,5,0)
				// and make ptPlacement (10,5,0).
				var moveVec = Matrix3d.Displacement(args.Point - ptPlacement);
				ptPlacement = ptPlacement.TransformBy(moveVec);
				foreach (var ent in currGeoms)
					ent.TransformBy(moveVec);

				drawGeoms(srcViewGeoms, asmOccViewGeoms);
			};
			string sQueryCaption = Resources.Strings.PlaceAsmOcc;
			//UserCommands
			jig.BuildCommand(-1, -1)
			.Add(1, Resources.Strings.PlaceSrcObjs, "A")
			.Complete();
			while (true)
			{
				InputResult pt = jig.GetPoint(sQueryCaption);
				if (pt.Result == InputResult.ResultCode.Command)
				{
					TG.HideAll();
					return false;
				}
				if (pt.Result == InputResult.ResultCode.Command)
				{
					bool bMove = true;
					var cmd = jig.GetCommand();
					// Option 1 switches dragging to the source view's geometry and snaps the
					// occurrence's geometry back to its starting base point; the other option
					// switches back the same way.
					if (cmd.CommandID == 1)
					{
						jig.BuildCommand(-1, -1)
						.Add(2, Resources.Strings.PlaceAsmOcc, "B")
						.Complete();
						currGeoms = srcViewGeoms;                //Перешли к работе с другой геометрией
						sQueryCaption = Resources.Strings.PlaceSrcObjs;
						bAsmOccPlaced = false;
						var firstMoveVec = Matrix3d.Displacement(firstPlacementPt - ptPlacement);
						foreach (var ent in asmOccViewGeoms)
							ent.TransformBy(firstMoveVec);
						drawGeoms.Invoke(null, asmOccViewGeoms);
					}
					else
					{
						jig.BuildCommand(-1, -1)
						.Add(1, Resources.Strings.PlaceSrcObjs, "A")
						.Complete();
						currGeoms = asmOccViewGeoms;                //Перешли к работе с другой геометрией
						sQueryCaption = Resources.Strings.PlaceAsmOcc;
						bAsmOccPlaced = true;
						var secondMoveVec = Matrix3d.Displacement(secondPlacementPt - ptPlacement);
						foreach (var ent in srcViewGeoms)
							ent.TransformBy(secondMoveVec);
						drawGeoms(srcViewGeoms, null);
					}
					// The placement point jumps to the base point of the newly active geometry, so
					// the next mouse move measures from there.
					currGeomsBbox = KmUtil.GetOrthoBounds(currGeoms, false);
					currPlacementPt = currGeomsBbox.BasePoint;
					var vec = Matrix3d.Displacement(currPlacementPt - ptPlacement);
					ptPlacement = ptPlacement.TransformBy(vec);
				}
				else if (pt.Result != InputResult.ResultCode.Cancel)
					break;
				else
				{
					TG.HideAll();
					return false;
				}
			}
			TG.HideAll();
			// Example: when the occurrence is being dragged and its start base point is (0,0,0)
			// while ptPlacement is (100,50,0), the returned displacement is (100,50,0).
			currPlacementPt = bAsmOccPlaced ? firstPlacementPt : secondPlacementPt;
			tfmPlacementDisp = Matrix3d.Displacement(ptPlacement - currPlacementPt);
			// Makes both views and the hidden contained objects visible again before returning the
			// transform.
			asmOccView.DbEntity.Visibility = 1;
			srcView.DbEntity.Visibility = 1;
			foreach (var objId in tryHideObjs)
			{
				objId.Visibility = 1;
			}
			return true;
		}
		#endregion
		#region GetViewInsIdFromAsmOccIds
		///<summary>Получить все индивидуальные обозначения для объектов, если для объекта вернуло нулл, то и для остальных не нужно скалдывать</summary>
		private static HashSet<McObjectId> GetViewInsIdFromAsmOccIds(ICollection<McObjectId> ids)
		{
			// Collects the non-null source view ids of every selected assembly occurrence; other
			// ids are ignored, duplicates collapse in the set, and a null input yields an empty
			// set.
			var result = new HashSet<McObjectId>();

			if (ids == null)
				return result;

			foreach (var id in ids)
			{
				KmAsmOccInst kmAoccInst = id.GetObjectOfType<KmAsmOccInst>();
				if (kmAoccInst != null)
				{
					if (!kmAoccInst.SrcViewId.IsNull)
						result.Add(kmAoccInst.SrcViewId);
				}
			}
			return result;
		}
		#endregion
		#region CreateAsmOccFromObj
		/// <summary>
		/// Returns true only when a new occurrence of srcViewInst was created and placed under
		/// hostViewInst, which may be null.
		/// </summary>
		private static bool CreateAsmOccFromObj(KmViewInstance srcViewInst, KmViewInstance hostViewInst)
		{
			if (srcViewInst == null)
				return false;
			KmAsmOccInst kmAsmOccInst = srcViewInst.CreateAndPlaceAsmOcc(hostViewInst);
			if (kmAsmOccInst == null)
				return false;
			return true;
		}
		#endregion
		#endregion
	}
	#endregion
	#region OPM
	/// <summary>
	/// Supplies the construction and view names for the command and shows them as two dynamic
	/// properties, so they can be edited before the subgroup is created.
	/// </summary>
	public class MakeAsmNames : McCustomBase,
		IMcDynamicProperties
	{
		private string m_asmName;
		private string m_viewName;

		public MakeAsmNames()
		{
			// The view name is the localized view class name followed by " 1".
			int maxLastNum = 1;
			var viewNum = " " + maxLastNum.ToString();
			m_asmName = Resources.Strings.Construction;
			m_viewName = Resources.Strings.ViewClsLocalName + viewNum;
			InputJig.PropertyInpector.SetSource(this);
		}

		public string AsmName
		{
			get { return m_asmName; }
		}
		public string ViewName
		{
			get { return m_viewName; }
		}

		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			// Exclusive, so the inspector shows only these two properties, view name first and
			// construction name second.
			exclusive = true;
			var resultProps = new List<McDynamicProperty>();
			var curProp = GetProperty("kmview");
			if (curProp != null)
				resultProps.Add(curProp);
			curProp = GetProperty("grpdsgn");
			if (curProp != null)
				resultProps.Add(curProp);
			return resultProps;
		}

		/// <summary>
		/// A new property object is built on each call from the current field value; unknown names
		/// give null.
		/// </summary>
		public McDynamicProperty GetProperty(string name)
		{
			switch (name)
			{
				case "kmview":
					MakeAsmProperty prop0 = new MakeAsmProperty(this, Resources.Strings.View, name, Resources.Strings.StrName, m_viewName);
					prop0.SetBrowsable(1);
					return prop0;
				case "grpdsgn":
					MakeAsmProperty prop1 = new MakeAsmProperty(this, Resources.Strings.Construction, name, Resources.Strings.StrName, m_asmName);
					prop1.SetBrowsable(1);
					return prop1;
			}
			return null;
		}

		/// <summary>
		/// Writes the new name to its field and echoes the value into extStoredVal so the calling
		/// property's cached value matches; unknown names return false and change nothing.
		/// </summary>
		public bool SetPropertyValue(string sysPropName, object propValue, ref object extStoredVal)
		{
			switch (sysPropName)
			{
				case "kmview":
					m_viewName = (string)propValue;
					extStoredVal = propValue;
					return true;
				case "grpdsgn":
					m_asmName = (string)propValue;
					extStoredVal = propValue;
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// One editable string entry that caches its value and forwards edits to the owning
	/// MakeAsmNames by system name.
	/// </summary>
	public class MakeAsmProperty : McDynamicProperty
	{
		protected string m_SystemName;
		protected string m_DisplayName;
		protected string m_CategoryName;

		protected object m_Value;
		protected MakeAsmNames m_owner;

		private ExAttributesProperties m_exAttr;
		private int m_iBrowsable = 0;
		private int m_iRO = 0;
		private StandardValueTypeEnum m_ValType = StandardValueTypeEnum.None;

		public MakeAsmProperty(MakeAsmNames owner, string CategoryName, string SystemName, string DisplayName, object Value)
		{
			m_SystemName = SystemName;
			m_DisplayName = DisplayName;
			m_Value = Value;
			m_CategoryName = CategoryName;
			m_owner = owner;
		}

		private object Object { get { return m_owner; } }

		public override bool IsBrowsable
		{
			get
			{
				// Only a positive flag makes the property browsable; zero, the default, and
				// negative values hide it.
				if (m_iBrowsable < 0) return false;
				if (m_iBrowsable > 0) return true;
				return false;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				// Without the base license the property is always read-only, whatever SetReadOnly
				// stored.
				if (!KmMain.IsKmLicensed(false))
					return true;
				return (m_iRO > 0);
			}
		}

		public void SetBrowsable(int iBrowsable)
		{
			m_iBrowsable = iBrowsable;
		}

		public void SetReadOnly(int iRO)
		{
			m_iRO = iRO;
		}

		public void SetExAttributes(ExAttributesProperties exAttr)
		{
			m_exAttr = exAttr;
		}

		public override bool SetValue(object val)
		{
			// Passes m_Value by reference, so when the owner accepts the value this property's
			// cached value is updated too.
			return m_owner.SetPropertyValue(m_SystemName, val, ref m_Value);
		}

		public override Type PropertyType { get { return m_Value.GetType(); } }

		public override object GetValue()
		{
			return m_Value;
		}

		public void SetStdValType(StandardValueTypeEnum stdValType)
		{
			m_ValType = stdValType;
		}

		public override StandardValueTypeEnum GetStandardValueType()
		{
			return StandardValueTypeEnum.None;
		}

		public override string Name { get { return m_SystemName; } }
		public override ExAttributesProperties ExtendedAtributes
		{
			get
			{
				// Browsable properties also carry the command-time flag on top of any stored
				// extended attributes.
				if (IsBrowsable)
					return (m_exAttr | ExAttributesProperties.CommandTimeProperty);
				return m_exAttr;
			}
		}

		public override Pelvira.Units.MeasureCategory UnitCategory { get { return Pelvira.Units.MeasureCategory.Undefined; } }
		public override Pelvira.Units.Name UnitName { get { return 0; } }

		public override string Description { get { return string.Empty; } }
		public override string DisplayName { get { return m_DisplayName; } }
		public override string Category { get { return m_CategoryName; } }

		public override IMcDynamicPropertyEditor GetEditor()
		{
			return null;
		}
	}
	#endregion
}
