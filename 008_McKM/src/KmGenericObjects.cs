/*
 * Extension helpers for KM meta-objects and their object instances. They copy a meta-object into
 * another group or project and keep part types in step between projects. They bind and unbind
 * objects through a named node group on the meta-object's project node, and renumber assembly
 * positions. They also build flat clones of 3D instances inside a section view: Get2DClone clones,
 * converts and registers the entity, then hands it to CloneSetup, which orients it from the
 * projection direction. SetNewMark chains CopyKmGenericMetaObject, UnbindKmObject and
 * BindKmObject. Most methods swallow exceptions and report failure only through a false or null
 * result.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;

namespace McKM
{
	/// <summary>
	/// Объекты - расширения
	/// </summary>
	public static class KmGenericObjects
	{
		public enum TypeObjUpdate
		{
			Regenerate,
			TryModify,
			None
		}

		/// <summary>
		/// Копировать в другой комплект (если необходимо - синхронизировать также и типы объектов, чтобы при изменении длины присоединенного вырезанного
		/// профиля префиксы объектов не менялись (если там указано вырезать "сверху и снизу" профили, параметризованные по длине)
		/// </summary>
		/// <param name="dstGroup"></param>
		/// <param name="srcMetaobj"></param>
		/// <param name="bAutoupdateIdsTransferInfo"></param>
		/// <param name="idsTransferInfo"></param>
		/// <param name="bTryToReuseCopy"></param>
		/// <param name="bTransferInfoWasUpdated"></param>
		/// <returns></returns>
		public static IKmGenericMetaObj CopyKmGenericMetaObject(KmGroup dstGroup, IKmGenericMetaObj srcMetaobj,
			bool bAutoupdateIdsTransferInfo, Dictionary<McObjectId, McObjectId> idsTransferInfo,
			bool bTryToReuseCopy, ref bool bTransferInfoWasUpdated)
		{
			// Any exception during the copy lands in the empty catch below and the method returns
			// null, so null is the only failure signal callers get.
			try
			{
				if (dstGroup == null || dstGroup.PrjNode == null || srcMetaobj == null || srcMetaobj.PrjNode == null)
				{
					return null;
				}
				//если это объект на самом деле из другого проекта (но с той же спецификацией)
				bool bOtherProjMetaObj = dstGroup.Project != srcMetaobj.Project;
				// Stays null unless the group's stored id map is requested; its nullness later
				// decides whether that map is written back to the group.
				Dictionary<McObjectId, McObjectId> dicAutoTransferInfo = null;

				if (bAutoupdateIdsTransferInfo)
				{
					// The map read from the group is extended with the new id and stored back with
					// SetTransferredIdsInfo after the copy is created.
					dicAutoTransferInfo = dstGroup.GetTransferredIdsInfo();
				}
				IKmGenericMetaObj ret = null;
				// Reuse path: the group's stored map is tried first, then the caller's map. The
				// first mapping that resolves to an existing node is returned as is, so no new
				// node is made, no map is changed and bTransferInfoWasUpdated is left alone.
				if (bTryToReuseCopy)
				{
					//идентификатор метаобъекта в целевом проекте уже может существовать 
					McObjectId id;
					McBasePrjNode rawPrjNode = null;
					if (dicAutoTransferInfo != null && dicAutoTransferInfo.TryGetValue(srcMetaobj.ID, out id))
					{
						rawPrjNode = dstGroup.Project.Project.GetNode(id.ToGuid());
					}
					// The caller's map is consulted only when the stored map gave no usable node.
					if (rawPrjNode == null && idsTransferInfo != null && idsTransferInfo.TryGetValue(srcMetaobj.ID, out id))
					{
						rawPrjNode = dstGroup.Project.Project.GetNode(id.ToGuid());
					}
					if (rawPrjNode != null)
					{
						// If the node is not an McPrjNode the reuse attempt is dropped and a fresh
						// copy is created below.
						McPrjNode prjNode = rawPrjNode.Cast<McPrjNode>();
						if (prjNode != null)
						{
							ret = KmProject.GetKmGenericMetaObject(prjNode.Name, prjNode);
							return ret;
						}
					}
				}
				// For a source from another project, the part type is pushed to the destination
				// only when its PartKM element has no subtype with the same ID. If either project
				// lacks a PartKM element, nothing is synchronized.
				if (bOtherProjMetaObj)
				{
					string objTypeId = srcMetaobj.ObjectTypeID;
					string sPosPrefix = srcMetaobj.PartPositionPrefix;
					//если это новый КЭ, то надо скопировать соответствующий тип
					RfElementType re1 = srcMetaobj.Project.GetRfElement("PartKM");
					RfElementType re2 = dstGroup.Project.GetRfElement("PartKM");
					if ((re1 != null) && (re2 != null))
					{
						// у него имеется тип
						RfElementType.RfTypeData rfTypeData1;
						re1.GetSubTypeByID(objTypeId, out rfTypeData1);

						RfElementType.RfTypeData rfTypeData2;
						re2.GetSubTypeByID(objTypeId, out rfTypeData2);

						if (rfTypeData2 == null)
						{
							KmProject.SynchronizeObjTypes(rfTypeData1, dstGroup.Project);
						}
					}
				}
				// The new meta-object is created under a parent with the same name as the source's
				// parent node, with the same node name and object type ID.
				string sPrjName = srcMetaobj.PrjNode.Name;
				string sPrjNameParent = srcMetaobj.PrjNode.Parent.Name;
				ret = dstGroup.Project.CreateKmGenericMetaObject(sPrjNameParent, sPrjName, dstGroup, srcMetaobj.ObjectTypeID);
				if (ret == null)
				{
					return null;
				}
				// Both maps record source ID to new ID. The ref flag is only ever set to true, so
				// a caller sharing one flag across several copies learns whether any of them
				// changed a map.
				if (dicAutoTransferInfo != null)
				{
					dicAutoTransferInfo[srcMetaobj.ID] = ret.ID;
					dstGroup.SetTransferredIdsInfo(dicAutoTransferInfo);
					bTransferInfoWasUpdated = true;
				}
				if (idsTransferInfo != null)
				{
					idsTransferInfo[srcMetaobj.ID] = ret.ID;
					bTransferInfoWasUpdated = true;
				}
				// KM meta-objects get the broad property copy first; the specific sync properties
				// and the part position below are applied after it, so they win on overlap.
				if (srcMetaobj is KmMetaObject)
				{
					KmProjAdapter.CopyPropsKm_allWoExcluded(srcMetaobj.PrjNode, ret.PrjNode, true);
					(ret as KmMetaObject).IsLinearMeters = (srcMetaobj as KmMetaObject).IsLinearMeters;
				}

				KmProjAdapter.CopyProps_Specific(srcMetaobj.PrjNode, ret.PrjNode, srcMetaobj.GetPropsToSyncForMetaObj());
				ret.SetPartPosition(srcMetaobj.PartPositionWS);

				//ID связи длины для объекта из другого проекта не переносится - идентификатор объекта длины там не тот
				if ((ret is KmMetaObject) && (bOtherProjMetaObj))
				{
					(ret as KmMetaObject).IdObjInstGetLengthFrom = McObjectId.Null;
				}

				// Collision check: collect the assembly positions of every other KM and Rf
				// meta-object in the group. The copy is removed from the list first so its own
				// number is not counted. For example, others at 1, 2 and 4 and a copy at 2 trigger
				// renumbering through KmUtil.FindMinFreePosNumber.
				List<int> lIncludedPos = new List<int>();
				List<IKmGenericMetaObj> lKmMetaObjs = dstGroup.GetContainingAllKmMetaObjects();
				List<RfMetaObject> lRfMetaObjs = dstGroup.GetContainedRfMetaObjects();
				lKmMetaObjs.Remove(ret);
				foreach (IKmGenericMetaObj kmObj in lKmMetaObjs)
				{
					lIncludedPos.Add(kmObj.AsmPosition);
				}
				foreach (RfMetaObject rfObj in lRfMetaObjs)
				{
					lIncludedPos.Add(rfObj.AsmPosition);
				}
				if (lIncludedPos.Contains(ret.AsmPosition))
				{
					int iNewPos = KmUtil.FindMinFreePosNumber(lIncludedPos);
					// The new number is written to the "_pos" property, then the group updates its
					// nodes and positions.
					ret.PrjNode.ObjectProperties["_pos"] = iNewPos;
					dstGroup.UpdateAllNodesAndPos(ret.PrjNode, iNewPos, null);
				}
				return ret;
			}
			catch
			{

			}
			return null;
		}

		/// <summary>
		/// Проверить тип ОУ с проверкой его аналога в другом проекте и, если надо, заменить его в копии ОУ в другом проекте
		/// </summary>
		/// <param name="srcMetaObj"></param>
		/// <param name="copyMetaObj"></param>
		public static void CheckObjTypeIdInDstProject(this IKmGenericMetaObj srcMetaObj, IKmGenericMetaObj copyMetaObj)
		{
			// Null arguments return quietly; every failure inside the try only produces a debug
			// message.
			if ((srcMetaObj == null) || (copyMetaObj == null))
			{
				return;
			}
			try
			{
				// Both projects are searched in their own PartKM element; when either is missing
				// nothing is changed.
				RfElementType re1 = srcMetaObj.Project.GetRfElement("PartKM");
				RfElementType re2 = copyMetaObj.Project.GetRfElement("PartKM");
				string objTypeId = srcMetaObj.ObjectTypeID;
				if ((re1 != null) && (re2 != null))
				{
					// у него имеется тип
					RfElementType.RfTypeData rfTypeData1;
					re1.GetSubTypeByID(objTypeId, out rfTypeData1);

					RfElementType.RfTypeData rfTypeData2;
					// The target is matched by prefix first. A source type ID unknown in the
					// source project ends in the catch block.
					re2.GetSubTypeByPrefix(rfTypeData1.Prefix, out rfTypeData2);
					if (rfTypeData1 == null)
					{
						throw new InvalidOperationException();
					}
					if (rfTypeData2 != null)
					{
						// Same prefix but a different ID: with equal suffixes the copy is switched
						// to the target's local type name; otherwise the source type is
						// synchronized into the target project.
						if (rfTypeData2.ID != rfTypeData1.ID)
						{
							if (rfTypeData2.Suffix == rfTypeData1.Suffix)
							{
								copyMetaObj.SetObjectType(rfTypeData2.m_sLocalName); //должны совпасть локальные имена
							}
							else
							{
								KmProject.SynchronizeObjTypes(rfTypeData1, copyMetaObj.Project);
							}
						}
					}
					else
					{
						//если отсутствует такой префикс - проверяется тип с тем же идентификатором - если префиксы разные, то объекты должны быть обновлены
						re2.GetSubTypeByID(rfTypeData1.ID, out rfTypeData2);
						// No target type with this prefix: if a type with the same ID exists under
						// another prefix, the copy's objects are re-modified. When the ID is
						// absent too, or the prefixes match, the source type is synchronized
						// instead.
						if ((rfTypeData2 != null) && (rfTypeData2.Prefix != rfTypeData1.Prefix))
						{
							copyMetaObj.TryModifyAllObjs();
						}
						else
						{
							KmProject.SynchronizeObjTypes(rfTypeData1, copyMetaObj.Project);
						}
					}
				}
			}
			catch
			{
				// Exceptions are reported only as a debug message; the caller is not told that the
				// check failed.
				KmUtil.DbgErrMsg("Cannot check object type to another project");
			}
		}

		//~~~~~~~~~~~~~~~~~~~КЭ и объект~~~~~~~~~~~~~~~~~~~~~~~~~~~~
		/// <summary>
		/// Отвязать КЭ объект
		/// По сути - убирают из группы
		/// Внимание!!! - после отвязки можно привязать к другой (возможно тоже линейной) КЭ, будет позиция присвоена этой кэ
		/// Отвязанные объекты не будут удалены при удалении КЭ
		/// </summary>
		/// <param name="MetaObj"></param>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static bool UnbindKmObject(this IKmGenericMetaObj MetaObj, IKmGenericObj obj)
		{
			// Binding means membership of the object's project node in the group named
			// BoundObjGroupName under the meta-object's node. A null MetaObj throws inside the try
			// and yields false.
			try
			{
				if (MetaObj.PrjNode == null || obj == null)
				{
					return false;
				}

				if (obj.PrjNode == null)
				{
					return false;
				}
				// Without the group nothing can be bound, so there is nothing to remove.
				McNodeGroup grp = MetaObj.PrjNode.GetGroup(MetaObj.BoundObjGroupName);
				if (grp == null)
				{
					return false;
				}
				// Items.Remove returns false when the node was not a member, so unbinding an
				// unbound object reports false.
				if (!grp.Items.Remove(obj.PrjNode))
				{
					return false;
				}
				return true;
			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Привязать КЭ к объекту, который не привязан к другой КЭ
		/// </summary>
		/// <param name="MetaObj"></param>
		/// <param name="kmo"></param>
		/// <param name="bUpdateObjectNow">Обновить сразу или не обновлять сразу.</param>
		/// <returns></returns>
		public static bool BindKmObject(this IKmGenericMetaObj MetaObj, IKmGenericObj kmo, bool bUpdateObjectNow = false)
		{
			// A null MetaObj throws inside the try and yields false.
			try
			{
				if (MetaObj.PrjNode == null || kmo == null)
				{
					return false;
				}
				//проверить - не привязан ли уже объект к КЭ
				IKmGenericMetaObj kmAlreadyBoundMetaObj = kmo.MetaObj;
				// An object bound elsewhere is first unbound from its current meta-object so it
				// sits in one bound group only; the unbind result is not checked.
				if (kmAlreadyBoundMetaObj != null)
				{
					//если это же объект
					if (((McObject)kmAlreadyBoundMetaObj.PrjNode).ID.Equals(((McObject)MetaObj.PrjNode).ID))
					{
						// Already bound to this same meta-object: success is returned at once, and
						// no update is made even when bUpdateObjectNow is true.
						return true;
					}
					//объект явно привязан к другой КЭ - нужна привязка - надо отвязать
					kmAlreadyBoundMetaObj.UnbindKmObject(kmo);
				}
				// This check follows the unbind above, so a false result here can come after the
				// object has already left its previous meta-object.
				McPrjNode objKmPrjNode = kmo.PrjNode;
				if (objKmPrjNode == null)
				{
					return false;
				}
				//создать группы

				McNodeGroup bindObjsGroup = MetaObj.PrjNode.GetGroup(MetaObj.BoundObjGroupName);
				// The bound-objects group is created lazily on the first bind.
				if (bindObjsGroup == null)
				{
					bindObjsGroup = MetaObj.PrjNode.CreateGroup(MetaObj.BoundObjGroupName);
				}
				//привязать
				bindObjsGroup.Items.Add(objKmPrjNode);
				//обновить сразу или не надо
				if (bUpdateObjectNow)
				{
					// Objects are refreshed only on request. The default here is false, while
					// BindKmObjectInstance defaults to true.
					MetaObj.UpdateObjects(kmo);
				}

				return true;
			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Отвязать КЭ от экземпляра объекта
		/// </summary>
		/// <param name="MetaObj"></param>
		/// <param name="objInst"></param>
		/// <returns></returns>
		public static bool UnbindKmObjectInst(this IKmGenericMetaObj MetaObj, IKmGenericObjInst objInst)
		{
			try
			{
				if (MetaObj.PrjNode == null || objInst == null)
				{
					return false;
				}
				//для каждого экземпляра должен быть свой объект
				IKmGenericObj kmo = objInst.KmO;
				// The instance is unbound through its own KmO object, so the result is exactly
				// that of UnbindKmObject.
				if (!MetaObj.UnbindKmObject(kmo))
				{
					return false;
				}
				return true;
			}
			catch
			{

			}
			return false;
		}
		/// <summary>
		/// Привязать КЭ к объекту, который не привязан к другой КЭ
		/// </summary>
		/// <param name="MetaObj"></param>
		/// <param name="objInst"></param>
		/// <param name="bUpdateObjectNow">Обновить сразу или не обновлять сразу.</param>
		/// <returns></returns>
		public static bool BindKmObjectInstance(this IKmGenericMetaObj MetaObj, IKmGenericObjInst objInst, bool bUpdateObjectNow = true)
		{
			try
			{
				if (MetaObj.PrjNode == null || objInst == null)
				{
					return false;
				}
				//для каждого экземпляра должен быть свой объект
				IKmGenericObj kmo = objInst.KmO;
				// The update flag is passed through, so with true the object is refreshed by
				// BindKmObject and the instance's entity is then updated through its project node.
				if (!MetaObj.BindKmObject(kmo, bUpdateObjectNow))
				{
					return false;
				}
				if (bUpdateObjectNow)
				{
					objInst.GetDbEntity().ProjectNode.UpdateObject(objInst.GetDbEntity());
				}
				return true;
			}
			catch
			{

			}
			return false;
		}
		/// <summary>
		/// Получить список привязанных указателей на KmGenericObject
		/// </summary>
		/// <param name="metaObj"></param>
		/// <param name="bSingle"></param>
		/// <returns></returns>
		public static List<IKmGenericObj> GetBoundKmObjs(this IKmGenericMetaObj metaObj, bool bSingle)
		{
			// The list is created outside the try, so an exception returns whatever was collected
			// before it.
			List<IKmGenericObj> lKmObjs = new List<IKmGenericObj>();
			try
			{
				if (metaObj.PrjNode != null)
				{

					McNodeGroup grp = metaObj.PrjNode.GetGroup(metaObj.BoundObjGroupName);
					if (grp != null)
					{
						foreach (McBasePrjNode bpn in grp.Items)
						{
							// Each group item is resolved to a KM object by its node name. With
							// bSingle, the loop stops after the first item, giving at most one
							// element.
							McPrjNode node = bpn.Cast<McPrjNode>();
							IKmGenericObj o = KmProject.GetKmGenericObject(node.Name, node);
							lKmObjs.Add(o);
							if (bSingle) //брать только привязанный первый объект
							{
								break;
							}
						}
					}
				}
			}
			catch
			{

			}
			return lKmObjs;
		}


		/// <summary>
		/// Метод, отвязывающий старую КЭ от объекта, и создающий новую КЭ идентиную копии старой, которая связывается с объектом
		/// </summary>
		/// <param name="metaObj"></param>
		/// <param name="objIns"></param>
		/// <returns></returns>
		public static bool SetNewMark(this IKmGenericMetaObj metaObj, IKmGenericObjInst objIns)
		{
			// Requires the instance, its KmO and its host group.
			if (objIns == null || objIns.KmO == null || objIns.HostGroup == null)
				return false;
			// The instance is registered through KmMain.RegErasedKmObjInst before anything else,
			// so a later false return still leaves that registration in place.
			KmMain.RegErasedKmObjInst(objIns);
			bool bUpdatedInfo = false;
			// No transfer maps and no reuse, so this either creates a new meta-object in the
			// instance's host group or returns null.
			IKmGenericMetaObj newMetaObj = CopyKmGenericMetaObject(objIns.HostGroup, metaObj, false, null, false, ref bUpdatedInfo);
			if (newMetaObj == null)
				return false;
			IKmGenericObj kmObj = objIns.KmO;
			// If unbinding or binding fails, the newly created meta-object stays in the group.
			if (!metaObj.UnbindKmObject(kmObj))
				return false;
			if (!newMetaObj.BindKmObject(kmObj, true))
				return false;
			return true;
		}

		/// <summary>
		/// Изменить позицию элемента в сборке без какого-либо другого вмешательства (будет нарушена последовательность позиций!!!)
		/// </summary>
		/// <param name="metaObj"></param>
		/// <param name="iNewPos"></param>
		public static void SetPositionInAsm(this IKmGenericMetaObj metaObj, int iNewPos)
		{
			// Assembly positions start at 1; smaller values are ignored.
			if ((iNewPos < 1))
			{
				return;
			}
			KmGroup hostGroup = metaObj.HostGroup;
			if (hostGroup == null)
			{
				return;
			}

			McPrjNode metaNode = metaObj.PrjNode;
			KmProject prj = metaObj.Project;
			//проверка - не занят ли в сборке искомый номер плитами, если синхронизируются номера позиций
			if ((metaNode != null) && (metaNode.Name == "metaplate") && (prj != null) && (iNewPos > 0) && hostGroup.SyncPlateAsmPosAndPartPos && (hostGroup.GetIncludedAsmPosForObjType(prj.GetLocalizedObjectTypeByPrefix("Пл")).Contains(iNewPos)))
			{
				// Only meta-plates are checked. When the group syncs plate assembly and part
				// positions and a plate type already uses the number, a warning is shown and the
				// position is left unchanged.
				McContext.PopupWarning(Resources.Strings.DesiredNumberBusy);
				return;
			}
			//присваиваем
			metaNode.ObjectProperties["_pos"] = iNewPos;
			// After "_pos" is written, all objects of the meta-object are re-modified, then the
			// group updates nodes and positions for the new number.
			metaObj.TryModifyAllObjs();
			hostGroup.UpdateAllNodesAndPos(metaNode, iNewPos, null);
		}

		/// <summary>
		/// Создает копию экземпляра объекта и добавляет его копию в представление исходного экземпляра
		/// </summary>
		/// <param name="srcObjIns"></param>
		/// <returns></returns>
		public static IKmGenericObjInst GetCopyKmObjInst(IKmGenericObjInst srcObjIns)
		{
			IKmGenericObjInst retCpObj = null;
			IKmGenericObj cpObj = null;
			// A null source or a group without a project gives null.
			KmGroup hostGroup = srcObjIns?.HostGroup;
			if (hostGroup == null || hostGroup.Project == null)
			{
				return null;
			}
			// Only KmObjectInstance is copied; other kinds leave cpObj null and return null below.
			if (srcObjIns is KmObjectInstance)
			{
				cpObj = hostGroup.Project.CreateObjectInGroup(hostGroup, (srcObjIns as KmObjectInstance).IsColumn, null);
				// The copy's instance is created in the same view as the source instance.
				retCpObj = srcObjIns.HostViewInst.CreateObjectInstance((cpObj as KmObject), false);
			}
			if (cpObj == null || srcObjIns == null)
			{
				return null;
			}
			return retCpObj;
		}

		/// <summary>
		/// Возвращает 2-х мерный образ любого объекта, вписывая его в область творческого окна ArtView
		/// </summary>
		/// <param name="srcObjIns3D"></param>
		/// <param name="clonedObjIns"></param>
		/// <param name="projDir"></param>
		/// <param name="secTfm"></param>
		/// <returns></returns>
		public static IKmGenericObjInst CloneSetup(IKmGenericObjInst srcObjIns3D, IKmGenericObjInst clonedObjIns, Vector3d projDir, Matrix3d secTfm)
		{
			// clonedObjIns must not be null. A view without a ViewCube gives null, and mismatched
			// instance types fall through to return the clone untouched.
			KmViewInstance hostViewIns = clonedObjIns.HostViewInst;
			if (hostViewIns == null)
			{
				return null;
			}
			if (hostViewIns.ViewCube == null)
			{
				return null;
			}
			if ((clonedObjIns is KmObjectInstance) && (srcObjIns3D is KmObjectInstance))
			{
				//получение проекционного вектора в КСК творческого окна

				KmObjectInstance clonedObj00 = clonedObjIns as KmObjectInstance;
				KmObjectInstance srcObj = srcObjIns3D as KmObjectInstance;
				Matrix3d tfm;

				// The source ECS gives the bar's local axes; start and end give its length
				// direction as a unit vector.
				srcObj.GetECS(out tfm);
				//получить оси, обусловленные поворотом
				Point3d p1 = srcObj.GetStart();
				Point3d p2 = srcObj.GetEnd();
				Vector3d axLen = p2 - p1; axLen = axLen.GetNormal(KmUtil.Tol);
				double dCorrRotAng = srcObj.CorrRotAng;
				// The clone's correction angle is reset. The source angle is carried in
				// dCorrRotAng and later becomes either the schematic turn angle or the choice of
				// view side.
				clonedObj00.CorrRotAng = 0;
				bool bIsColumn = clonedObj00.IsColumn;
				// True when looking along the bar axis, which calls for a schematic cross-section
				// instead of a side view.
				bool bHardNeed2ParallProj = KmUtil.IsRoughParallelTo(projDir, axLen);

				// Local X and Y are rotated by the correction angle about Z before being mapped to
				// world by tfm.
				Vector3d planCorr = Vector3d.XAxis.RotateBy(dCorrRotAng, Vector3d.ZAxis);
				Vector3d xAxisFromTfm = planCorr.TransformBy(tfm);
				Vector3d  yAxisFromTfm = Vector3d.YAxis.RotateBy(dCorrRotAng, Vector3d.ZAxis).TransformBy(tfm);
				Vector3d zAxisFromTfm = Vector3d.ZAxis.TransformBy(tfm);
				Vector3d xAxisFromSecTfm = Vector3d.XAxis.TransformBy(secTfm);
				Vector3d yAxisFromSecTfm = Vector3d.YAxis.TransformBy(secTfm);
				Vector3d zAxisFromSecTfm = Vector3d.ZAxis.TransformBy(secTfm);
				// cs2Conv maps the section window's coordinate system (secTfm) onto the world axes
				// at the origin, so transformed points are expressed in window-local coordinates.
				Matrix3d cs2Conv = Matrix3d.AlignCoordinateSystem(
					Point3d.Origin.TransformBy(secTfm), xAxisFromSecTfm, yAxisFromSecTfm, zAxisFromSecTfm,
					Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
				xAxisFromTfm.TransformBy(cs2Conv);
				yAxisFromTfm.TransformBy(cs2Conv);
				zAxisFromTfm.TransformBy(cs2Conv);
				Point3d convP1 = p1.TransformBy(cs2Conv);
				Point3d convP2 = p2.TransformBy(cs2Conv);
				// проекция концов объекта на плоскость секционного окна
				convP2.Z = 0;
				convP1.Z = 0;
				// End points flattened onto the window plane are mapped to document coordinates,
				// and the clone is stretched between them.
				Point3d pxForStart = hostViewIns.ViewToDoc(convP1);
				Point3d pxForEnd = hostViewIns.ViewToDoc(convP2);
				clonedObj00.SetStartEnd(pxForStart, pxForEnd, true, true);
				double turnAng = 0;

				//поправки угла поворота в зависимости от направления проекции
				if (bHardNeed2ParallProj)
				{
					// A column seen along its axis: from Z, the turn is the angle between the
					// window's X and world X. Otherwise the angle drops by 90 degrees and wraps,
					// e.g. 0.5 - 1.571 = -1.071, then + 6.283 = 5.212.
					if (bIsColumn)
					{
						if (KmUtil.IsRoughParallelTo(projDir, Vector3d.ZAxis))
						{
							turnAng = Vector3d.XAxis.TransformBy(cs2Conv).GetAngleTo(Vector3d.XAxis);
						}
						else
						{
							dCorrRotAng -= Math.PI / 2;
							if (Util.FLT(dCorrRotAng, 0.0, KmUtil.dTol))
							{
								dCorrRotAng += 2 * Math.PI;
							}
						}
					}
				}
				else
				{
					// Looking along Y gives a turn of pi from the negative side and 0 from the
					// positive side, plus a quarter turn for non-columns. A beam seen along
					// (0,-1,0) gets pi + pi/2 = 4.712.
					if (KmUtil.IsRoughParallelTo(projDir, Vector3d.YAxis))
					{
						if (Util.FLT(projDir.Y, 0, KmUtil.dTol))
						{
							turnAng = Math.PI;
						}
						else
						{
							turnAng = 0;
						}
						if (!bIsColumn)
						{
							turnAng += Math.PI / 2;
						}

					}
					else
						if (KmUtil.IsRoughParallelTo(projDir, Vector3d.XAxis))
					{
						// Looking along X, the sign of projDir against the bar's local X chooses
						// -pi/2 or +pi/2.
						if (Util.FLT(projDir.DotProduct(xAxisFromTfm), 0, KmUtil.dTol))
						{
							turnAng = -Math.PI / 2;
						}
						else
						{
							turnAng = Math.PI / 2;
						}
					}
					else
						if (KmUtil.IsRoughParallelTo(projDir, Vector3d.ZAxis) && Util.FLT(projDir.Z, 0))
					{
						// Only a view along negative Z turns by pi; from positive Z the angle
						// stays 0.
						turnAng = Math.PI;
					}
				}
				// A negative turn is brought into range by adding a full turn before it joins the
				// correction angle.
				if (Util.FLT(turnAng, 0, KmUtil.dTol))
				{
					turnAng += 2 * Math.PI;
				}
				dCorrRotAng += turnAng;
				Util.RtoA(dCorrRotAng);
				// One full turn is subtracted at most, so the sum ends in [0, 2*pi) only when the
				// sum was below 4*pi.
				if (Util.FGE(dCorrRotAng, 2 * Math.PI, KmUtil.dTol))
				{
					dCorrRotAng -= 2 * Math.PI;
				}

				// For a section, a nonzero angle is mirrored (2*pi - a) when the bar's Z points
				// against the window's Z. It is then stored as the schematic turn and the view
				// side becomes Top.
				if (bHardNeed2ParallProj)
				{
					//ось объекта параллельна направлению проекции - схематичное сечение с поворотом
					if (!KmUtil.Equ(dCorrRotAng, 0) && Util.FLT(zAxisFromTfm.DotProduct(zAxisFromSecTfm), 0, KmUtil.dTol))
					{
						dCorrRotAng = 2 * Math.PI - dCorrRotAng;
					}
					clonedObj00.TryModify();
					if (!KmUtil.Equ(clonedObj00.m_rSchematicProfileTurnAngle, dCorrRotAng))
					{
						clonedObj00.m_rSchematicProfileTurnAngle = dCorrRotAng;
					}
					clonedObj00.ViewSide = McParametricObject.ViewType.Top;
				}
				else
					if (Util.FGE(dCorrRotAng, Math.PI / 4, KmUtil.dTol) && Util.FLE(dCorrRotAng, Math.PI * 3 / 4, KmUtil.dTol))
				{
					// Side views by angle: 45 to 135 degrees Left, 135 to 225 Back, 225 to 315
					// Right, else Front; the first matching range wins at the borders. The beam
					// above at 4.712 gets Right.
					clonedObj00.ViewSide = McParametricObject.ViewType.Left;
				}
				else
					if (Util.FGE(dCorrRotAng, Math.PI * 3 / 4, KmUtil.dTol) && Util.FLE(dCorrRotAng, Math.PI * 5 / 4, KmUtil.dTol))
				{
					clonedObj00.ViewSide = McParametricObject.ViewType.Back;
				}
				else
					if (Util.FGE(dCorrRotAng, Math.PI * 5 / 4, KmUtil.dTol) && Util.FLE(dCorrRotAng, Math.PI * 7 / 4, KmUtil.dTol))
				{
					clonedObj00.ViewSide = McParametricObject.ViewType.Right;
				}
				else
					if (Util.FLT(dCorrRotAng, Math.PI / 4, KmUtil.dTol) || Util.FGT(dCorrRotAng, Math.PI * 7 / 4, KmUtil.dTol))
				{
					clonedObj00.ViewSide = McParametricObject.ViewType.Front;
				}

				// The entity is updated so the new geometry and view side take effect.
				clonedObj00.DbEntity.Update();
				return clonedObj00;
			}
			else if ((clonedObjIns is KmPlateInstance) && (srcObjIns3D is KmPlateInstance))
			{
				//получение проекционного вектора в КСК творческого окна

				KmPlateInstance clonedObj00 = clonedObjIns as KmPlateInstance;
				KmPlateInstance srcObj = srcObjIns3D as KmPlateInstance;
				Matrix3d tfm;
				// The plate's ECS gives its length (X), width (Y) and thickness (Z) axes; p2, p3
				// and p4 are the origin moved along each axis by that dimension.
				srcObj.GetECS(out tfm);
				Vector3d axLen = Vector3d.XAxis.TransformBy(tfm);
				Vector3d axWid = Vector3d.YAxis.TransformBy(tfm);
				Vector3d axThick = Vector3d.ZAxis.TransformBy(tfm);
				Point3d p1 = Point3d.Origin.TransformBy(tfm);
				Point3d p2 = p1 + (axLen * srcObj.Length);
				Point3d p3 = p1 + (axWid * srcObj.Width);
				Point3d p4 = p1 + (axThick * srcObj.Thickness);
				Vector3d axLenSrc = Vector3d.XAxis.TransformBy(tfm);
				Vector3d axWidSrc = Vector3d.YAxis.TransformBy(tfm);
				Vector3d axThickSrc = Vector3d.ZAxis.TransformBy(tfm);
				//оси для секционного окна
				Vector3d axLenDst = Vector3d.XAxis.TransformBy(secTfm);
				Vector3d axWidDst = Vector3d.YAxis.TransformBy(secTfm);
				Vector3d axThickDst = Vector3d.ZAxis.TransformBy(secTfm);
				Matrix3d cs2Conv =
					Matrix3d.AlignCoordinateSystem(Point3d.Origin.TransformBy(secTfm), axLenDst, axWidDst, axThickDst,
					Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
				// Corners go into window-local coordinates. Only the origin and the width point
				// pass through ViewToDoc, so projVectW is in document space while projVectL and
				// projVectH stay window-local.
				Point3d convP1 = p1.TransformBy(cs2Conv);
				Point3d convP2 = p2.TransformBy(cs2Conv);
				Point3d convP3 = p3.TransformBy(cs2Conv);
				Point3d convP4 = p4.TransformBy(cs2Conv);
				Point3d pImgOrigin = hostViewIns.ViewToDoc(convP1);
				Point3d pImgW = hostViewIns.ViewToDoc(convP3);

				Vector3d projVectL = convP2 - convP1; projVectL = projVectL.GetNormal(KmUtil.Tol);
				Vector3d projVectW = pImgW - pImgOrigin; projVectW = projVectW.GetNormal(KmUtil.Tol);
				Vector3d projVectH = convP4 - convP1; projVectH = projVectH.GetNormal(KmUtil.Tol);
				double turnAng = 0;
				Matrix3d turnMat = Matrix3d.Identity;
				// The clone's transform is reset to the origin, and the whole placement is built
				// as one matrix that starts as a shift to the image origin.
				clonedObj00._InitTfmByPoint(Point3d.Origin);
				Matrix3d displAtSecWnd = Matrix3d.Displacement(pImgOrigin.GetAsVector());
				bool bParallForL = false;
				bool bParallForW = false;
				bool bParallForH = false;
				bool bUseContourCurved = clonedObj00.ContourType == KmPlate.ContourType.Curved;
				// Curved contours swap which source axes stand for W and H: thickness is tested as
				// width and width as thickness.
				if (bUseContourCurved)
				{
					bParallForL = KmUtil.IsRoughParallelTo(axLenSrc, projDir);
					bParallForW = KmUtil.IsRoughParallelTo(axThickSrc, projDir);
					bParallForH = KmUtil.IsRoughParallelTo(axWidSrc, projDir);

				}
				else
				{
					bParallForL = KmUtil.IsRoughParallelTo(axLenSrc, projDir);
					bParallForW = KmUtil.IsRoughParallelTo(axWidSrc, projDir);
					bParallForH = KmUtil.IsRoughParallelTo(axThickSrc, projDir);
				}
				KmPlate.OrientationType oType = KmPlate.OrientationType.Front;
				// Length along the view: Left. The turn is the angle from Y to the projected
				// width, negated when the width leans toward +X. If the projected thickness
				// opposes the rotated X, a flip about Y switches it to Right.
				if (bParallForL)
				{
					//значит длина соответствует проекционному вектору, остался выбор - влево/право
					oType = KmPlate.OrientationType.Left;
					turnAng = Vector3d.YAxis.GetAngleTo(projVectW);
					if (projVectW.DotProduct(Vector3d.XAxis) > 0)
					{
						turnAng *= -1;
					}
					Vector3d xLenActualZ = Vector3d.XAxis;
					xLenActualZ = xLenActualZ.RotateBy(turnAng, Vector3d.ZAxis);
					xLenActualZ = xLenActualZ.GetNormal();
					if (projVectH.DotProduct(xLenActualZ) < 0)
					{
						displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.YAxis, pImgOrigin));
						oType = KmPlate.OrientationType.Right;
					}
					turnMat = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
				}
				else
					if (bParallForW)
				{
					//ширина параллельна направлению проекции
					oType = KmPlate.OrientationType.Bottom;
					// Width along the view: Bottom, with the turn between the length axis and the
					// window's X measured about projDir. A width facing against projDir gives Top
					// and, for flat contours, a flip about X.
					turnAng = axLen.GetAngleTo(axLenDst, projDir);
					if (axWid.DotProduct(projDir) < 0)
					{
						turnMat = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
						if (!bUseContourCurved)
						{
							displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.XAxis, pImgOrigin));
						}
						oType = KmPlate.OrientationType.Top;
					}
					else
						if ((axWid.DotProduct(projDir) > 0) && (!bUseContourCurved))
					{
						turnMat = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
					}
					// For curved contours, a nonzero turn is applied; a flip about X is added when
					// the projected thickness opposes the source thickness.
					if (bUseContourCurved)
					{
						if (!KmUtil.Equ(turnAng, 0))
						{
							turnMat = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
						}
						if (Util.FLT(projVectH.DotProduct(axThickSrc), 0))
						{
							displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.XAxis, pImgOrigin));
						}
					}
				}
				else
					if (bParallForH)
				{
					// Thickness along the view: Front, with the same turn as the Left case. Flips
					// about Y are added when the projected H points to -Z and, for curved
					// contours, when the projected length opposes the source length; two such
					// flips cancel.
					oType = KmPlate.OrientationType.Front;
					turnAng = Vector3d.YAxis.GetAngleTo(projVectW);
					if (projVectW.DotProduct(Vector3d.XAxis) > 0)
					{
						turnAng *= -1;
					}
					if (projVectH.DotProduct(Vector3d.ZAxis) < 0)
					{
						displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.YAxis, pImgOrigin));
					}
					if (bUseContourCurved && Util.FLT(projVectL.DotProduct(axLenSrc), 0))
					{
						displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.YAxis, pImgOrigin));
					}
					turnMat = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
				}
				// When no axis is parallel to the view, the side stays Front and turnMat stays
				// identity, so the plate is only moved.
				clonedObj00.ViewSide = oType;
				// The turn is composed after the flips, and the combined matrix is applied to the
				// entity once.
				displAtSecWnd = displAtSecWnd.PreMultiplyBy(turnMat);
				clonedObj00.DbEntity.Transform(displAtSecWnd);
				clonedObj00.DbEntity.Update();
				return clonedObj00;
			}
			else if ((clonedObjIns is KmBoltedConnectionInstance) && (srcObjIns3D is KmBoltedConnectionInstance))
			{
				//получение проекционного вектора в КСК творческого окна

				KmBoltedConnectionInstance clonedObj00 = clonedObjIns as KmBoltedConnectionInstance;
				KmBoltedConnectionInstance srcObj = srcObjIns3D as KmBoltedConnectionInstance;
				Matrix3d tfm;
				// The ECS is split into origin, in-plane axes and plane normal; the normal is what
				// is compared with the projection direction.
				srcObj.GetECS(out tfm);
				Point3d originPlane = new Point3d();
				Vector3d xPlane = new Vector3d();
				Vector3d yPlane = new Vector3d();
				Vector3d normPlane = new Vector3d();
				tfm.GetCoordinateSystem(ref originPlane, ref xPlane, ref yPlane, ref normPlane);
				Vector3d axLenPlaneComp = normPlane;
				axLenPlaneComp = axLenPlaneComp.GetNormal(KmUtil.Tol);

				//оси для секционного окна
				Vector3d axLenDst = Vector3d.XAxis.TransformBy(secTfm);
				Vector3d axWidDst = Vector3d.YAxis.TransformBy(secTfm);
				Vector3d axThickDst = Vector3d.ZAxis.TransformBy(secTfm);

				Matrix3d cs2Conv =
					Matrix3d.AlignCoordinateSystem(Point3d.Origin.TransformBy(secTfm), axLenDst, axWidDst, axThickDst,
					Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
				// Only the connection's origin is flattened onto the window plane and mapped to
				// the document.
				Point3d convP1 = originPlane.TransformBy(cs2Conv);
				convP1.Z = 0;
				Point3d pImgOrigin = hostViewIns.ViewToDoc(convP1);
				Matrix3d displAtSecWnd = Matrix3d.Displacement(pImgOrigin.GetAsVector());

				// The main bolt row direction defaults to Y and is taken from Direction2 when
				// IppDef is rectangular array data.
				Vector3d axBoltMainArray = Vector3d.YAxis;
				KmBoltedConnectionInstance.RectArrIppData bracData = srcObj.IppDef as KmBoltedConnectionInstance.RectArrIppData;
				if (bracData != null)
				{
					axBoltMainArray = bracData.Direction2;
				}

				// Default turn: the negative angle from the plane normal to the window's Y,
				// measured about the window's Z.
				double turnAng = -normPlane.GetAngleTo(axWidDst, axThickDst);
				McParametricObject.ViewType viewSide = McParametricObject.ViewType.Top;
				// Looking along the normal: no turn, and the connection's plane axes are realigned
				// to the window axes before the shift. The side is Top when projDir opposes the
				// normal and Bottom otherwise.
				if (KmUtil.IsRoughParallelTo(projDir, axLenPlaneComp))
				{
					//направление проекции параллельно нормали плоскости соединения
					turnAng = 0;
					displAtSecWnd = Matrix3d.RecalcCoordinateSystem(Point3d.Origin, xPlane, yPlane, normPlane,
						Point3d.Origin, axLenDst, axWidDst, axThickDst).PreMultiplyBy(displAtSecWnd);
					if (Util.FLT(projDir.DotProduct(axLenPlaneComp), 0))
					{
						viewSide = McParametricObject.ViewType.Top;
					}
					else
					{
						viewSide = McParametricObject.ViewType.Bottom;
					}
				}
				else
				{
					// Edge-on views are flipped about X. Looking along the bolt row mapped to
					// world gives Right, with a further flip about Y when projDir opposes it;
					// otherwise Front.
					displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.XAxis, pImgOrigin));
					Vector3d axBoltMainArrayScr = axBoltMainArray.TransformBy(tfm);

					if (KmUtil.IsRoughParallelTo(projDir, axBoltMainArrayScr))
					{
						viewSide = McParametricObject.ViewType.Right;
						if (Util.FLT(projDir.DotProduct(axBoltMainArrayScr), 0))
						{
							displAtSecWnd = displAtSecWnd.PreMultiplyBy(Matrix3d.Rotation(Math.PI, Vector3d.YAxis, pImgOrigin));
						}
					}
					else
					{
						viewSide = McParametricObject.ViewType.Front;
					}
				}
				// Only angles of a full turn or more are reduced; negative turns are used as they
				// are.
				if (Util.FGE(turnAng, 2 * Math.PI, KmUtil.dTol))
				{
					turnAng -= 2 * Math.PI;
				}
				clonedObj00.SetViewSide(viewSide);
				Matrix3d turnPlMatr = Matrix3d.Rotation(turnAng, Vector3d.ZAxis, pImgOrigin);
				displAtSecWnd = displAtSecWnd.PreMultiplyBy(turnPlMatr);
				clonedObj00.DbEntity.Transform(displAtSecWnd);
				clonedObj00.DbEntity.Update();
				return clonedObj00;

			}
			return clonedObjIns;
		}
		/// <summary>
		/// Метод, создающий на основании существующего объекта его двухмерный клон, расположенный в секционном окне
		/// </summary>
		/// <param name="objIns3D"></param>
		/// <param name="projDir"></param>
		/// <param name="hostViewIns"></param>
		/// <returns></returns>
		public static IKmGenericObjInst Get2DClone(this IKmGenericObjInst objIns3D, Vector3d projDir, KmViewInstance hostViewIns)
		{
			//создадим клон, перенесем в секционное окно
			IKmGenericObjInst ins = (objIns3D.GetDbEntity().Clone(false).Entity) as IKmGenericObjInst;
			// The clone is converted to 2D before being added to the view's document, unless it
			// already has a document ID.
			ins.Make2D();
			//если клон еще не в документе - добавить его
			if ((ins.GetDbEntity().DocumentID.IsNull) &&
				(!hostViewIns.DbEntity.Document.AddObject(ins.GetDbEntity())))
			{
				return null;
			}
			ins.GetDbEntity().Update();
			Matrix3d viewTfmToDoc = Matrix3d.Identity;
			// The view's copy handler may refuse; the clone then stays in the document but null is
			// returned.
			if (!hostViewIns.OnCopyKmGenericObjectInstance(objIns3D, ins, ref viewTfmToDoc, 1, true))
			{
				return null;
			}
			ins.ChangeView(hostViewIns);
			// Plates read their layer from a different McParamManager key than all other kinds.
			int cfgLayerColorKey = 33001;
			if (ins is KmPlateInstance)
			{
				cfgLayerColorKey = 33004;
			}
			ins.GetDbEntity().Layer = McParamManager.GetStringParam(cfgLayerColorKey);
			if (ins is KmObjectInstance)
			{
				KmObjectInstance ko3 = (ins as KmObjectInstance);
				// 2D copies are kept out of the specification. Bars also swap their standard item
				// for the 2D variant of the same standard part and turn on "useSyncLength".
				ko3.TryModify();
				if (ko3.IncludeInSpecification)
				{
					ko3.SetIncludeInSpecification(false);
				}
				McParametricObject parObj = McParametricDetailedCache.Get(McParametricObjectRef.Make2dFrom(ko3.m_stdItem.StdPartRef), true);
				ko3.SetContainedStdItem(parObj);
				object valToSet = true;
				object prevVal = null;
				ko3.SetPropertyValue("useSyncLength", valToSet, ref prevVal);
				ko3.DbEntity.Update();
			}
			else
			if (ins is KmPlateInstance)
			{
				KmPlateInstance plateIns = (ins as KmPlateInstance);
				if (plateIns.IncludeInSpecification)
				{
					plateIns.SetIncludeInSpecification(false);
				}
				plateIns.DbEntity.Update();
			}
			else
			if (ins is KmBoltedConnectionInstance)
			{
				KmBoltedConnectionInstance boltedConInst = (ins as KmBoltedConnectionInstance);
				if (boltedConInst.IncludeInSpecification)
				{
					boltedConInst.SetIncludeInSpecification(false);

				}
				boltedConInst.DbEntity.Update();
			}
			Matrix3d secTfm;
			// projDir is overwritten here from the view's own ViewDir, so CloneSetup orients the
			// clone from the view, not from the argument passed in.
			hostViewIns.Get3dViewCubeDir4SimpleProj(out projDir, out secTfm, hostViewIns.ViewDir);
			return CloneSetup(objIns3D, ins, projDir, secTfm);
		}
		/// <summary>
		/// Получить геометрию объекта (как список геометрий). Для трехмерного тела берется его образ
		/// </summary>
		/// <param name="kmObjInst"></param>
		/// <param name="bIn_lcs"></param>
		/// <returns></returns>
		public static List<EntityGeometry> GetKmObjectGeoms(this IKmGenericObjInst kmObjInst, bool bIn_lcs = false)
		{
			// An instance without a DB entity yields an empty list.
			if (kmObjInst.GetDbEntity() == null)
			{
				return new List<EntityGeometry>();
			}

			// Exploded entity geometry is the default; 3D instances with a solid body replace it
			// with the body's FE preview images.
			List<EntityGeometry> lEntGeoms = kmObjInst.GetDbEntity().Explode();
			IKmObjectWithSolidBody objWSB = kmObjInst as IKmObjectWithSolidBody;
			if (objWSB != null && kmObjInst.Is3d)
			{
				SolidBody sb = objWSB.GetSolidBody(false);
				if (sb != null)
				{
					McCxImage srcImg = sb.GetModelPreview(SolidBody.PreviewType.FE, -1d);
					if (srcImg == null)
					{
						// With no preview image the exploded geometry is returned at once, and
						// bIn_lcs is not applied on this path.
						return lEntGeoms;
					}
					lEntGeoms = new List<EntityGeometry>();
					foreach (Image3d img in srcImg.Get3dImages())
					{
						lEntGeoms.Add(new EntityGeometry(img));
					}
				}
			}
			if (bIn_lcs)
			{
				kmObjInst.GetDbEntity().Entity.GetECS(out Matrix3d m);
				// The inverse of the entity's ECS moves each geometry from world into the entity's
				// local coordinates.
				Matrix3d mtx = m.Inverse();
				foreach (EntityGeometry img in lEntGeoms)
				{
					img.TransformBy(mtx);
				}
			}
			return lEntGeoms;
		}
	}
}
