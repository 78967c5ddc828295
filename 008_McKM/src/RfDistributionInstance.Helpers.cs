/*
 * Replicates a source bar or geometry along a trajectory and keeps the result in step with its
 * host view, projection and saved state. The distribution's ECS maps each trajectory matrix onto
 * copies of the source bar's axis or of the whole bar. Predicates on the source object (linear,
 * sectional, perpendicular to the trajectory) decide whether a dashed trajectory entity is drawn.
 * Each rebuild stores that entity's id, and later updates reuse the id. Dependent-object updates
 * run in a fixed order: trajectory, marks, ranges, then range dimensions. The I/O methods restore
 * the same fields from keyed info or from a versioned stream.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace McKM
{
	public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
	{
		#region Auxiliary properties & methods

		/// <summary>
		/// Returns false only for a null view. When the view changes, the source bar is moved to it
		/// and 256u is added to the view's change flags. Every range gets ChangeHostView even when
		/// the view is unchanged, and then old and new are the same.
		/// </summary>
		internal bool SetHostView(KmViewInstance viewInst)
		{
			if (viewInst == null)
				return false;

			var oldViewInst = HostViewInst;
			if (oldViewInst != viewInst)
			{
				SourceRfBar?.SetHostView(viewInst);
				viewInst.DbEntity.AddChangesFlags(256u);
			}

			foreach (var range in Ranges)
			{
				range.ChangeHostView(oldViewInst, viewInst);
			}

			return true;
		}

		/// <summary>
		/// Rejects an unchanged value and the Section and Back views before TryModify, so no
		/// modification is opened for them. Mark note segments are reset before the projection
		/// changes. The stale cache flag and GeometryChanged then make the geometry rebuild later.
		/// </summary>
		public bool SetProjection(RfProjectionView projection)
		{
			if (projection == m_projection)
				return false;

			if (projection == RfProjectionView.Section ||
					projection == RfProjectionView.Back)
				return false;

			if (!TryModify())
				return false;

			ResetMarkNoteSegments();

			m_projection = projection;

			GeomCacheIsOld = true;
			m_StateFlags |= RfStateFlags.GeometryChanged;

			return true;
		}

		/// <summary>
		/// Skipped for an object with a null ID, during a project property sync and in in-place
		/// mode, so the meta bar only syncs a stored, standalone distribution.
		/// </summary>
		private void SyncGeometry()
		{
			if (ID.IsNull)
				return;

			if (KmProjAdapter.IsSyncPropsNow)
				return;

			if (InPlaceMode)
				return;

			// К конкретному RfDistributionInstance программно прикреплен дочерний RfMetaBar
			// это происходит при динамическом выполнении RfDistribute
			var distrMeta = this.GetRfMetaObj() as RfMetaBar;
			if (distrMeta != null && distrMeta.SyncDistrib)
			{
				distrMeta.SyncWithObject(this);
			}
		}

		/// <summary>
		/// Возвращает семейство осей будущих объектов размножения
		/// Все оси в ECS размножения
		/// </summary>
		public List<Polyline3d> ExplodeToRfBarsAxis()
		{
			// Returns an empty list when there is no source bar. Otherwise there is one polyline
			// per trajectory matrix, and a clone that is not a Polyline3d is skipped.
			var outSegments = new List<Polyline3d>();

			var rfBar = SourceRfBar;
			if (rfBar == null)
				return outSegments;

			// Whether the presentation is FiniteBars is passed on to choose the matrices.
			bool limit = (m_presentationMode == RfPresentationMode.FiniteBars);
			var trajMatrs = GetTrajectoryDistributionMatrices(limit);

			GetECS(out var myEcs);
			var invEcs = myEcs.Inverse();

			var baseShape = rfBar.GetBaseShapeECSPolyline();
			for (int i = 0; i < trajMatrs.Count; i++)
			{
				// Builds myEcs·M·invEcs: a world point is taken into the ECS, moved by the
				// trajectory matrix and returned to world. That is why the ECS-based base shape
				// lands along the trajectory.
				var tfm = invEcs.PreMultiplyBy(trajMatrs[i]).PreMultiplyBy(myEcs);
				var copiedShape = baseShape.Clone() as Polyline3d;
				if (copiedShape != null)
				{
					copiedShape.TransformBy(tfm);
					outSegments.Add(copiedShape);
				}
			}

			return outSegments;
		}

		/// <summary>
		/// Builds free bar copies with the same per-matrix transform as ExplodeToRfBarsAxis. This
		/// method adds none of them to a document.
		/// </summary>
		public ICollection<RfBarInstance> ExplodeToRfBars()
		{
			var rfBar = SourceRfBar;
			var result = new List<RfBarInstance>();
			if (rfBar == null)
				return result;

			bool limit = (m_presentationMode == RfPresentationMode.FiniteBars);
			var trajMatrs = GetTrajectoryDistributionMatrices(limit);

			GetECS(out var myEcs);
			var invEcs = myEcs.Inverse();

			for (int i = 0; i < trajMatrs.Count; i++)
			{
				var tfm = invEcs.PreMultiplyBy(trajMatrs[i]).PreMultiplyBy(myEcs);
				var copiedEnt = rfBar.DbEntity.Clone(false);
				if (copiedEnt != null)
				{
					// Copies are forced visible whatever the source bar's visibility is.
					copiedEnt.Visibility = 1.0;
					var copiedRfBar = copiedEnt.Entity.Cast<RfBarInstance>();
					copiedRfBar.OnTransform(tfm);
					result.Add(copiedRfBar);
				}
			}

			return result;
		}

		/// <summary>
		/// Accepts only objects of this entity's document. Geometry is accepted when it is
		/// non-null, and a bar only when SetParentObjectId(ID) succeeds. So the check also
		/// re-parents an accepted bar as a side effect.
		/// </summary>
		private bool IsAcceptableObject(McObjectId id)
		{
			if (id.IsNull)
				return false;

			var ent = id.GetObjectOfType<McDbEntity>();
			if (ent == null || ent.DocumentID != DbEntity.DocumentID)
				return false;

			if (id.IdentifiesObjectOfType<DbGeometry>())
			{
				var geomObj = id.GetObjectOfType<DbGeometry>();
				if (!geomObj.Geometry.IsNull())
					return true;
			}
			else if (id.IdentifiesObjectOfType<RfBarInstance>())
			{
				var rfBar = id.GetObjectOfType<RfBarInstance>();
				if (rfBar.SetParentObjectId(ID))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Needs a straight trajectory. A sectional source bar (any projection other than None)
		/// counts as perpendicular at once. Otherwise the linear source direction is taken into the
		/// ECS and tested against the trajectory with KmUtil.Tol.
		/// </summary>
		public bool IsTrajectoryLinearAndPerpendicular()
		{
			var distrLinear = m_distributionTrajectoryGeom.LineSeg;
			if (distrLinear == null)
				return false;

			var rfBar = SourceRfBar;
			if (rfBar != null && rfBar.Projection != RfProjectionView.None)
				return true;

			if (!ContainsLinearObject(out var objLinear))
				return false;

			GetInversedECS(out var invEcs);
			var objLineLocal = objLinear.Direction.TransformBy(invEcs);

			return distrLinear.Direction.IsPerpendicularTo(objLineLocal, KmUtil.Tol);
		}

		/// <summary>
		/// True only for a sectional source bar whose snap parameter is set.
		/// </summary>
		public bool ContainsSnapSection()
		{
			var rfBar = SourceRfBar;
			if (rfBar == null)
				return false;
			if (!rfBar.IsSection)
				return false;
			if (rfBar.SnapParameter.IsNull)
				return false;

			return true;
		}

		/// <summary>
		/// Exists 3D simple source object with linear axis
		/// </summary>
		private bool ContainsLinearObject()
		{
			return ContainsLinearObject(out var line);
		}

		/// <summary>
		/// Sectional projection and Sources object is Line-Horizontal
		/// </summary>
		public bool IsSectionProjection()
		{
			if (Projection == RfProjectionView.None)
				return false;

			if (!ContainsLinearObject(out var line))
				return false;

			var objLine = line.Direction;
			// ECS normals per view: Above is −Y, Below is +Y, Left is +X, Right is −X. Any other
			// view is rejected by the default branch.
			var projNormal = Vector3d.Identity;

			switch (Projection)
			{
				case RfProjectionView.Above:
					projNormal = -Vector3d.YAxis;
					break;

				case RfProjectionView.Below:
					projNormal = Vector3d.YAxis;
					break;

				case RfProjectionView.Left:
					projNormal = Vector3d.XAxis;
					break;

				case RfProjectionView.Right:
					projNormal = -Vector3d.XAxis;
					break;

				default:
					return false;
			}

			if (objLine.IsParallelTo(projNormal, KmUtil.Tol))
				return true;

			return false;
		}

		/// <summary>
		/// A geometry source yields its line segment directly or a polyline to test. A bar source
		/// yields its result-shape ECS polyline, and any projected (sectional) bar is rejected. A
		/// straight polyline becomes a segment from its first to its last point, so interior
		/// collinear vertices are dropped.
		/// </summary>
		private bool ContainsLinearObject(out LineSeg3d lineSeg)
		{
			lineSeg = null;
			if (m_sourceObjId.IsNull)
				return false;

			var entId = m_sourceObjId;
			Polyline3d poly = null;

			if (entId.IdentifiesObjectOfType<DbGeometry>())
			{
				var dbGeom = entId.GetObjectOfType<DbGeometry>();
				if (dbGeom.Geometry.LineSeg != null)
				{
					lineSeg = dbGeom.Geometry.LineSeg;
				}
				else if (dbGeom.Geometry.Polyline != null)
				{
					poly = dbGeom.Geometry.Polyline;
				}
			}

			else if (entId.IdentifiesObjectOfType<RfBarInstance>())
			{
				var rfBar = entId.GetObjectOfType<RfBarInstance>();
				poly = rfBar.GetResultShapeECSPolyline();

				// NOT sectional!
				if (rfBar.Projection != RfProjectionView.None)
				{
					return false;
				}
			}

			if (lineSeg != null)
				return true;

			if (poly != null && poly.IsLinear(out var segLine, KmUtil.Tol))
			{
				lineSeg = new LineSeg3d(poly.Points.FirstPoint, poly.Points.LastPoint);
				return true;
			}

			return false;
		}

		private bool ContainsLinearBaseRfBar()
		{
			return ContainsLinearBaseRfBar(out var line);
		}

		/// <summary>
		/// Unlike ContainsLinearObject, only a bar source is considered, and the test uses its base
		/// shape rather than its result shape.
		/// </summary>
		private bool ContainsLinearBaseRfBar(out LineSeg3d lineSeg)
		{
			lineSeg = null;
			var entId = m_sourceObjId;
			if (!entId.IdentifiesObjectOfType<RfBarInstance>())
				return false;

			var rfBar = entId.GetObjectOfType<RfBarInstance>();
			// NOT sectional!
			if (rfBar.Projection != RfProjectionView.None)
				return false;

			var poly = rfBar.GetBaseShapeECSPolyline();

			if (poly != null && poly.IsLinear(out var segLine, KmUtil.Tol))
			{
				lineSeg = new LineSeg3d(poly.Points.FirstPoint, poly.Points.LastPoint);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Example: two ranges of length 1000 and 500, with margin 100 on the second, additional
		/// step −50, start offset 20 and end offset 30. This gives 1600 + 50 + 20 + 30 = 1700. Only
		/// the step is taken as an absolute value; the offsets add with their signs.
		/// </summary>
		public double GetFullDistributionLength()
		{
			return GetDiapasonsLength() +
					Math.Abs(m_rAdditionalStep) + m_rStartOffset + m_rEndOffset;
		}

		public double GetDiapasonsLength()
		{
			double diapasonsLen = 0.0;
			for (int i = 0; i < m_listRanges.Count; i++)
			{
				var range = m_listRanges[i];
				// The first range's margin is never counted. Margins that are zero within
				// tolerance are skipped.
				if (i != 0 && !Util.FEQ(range.Margin, 0.0))
				{
					diapasonsLen += range.Margin;
				}

				diapasonsLen += range.Length;
			}

			return diapasonsLen;
		}

		/// <summary>
		/// Большой лимит-брус для всех объектов в предмете
		/// </summary>
		private BoundBlock GetSourceObjectsLocalBoundBlock()
		{
			// A default BoundBlock is returned when no source geometries are cached.
			if (m_listSourceObjectGeometries.Count == 0)
				return new BoundBlock();

			var bbs = new List<BoundBlock>();
			foreach (var item in m_listSourceObjectGeometries)
			{
				bbs.Add(item.OrthoBndBlock);
			}
			var totalBlock = BoundBlock.Merge(bbs.ToArray(), true);

			return totalBlock;
		}

		/// <summary>
		/// Лимит-брус исходного RfBarInstance с линейной базовой полилинией,
		/// построенный в СК, повернутой вдоль направления базовой полилинии
		/// </summary>
		private bool GetBoundBlockFromLinearBar(out BoundBlock bb)
		{
			// Leaves bb null and returns false unless the source bar exists, is not projected and
			// has a straight base polyline.
			bb = null;

			var rfBar = SourceRfBar;
			if (rfBar == null)
				return false;

			if (rfBar.Projection != RfProjectionView.None)
				return false;

			if (!ContainsLinearBaseRfBar(out var baseLine))
				return false;

			// выровнять исходную геометрию под базис СК баробъекта

			GetECS(out var barEcs);
			var origBar = Point3d.Origin.TransformBy(barEcs);
			var xAxis = Vector3d.XAxis.TransformBy(barEcs);
			var yAxis = Vector3d.YAxis.TransformBy(barEcs);
			var barDir = baseLine.Direction;

			// если направление объекта (для бара оно равно направлению полилинии) инвертировано, то чтобы правильно задать поворот, сделаем направление линии нормальным
			var inverted = Math.Sign(xAxis.DotProduct(barDir));
			barDir *= inverted;

			var normal = barDir.CrossProduct(yAxis).GetNormal();
			var angle = xAxis.GetAngleTo(barDir, normal);

			// матрица rfBarECS - Local
			var rot_BarLocal = Matrix3d.Rotation(-angle, Vector3d.ZAxis, Point3d.Origin);

			// матрица Local - rfBarECS
			var rot_LocalBar = barEcs.Inverse();

			// Each exploded piece is taken from world into the ECS and rotated by −angle, so the
			// bar lies along local X and the merged axis-aligned box fits it closely. The box is
			// then rotated back by +angle, so it stays in ECS coordinates, not world.
			List<BoundBlock> bbs = new List<BoundBlock>();
			var geoms = rfBar.DbEntity.Explode();
			foreach (var geom in geoms)
			{
				geom.TransformBy(rot_LocalBar);
				geom.TransformBy(rot_BarLocal);

				bbs.Add(geom.OrthoBndBlock);
			}

			bb = BoundBlock.Merge(bbs.ToArray(), true);
			rot_LocalBar = Matrix3d.Rotation(angle, Vector3d.ZAxis, Point3d.Origin);
			bb.TransformBy(rot_LocalBar);

			return true;
		}

		private BoundBlock GetSourceObjectBoundBlock()
		{
			var dbItem = SourceDbEntity;
			if (dbItem == null)
				return new BoundBlock();
			// Returns an empty block when there is no source entity; otherwise the bounding box is
			// made orthogonal.
			return dbItem.BoundingBox.GetOrthogonal();
		}

		/// <summary>
		/// Stores the count on the parent of this entity's project node under "rfObjsCount". It
		/// fails without a node or a parent.
		/// </summary>
		private bool SetProjectCount(int count)
		{
			if (DbEntity.ProjectNode == null)
				return false;
			if (DbEntity.ProjectNode.Parent == null)
				return false;

			DbEntity.ProjectNode.Parent.ObjectProperties["rfObjsCount"] = count;
			return true;
		}

		#endregion Auxiliary properties & methods

		#region IRfDependedObjectsUpdater members

		/// <summary>
		/// Обновление размеров и вспомогательной геометрии
		/// </summary>
		public bool UpdateAllDependedObjects()
		{
			// Each step runs because bool |= always evaluates its right side. The result is true
			// if any step reports a change.
			bool bResSum = false;

			bResSum |= UpdateVisibleTrajectoryGeometry();

			bool bCanRecreateMarks = false;
			// bCanRecreateMarks ends true only if every range lacks a mark note. With no ranges it
			// stays false and SetMarkFlags is not called.
			foreach (var range in m_listRanges)
			{
				bCanRecreateMarks = range.MarkNoteID.IsNull;
				if (!bCanRecreateMarks)
					break;
			}
			if (bCanRecreateMarks)
				bResSum |= SetMarkFlags(RfDistributionMarkFlags.None);

			foreach (var range in m_listRanges)
			{
				bResSum |= range.UpdateAllDependedObjects();
			}

			bResSum |= UpdateRangesDimensions();

			return bResSum;
		}

		/// <summary>
		/// Every range is updated with the same set; the result is true if any of them changed.
		/// </summary>
		public bool UpdateDependedObjects(HashSet<McObjectId> objsSet)
		{
			bool result = false;
			foreach (var range in m_listRanges)
			{
				result |= range.UpdateDependedObjects(objsSet);
			}

			return result;
		}

		#endregion IRfDependedObjectsUpdater members

		#region Update trajectory

		/// <summary>
		/// Erases any previous trajectory entity first, so at most one exists per distribution. The
		/// new one is made only in SourceObject mode inside a document. It is skipped for a
		/// perpendicular straight trajectory with perpendicular rotation and for a bar with a snap
		/// parameter.
		/// </summary>
		private void RebuildVisibleTrajectoryGeometry()
		{
			if (ID.IsNull)
				return;

			// удалить визуальную траекторию
			if (m_distributionTrajectoryGeomId != McObjectId.Null)
			{
				McObjectManager.Erase(m_distributionTrajectoryGeomId);
				m_distributionTrajectoryGeomId = McObjectId.Null;
			}

			if (m_presentationMode != RfPresentationMode.SourceObject ||
					DbEntity.DocumentID.IsNull)
				return;

			// Для объектов, непосредственно привязанных к линии, разворачиваемой в векторы - полигоны не нужны
			if (IsTrajectoryLinearAndPerpendicular() && m_bRotatePerpendicularly)
				return;

			var rfBar = SourceRfBar;
			if (rfBar != null)
			{
				if (!rfBar.SnapParameter.IsNull)
					return;
			}

			var visGeom = new DbGeometry();
			visGeom.Geometry = m_distributionTrajectoryGeom;
			GetECS(out var myEcs);
			// The trajectory is kept in ECS coordinates, so the visible copy is moved into world
			// space.
			visGeom.DbEntity.Transform(myEcs);

			// визуальная видимая траектория рисуется пунктиром
			visGeom.DbEntity.LineType = 6;

			DbEntity.Document.AddObject(visGeom.DbEntity);
			// The reactor ties the new entity to this distribution. The stored id is what
			// UpdateVisibleTrajectoryGeometry and the next rebuild use.
			visGeom.DbEntity.AddReactor(this.ID, true);
			m_distributionTrajectoryGeomId = visGeom.ID;
		}

		/// <summary>
		/// Returns false when no visible trajectory exists or when it already matches the
		/// ECS-transformed trajectory within tolerance. Otherwise it replaces the geometry and
		/// reports whether the entity became modified.
		/// </summary>
		private bool UpdateVisibleTrajectoryGeometry()
		{
			if (ID.IsNull)
				return false;

			var visGeom = m_distributionTrajectoryGeomId.GetObjectOfType<DbGeometry>();
			if (visGeom == null)
				return false;

			GetECS(out var myEcs);

			var trajGeom = new EntityGeometry(m_distributionTrajectoryGeom);
			trajGeom.TransformBy(myEcs);
			if (visGeom.Geometry.IsEqualTo(trajGeom, KmUtil.Tol, true))
				return false;

			visGeom.Geometry = trajGeom;
			return visGeom.DbEntity.IsModified;
		}

		/// <summary>
		/// Runs only with dimensions shown and a straight trajectory.
		/// </summary>
		private bool UpdateRangesDimensions()
		{
			if (!m_bShowDimensions)
				return false;

			if (m_distributionTrajectoryGeom.LineSeg == null)
				return false;

			var sourceObjBBlock = GetSourceObjectsLocalBoundBlock();

			// выравнивание начала СК(новой, совместимой для всего раcпределения)
			// по левому краю предмета, прижав его к ГГ продольной размерной линии
			var zeroPoint = sourceObjBBlock.Center -
					Vector3d.XAxis * 0.5 * sourceObjBBlock.SizeByX;

			// дополнительный сдвиг по вертикали
			// сдвиг не вертикальный - вдоль локальной ОХ(горизонтали) размерных линий
			if (Util.FLT(this.m_rVerticalDisplacement, 0.0))
			{
				zeroPoint += Vector3d.XAxis * this.m_rVerticalDisplacement;
			}

			GetECS(out var p);
			bool ret = false;
			foreach (var range in m_listRanges)
			{
				// Every range gets the same origin and ECS.
				ret |= range.UpdateDimensions(zeroPoint, p);
			}
			return ret;
		}

		#endregion Update trajectory

		#region Project node

		/// <summary>
		/// Without bForce an existing node blocks the call. With bForce the existing node is erased
		/// first. This entity is then placed in the group that holds the source bar's node, at a
		/// free index taken from that group's parent.
		/// </summary>
		public bool AttachObjectNodeToSourceBarInsertion(bool bForce)
		{
			if (!bForce)
			{
				if (DbEntity.ProjectNode != null)
					return false;
			}
			else if (DbEntity.ProjectNode != null)
			{
				McObjNode projNode = DbEntity.ProjectNode;
				projNode.Erase(false);
			}

			var rfBar = SourceRfBar;
			// для созданий размножения не из рамки ближайший посторонний бар может отсутствовать
			if (rfBar == null)
			{
				return false;
			}

			var dbg = rfBar.DbEntity.ProjectNode;
			if (dbg == null || dbg.Parent == null)
			{
				return false;
			}

			bool bSuccess = false;
			try
			{
				var group = dbg.Parent;
				var freeIndex = KmGroup.GetFreeIndexForObjectNode(group.Parent);
				bSuccess = group.SetObject(DbEntity, freeIndex);
			}
			catch (Exception)
			{
			}

			if (!bSuccess)
			{
				KmUtil.DbgErrMsg("Project node for distribution not created");
			}
			else
				m__bNeedCreateObjectNode = false;
			return bSuccess;
		}

		#endregion Project node

		#region I/O

		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			if (info == null)
				return hresult.e_InvalidArg;

			// Version 2.1 is written. OnMcDeserialization accepts only major 2 and reads "revTraj"
			// and the contours only when minor is above 0.
			info.Add("Major", 2);
			info.Add("Minor", 1);

			info.Add("state", (uint)m_StateFlags);
			info.Add("mark", (uint)m_markFlags);
			info.Add("tfm", m_tfm);
			info.Add("noteType", m_markNoteType);
			info.Add("presMode", (int)m_presentationMode);

			// Both ids are switched to hard references on the fields themselves before they are
			// added.
			m_sourceObjId.IsHardRef = true;
			info.Add("srcObjtId", m_sourceObjId);
			info.Add("bGeomOld", m_bGeomCacheIsOld);

			// Lists are written as a count key followed by keys indexed from 0, which is the
			// layout the reader walks.
			info.Add("srcGeomCount", m_listSourceObjectGeometries.Count);
			for (int i = 0; i < m_listSourceObjectGeometries.Count; i++)
			{
				info.Add("srcGeom_" + i, m_listSourceObjectGeometries[i]);
			}

			info.Add("trajGeom", m_distributionTrajectoryGeom);

			m_distributionTrajectoryGeomId.IsHardRef = true;
			info.Add("trajGeomId", m_distributionTrajectoryGeomId);
			info.Add("bRotPerp", m_bRotatePerpendicularly);

			info.Add("rAddStep", m_rAdditionalStep);
			info.Add("rEndOffs", m_rEndOffset);
			info.Add("rStartOffs", m_rStartOffset);

			info.Add("rVertDispl", m_rVerticalDisplacement);
			info.Add("bSchemBords", m_bShowSchematicBorders);
			info.Add("bShowDims", m_bShowDimensions);

			info.Add("rangesCount", m_listRanges.Count);
			for (int i = 0; i < m_listRanges.Count; i++)
			{
				info.Add("range_" + i, m_listRanges[i]);
			}

			info.Add("revTraj", m_bReverseTrajectory);

			info.Add("srcContsCount", m_listSourceObjectsContours.Count);
			for (int i = 0; i < m_listSourceObjectsContours.Count; i++)
			{
				info.Add("srcCont_" + i, m_listSourceObjectsContours[i]);
			}

			return hresult.s_Ok;
		}

		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			// Any missing key aborts with e_Fail. Fields already read keep their new values.
			if (info == null)
				return hresult.e_Fail;

			if (!info.GetValue("Major", out int major))
				return hresult.e_Fail;
			if (!info.GetValue("Minor", out int minor))
				return hresult.e_Fail;

			if (major != 2)
			{
				Debug.Assert(false, "Error: unsupported version");
				return hresult.e_Fail;
			}

			if (!info.GetValue("state", out uint uint_state))
				return hresult.e_Fail;
			m_StateFlags = (RfStateFlags)uint_state;

			if (!info.GetValue("mark", out uint uint_markFlags))
				return hresult.e_Fail;
			m_markFlags = (RfDistributionMarkFlags)uint_markFlags;

			if (!info.GetValue("tfm", out m_tfm))
				return hresult.e_Fail;

			if (!info.GetValue("noteType", out int type))
				return hresult.e_Fail;
			m_markNoteType = (RfDistributionMarkType)type;

			if (!info.GetValue("srcObjtId", out m_sourceObjId))
				return hresult.e_Fail;
			if (!info.GetValue("bGeomOld", out m_bGeomCacheIsOld))
				return hresult.e_Fail;

			if (!info.GetValue("srcGeomCount", out int valueCount))
				return hresult.e_Fail;
			// Lists are cleared just before refilling, so a failed element leaves a partial list.
			m_listSourceObjectGeometries.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				var eg = new EntityGeometry();
				if (!info.GetObject("srcGeom_" + i, eg))
					return hresult.e_Fail;

				m_listSourceObjectGeometries.Add(eg);
			}

			if (!info.GetValue("presMode", out int intValue))
				return hresult.e_Fail;
			m_presentationMode = (RfPresentationMode)intValue;

			if (!info.GetObject("trajGeom", m_distributionTrajectoryGeom))
				return hresult.e_Fail;

			if (!info.GetValue("trajGeomId", out m_distributionTrajectoryGeomId))
				return hresult.e_Fail;
			if (!info.GetValue("bRotPerp", out m_bRotatePerpendicularly))
				return hresult.e_Fail;

			if (!info.GetValue("rAddStep", out m_rAdditionalStep))
				return hresult.e_Fail;
			if (!info.GetValue("rEndOffs", out m_rEndOffset))
				return hresult.e_Fail;
			if (!info.GetValue("rStartOffs", out m_rStartOffset))
				return hresult.e_Fail;

			if (!info.GetValue("rVertDispl", out m_rVerticalDisplacement))
				return hresult.e_Fail;
			if (!info.GetValue("bSchemBords", out m_bShowSchematicBorders))
				return hresult.e_Fail;
			if (!info.GetValue("bShowDims", out m_bShowDimensions))
				return hresult.e_Fail;

			if (!info.GetValue("rangesCount", out valueCount))
				return hresult.e_Fail;
			m_listRanges.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				// Ranges are created with this distribution as owner before their data is read.
				var newRange = new RfRange(this);
				if (!info.GetObject("range_" + i, newRange))
					return hresult.e_Fail;
				else
					m_listRanges.Add(newRange);
			}

			// Minor 0 data has no reverse flag or contours, and those fields keep their current
			// values.
			if (minor > 0)
			{
				if (!info.GetValue("revTraj", out m_bReverseTrajectory))
					return hresult.e_Fail;

				if (!info.GetValue("srcContsCount", out valueCount))
					return hresult.e_Fail;
				m_listSourceObjectsContours.Clear();
				for (int i = 0; i < valueCount; i++)
				{
					var poly = new Polyline3d();
					if (!info.GetObject("srcCont_" + i, poly))
						return hresult.e_Fail;

					m_listSourceObjectsContours.Add(poly);
				}
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Accepts stream major 3 or 4. Fields must be read in this exact order, and only the
		/// version read is checked for failure.
		/// </summary>
		public override hresult read(McStream S)
		{
			if (!S.GetVersion(out short major, out short minor))
				return hresult.e_Fail;

			if (major != 3 && major != 4)
				return hresult.e_Fail;

			S.GetUInt32(out uint uint_predMode);
			m_StateFlags = (RfStateFlags)uint_predMode;

			S.GetUInt32(out uint uint_markFlags);
			m_markFlags = (RfDistributionMarkFlags)uint_markFlags;

			S.GetMatrix(ref m_tfm);

			S.GetInt(out int type);
			m_markNoteType = (RfDistributionMarkType)type;

			S.GetId(ref m_sourceObjId);
			S.GetBool(out m_bGeomCacheIsOld);

			S.GetInt(out int valueCount);
			m_listSourceObjectGeometries.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				var eg = new EntityGeometry();
				eg.read(S);

				m_listSourceObjectGeometries.Add(eg);
			}

			S.GetInt(out int intValue);
			m_presentationMode = (RfPresentationMode)intValue;

			m_distributionTrajectoryGeom.read(S);

			S.GetId(ref m_distributionTrajectoryGeomId);
			S.GetBool(out m_bRotatePerpendicularly);

			S.GetDouble(out m_rAdditionalStep);
			S.GetDouble(out m_rEndOffset);
			S.GetDouble(out m_rStartOffset);

			S.GetDouble(out m_rVerticalDisplacement);
			S.GetBool(out m_bShowSchematicBorders);
			S.GetBool(out m_bShowDimensions);

			S.GetInt(out valueCount);
			m_listRanges.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				var newRange = new RfRange(this);
				newRange.read(S);

				m_listRanges.Add(newRange);
			}

			S.GetBool(out m_bReverseTrajectory);

			S.GetInt(out valueCount);
			m_listSourceObjectsContours.Clear();
			for (int i = 0; i < valueCount; i++)
			{
				var poly = new Polyline3d();
				poly.read(S);

				m_listSourceObjectsContours.Add(poly);
			}

			S.GetInt(out intValue);
			m_projection = (RfProjectionView)intValue;
			S.GetMatrix(ref m_projTfm);

			// Projection, the projection matrix and m__strID are restored only from the stream,
			// not from the keyed info.
			S.GetString(out m__strID);

			// Minor 1 adds the count multiplier. Minor 2 adds the project-from-center flag, which
			// otherwise defaults to true.
			if (minor > 0)
			{
				S.GetInt(out m_iCountMultiplier);
			}

			if (minor > 1)
			{
				S.GetBool(out m_bProjFromCenter);
			}
			else
			{
				m_bProjFromCenter = true;
			}

			// Only major 4 streams end with a version block marker.
			if (major >= 4)
			{
				S.ReadVersionBlockEnd();
			}

			// During a move or copy command an object that already has an ID replaces the read
			// identifier with its own ID string. This way a copy does not keep the source's
			// identifier.
			if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
			{
				if (!ID.IsNull)
				{
					m__strID = ID.ToString();
				}
			}

			return hresult.s_Ok;
		}

		#endregion I/O
	}
}
