/*
 * Draws a bolted connection and keeps it in step with the parts it joins. In 3D it draws one
 * segment per hole position; in 2D it assembles cached or schematic pieces and copies them through
 * each projection matrix. It moves its matrix and mark notes on transform, and reacts when joined
 * parts change or are erased. It pushes hole parameters to cylinder cutting tools on each part and
 * serializes its state to a versioned stream. m_ippDefData supplies positions, depths, part ids
 * and projection matrices, while m_bcData supplies the hole diameter, 2D pieces and mark notes.
 * Part ids and m_holeCuttersIds are paired by index, so both lists must keep the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using System.Reflection;
using System.Diagnostics.Contracts;
using Pelvira.Mc3D;
using Pelvira.Symbols;
using Pelvira.Objects;
using System.Windows.Forms;
using System.Drawing;

namespace McKM
{
	public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater
	{
		#region Draw
		/// <summary>
		/// Collects all pieces into geomList first, renumbers their selection markers, and only
		/// then sends them to dc, so every branch that reaches the end is drawn the same way.
		/// </summary>
		public override void OnDraw(GeometryBuilder dc)
		{
			if (dc == null) 
				return;

			dc.Clear();
			dc.Is3d = this.Is3d;
			var geomList = new List<EntityGeometry>();
			if (this.Is3d)
			{
				// Only the Full and Holes 3D view types draw anything; other types leave dc
				// cleared and empty.
				if (m_viewType3d != ViewType3D.Full && m_viewType3d != ViewType3D.Holes)
					return;

				int numPos = m_ippDefData.GetNumPositions(0);
				int numAssocPos = m_ippDefData.GetNumPositions(1);
				// When there are no associated positions the inner loop still runs once with
				// assocPosId 0, so each main position draws one segment.
				if (numAssocPos == 0)
					numAssocPos = 1;

				for (int posId = 0; posId < numPos; ++posId)
				{
					for (int assocPosId = 0; assocPosId < numAssocPos; ++assocPosId)
					{
						Matrix3d posMat;
						m_ippDefData.GetPosition(out posMat, posId, assocPosId);
						double depth;
						m_ippDefData.GetDepth(out depth, posId, assocPosId);
						Point3d origin = default;
						Vector3d xAxis = default, yAxis = default, zAxis = default;
						posMat.GetCoordinateSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);
						// The segment starts half a hole diameter above the origin along z and
						// ends depth plus that half below it. For a diameter of 20 and a depth of
						// 30 it runs from +10 to -40, a length of 50.
						double shift = 0.5 * m_bcData.GetHoleDiameter();
						Point3d pUp = origin + shift * zAxis;
						Point3d pDown = origin - (depth + shift) * zAxis;
						var seg = new LineSeg3d(pUp, pDown);
						geomList.Add(seg);
					}
				}
			}
			else
			{
				// The exact projection draws through its own method and returns early, so the
				// marker renumbering below does not apply to it.
				if (this.Is2dExactProjection && m_viewType2d == ViewType2D.Full)
				{
					this.OnDrawExactProjection(dc);
					return;
				}
				var geom2d = new List<EntityGeometry>();
				// The cache matches the current view side, but schematic 2D view types replace it
				// with geometry generated for that type.
				var geomCache = ViewGeometry2D.GetCacheForViewType(m__2dGeomCache, m_viewSide);
				if (m_viewType2d != ViewType2D.Full && m_viewType2d != ViewType2D.Holes)
					geomCache = m_bcData.CreateSideSchematic2dGeometry(m_viewType2d);

				double objScale = this.DbEntity.Scale;
				double dObjScale = this.DbEntity.DScale;
				// Ratio of the two entity scales, for example Scale 2 and DScale 4 give 0.5. It is
				// passed to the hole-side and upper schematic builders.
				double totalObjIns = objScale / dObjScale;
				switch (m_viewSide)
				{
					case McParametricObject.ViewType.Left:
					case McParametricObject.ViewType.Right:
					case McParametricObject.ViewType.Front:
					case McParametricObject.ViewType.Back:
						double depth = GetDepth();
						if (m_viewType2d == ViewType2D.Holes)
						{
							geom2d.AddRange(CreateHoleSideGeometry(m_bcData, depth, totalObjIns));
						}
						else
						{

							// Side views stack three pieces along Y: the upper piece stays in
							// place, the connector moves by half the depth and the lower piece by
							// the full depth. With a depth of 40 these shifts are 20 and 40.
							List<EntityGeometry> upGeom = m_bcData.GetUpperGeometry(geomCache);
							List<EntityGeometry> lowGeom = m_bcData.GetLowerGeometry(geomCache);
							List<EntityGeometry> connectorGeom = m_bcData.GetConnectorGeometry(geomCache);
							if (upGeom != null)
								geom2d.AddRange(upGeom);

							if (connectorGeom != null)
							{
								var connectorTfm = Matrix3d.Displacement(Vector3d.YAxis * depth * 0.5);
								foreach(var g in connectorGeom)
                                {
									g.TransformBy(connectorTfm);
									geom2d.Add(g);
								}
							}
							if (lowGeom != null)
							{
								var lowTfm = Matrix3d.Displacement(Vector3d.YAxis * depth);
								foreach (var g in lowGeom)
								{
									g.TransformBy(lowTfm);
									geom2d.Add(g);
								}
							}
						}
						break;
					case McParametricObject.ViewType.Bottom:
					case McParametricObject.ViewType.Top:
						// Top and bottom views use the schematic for any non-Full type; Full
						// concatenates every list held in the cache.
						if (m_viewType2d != ViewType2D.Full)
							geom2d.AddRange(m_bcData.CreateUpperSchematic2dGeometry(m_viewType2d, objScale, this, totalObjIns));
						else
						{
							foreach (var kvp in geomCache)
								geom2d.AddRange(kvp.Value);
						}
						break;
				}


				// Each projection matrix gets its own clones of all the 2D pieces, so geom2d stays
				// unchanged between passes. Two matrices and five pieces give ten entries.
				List<Matrix3d> tfmsFor2dProject = m_ippDefData.GetMatricesFor2dProjection(m_viewSide);
				foreach (var tfm in tfmsFor2dProject)
				{
					foreach (var g in geom2d)
					{
						var gClone = (EntityGeometry)g.Clone();
						gClone.TransformBy(tfm);
						geomList.Add(gClone);
					}
				}
			}
			//re-distribuite markers:
			var markersMap = new Dictionary<int, List<EntityGeometry>>();
			// Only pieces with a positive marker are grouped; pieces with zero or negative markers
			// keep their value for the fallback below.
			foreach (var g in geomList)
			{
				if (g.GSMarker <= 0)
					continue;
				List<EntityGeometry> geoms;
				if (!markersMap.TryGetValue(g.GSMarker, out geoms))
				{
					geoms = new List<EntityGeometry>();
					markersMap[g.GSMarker] = geoms;
				}

				geoms.Add(g);
			}

			foreach (var kvp in markersMap)
			{
				// Pieces that share source marker k are numbered k*GsMARKER_RANGE,
				// k*GsMARKER_RANGE+1 and so on, in list order. This gives each piece its own
				// marker within that block.
				int gsMarker = kvp.Key * GsMARKER_RANGE;
				foreach (var g in kvp.Value)
				{
					g.GSMarker = gsMarker;
					++gsMarker;
				}
			}
			for (int i = 0; i < geomList.Count; ++i)
			{
				var g = geomList[i];

				dc.Color = g.Color;
				dc.LineWidth = g.Weight;
				dc.LineType = g.LineType;
				dc.LineTypeScale = g.LineTypeScale;
				int gsMarker = g.GSMarker;
				// Any marker below GsMARKER_RANGE falls back to the list position plus one, so the
				// first piece drawn gets 1.
				if (gsMarker < GsMARKER_RANGE)
				{
					gsMarker = i + 1;
				}

				dc.DrawGeometry(g, gsMarker);
			}
			
		}
		#endregion


		#region Transform
		/// <summary>
		/// An identity matrix changes nothing. Any exception inside the try is swallowed, so the
		/// ray intersection cache is cleared and the new matrix is reported even after a failure.
		/// </summary>
		public override void OnTransform(Matrix3d tfm)
		{
			if (!IsProjectOk)
				return;

			try
			{
				if (!tfm.IsIdentity())
				{
					if (!Is3d)
					{
						// The orthogonal box is captured before m_tfm changes so that
						// TryTransformMarkNotes can compare the old extent with the new one.
						BoundBlock boxBefore = this.DbEntity.BoundingBox.GetOrthogonal();
						((McEntity)this).TryModify();
						m_tfm = m_tfm.PreMultiplyBy(tfm);
						TryTransformMarkNotes(boxBefore, tfm);
						if (!ID.IsNull)
							m_StateFlags |= RfStateFlags.GeometryChanged;
					}
					else
					{
						bool mirroring = tfm.IsMirroring();
						// In 3D the matrix is applied only when the first part is not in a group
						// operation, unless the transform mirrors.
						if (!McObjectManager.IsInGroupOperation(m_ippDefData.FirstPartID) || mirroring)
						{
							((McEntity)this).TryModify();
							// The previous matrix is kept to detect a rotation about Z between the
							// old and new matrices.
							Matrix3d tfmBefore = m_tfm;
							m_3dImpl.Extension3d?.OnTransform(tfm);
							m_tfm = m_tfm.PreMultiplyBy(tfm);


							if (!ID.IsNull)
							{
								// The local part matrix is recalculated before the associated
								// parameters are derived from the position; offsets are
								// recalculated only after mirroring or a rotation about Z.
								RecalculateLocalPartMatrix();
								m_ippDefData.RecalcAssocParamsByPosition();
								m_StateFlags |= RfStateFlags.GeometryChanged;
								bool rotAroundZ = IsRotationAroundZ(m_tfm, tfmBefore);
								if (mirroring || rotAroundZ)
									RecalcAssocOffsetForMirroringAndRotation(m_tfm);
							}
						}
					}
				}
			}
			catch
			{ }
			m__rayIntPointsMap.Clear();
			KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
		}


		/// <summary>
		/// Mark notes follow the connection only when its XY box after the move is disjoint from
		/// the box before, within 0.0001; a move that still overlaps leaves the notes where they
		/// are.
		/// </summary>
		void TryTransformMarkNotes(BoundBlock boxBefore, Matrix3d tfm)
		{
			if (ID.IsNull)
				return;
			if (boxBefore == null)
				return;

			var markIds = m_bcData.GetMarkNotesIds();
			if (markIds.Count == 0) 
				return;

			var viewInst = this.HostViewInst;
			if (viewInst == null) 
				return;

			if (McObjectManager.IsInGroupOperation(viewInst.ID)) 
				return;


			var boxAfter = this.DbEntity.BoundingBox.GetOrthogonal();
			if (!boxBefore.IsDisjoint_XOY(boxAfter, 0.0001))
				return;

			foreach (var id in markIds)
			{
				McNotePosition markNotePos = id.GetObjectOfType<McNotePosition>();
				if (markNotePos == null)
					continue;

				// A note whose entity has a null document id is skipped.
				var hostDocument = markNotePos.DbEntity.DocumentID;
				//may be is not appended to mcdocument:
				if (hostDocument.IsNull)
					continue;

				if (!McObjectManager.IsInGroupOperation(((McObject)markNotePos).ID))
					markNotePos.DbEntity.Transform(tfm);
			}
		}
		#endregion

		#region Erase, 2DMetrics, Reactor
		/// <summary>
		/// For a change, a change to the first part moves this object to its local part matrix and
		/// returns at once, so the mark note check is not reached for it.
		/// </summary>
		public override void OnPersistentReactor(McDbObject ent, bool erased)
		{
			if (ent == null || ((McObject)ent).ID.IsNull)
				return;

			if (!erased)
			{
				if (((McObject)ent).ID == m_ippDefData.FirstPartID)
				{
					MoveToLocalPartMatrix();
					return;
				}
				else
				{
					var partsId = m_ippDefData.PartIds;
					// Index 0 is skipped. A part whose ECS transform differs from the cached one
					// marks this object modified.
					for (int i = 1; i < partsId.Count; ++i) //from intance to the first part:
					{
						if (partsId[i] == ((McObject)ent).ID)
						{
							var mcEnt = ((McObject)ent).ID.GetObjectOfType<McDbEntity>();
							if (mcEnt != null)
							{
								var entTfm = mcEnt.GetEcsTransform();
								if (!IsPartTfmActual(((McObject)ent).ID, entTfm))
									TryModify(false);
							}
						}
					}
				}
				// A changed mark note registers this object to update its dependent objects.
				if (m_bcData.GetMarkNotesIds().Contains(((McObject)ent).ID))
				{
					KmMain.RegObjectToUpdateDependedObject(ID, ((McObject)ent).ID);
				}
			}
			else
			{
				// When the first part is erased, the connection erases itself; any other erased
				// object is passed to m_bcData as a possibly erased mark note.
				if (((McObject)ent).ID == m_ippDefData.FirstPartID)
				{
					this.DbEntity.Erase();
				}
				else
				{
					m_bcData.OnEraseMarkNote(((McObject)ent).ID);
				}
			}
		}
		/// <summary>
		/// The first time a part is seen its matrix is stored and false is returned, so the first
		/// reactor call for each part always reports a change. A later matrix equal within
		/// KmUtil.Tol returns true; otherwise the cache is overwritten and false is returned.
		/// </summary>
		public bool IsPartTfmActual(McObjectId partId, Matrix3d tfm)
		{
			if (!m__partsTfmCache.TryGetValue(partId, out var partTfm))
			{
				m__partsTfmCache[partId] = tfm;
				return false;
			}

			if (tfm.IsEqualTo(partTfm, KmUtil.Tol))
				return true;

			m__partsTfmCache[partId] = tfm;
			return false;
		}
		#endregion

		#region Hole Params
		/// <summary>
		/// Walks the shorter of the part list and the cutter id list. Parts without an entity, a
		/// cutting service or a cylinder cutter are dropped, so the indices in the result shift
		/// past any skipped entry.
		/// </summary>
		public List<(McEntity, Km3dCuttingByCylindersArray)> GetHoleCutters()
		{
			var partIds = m_ippDefData.PartIds;
			int num = Math.Min(partIds.Count, m_holeCuttersIds.Count);
			var result = new List<(McEntity, Km3dCuttingByCylindersArray)>();
			for (int i = 0; i < num; ++i)
			{
				var ent = partIds[i].GetObjectOfType<McEntity>();
				if (ent == null)
					continue;

				var srv = Km3dCuttingService.GetFromObject(ent);
				if (srv == null)
					continue;
				var cTool = srv.GetCuttingTool(m_holeCuttersIds[i]);
				if (cTool == null)
					continue;
				var cylinders = cTool as Km3dCuttingByCylindersArray;
				if (cylinders == null)
					continue;

				result.Add((ent, cylinders));
			}
			return result;
		}

		public bool SetHoleOvalAngle(double value)
		{
			var param = m_holeParams;
			param.OvalRotAngle = value;
			return SetHolesParams(param);
		}
		public bool SetHoleOvalLength(double value)
		{
			var param = m_holeParams;
			param.OvalLng = value;
			return SetHolesParams(param);
		}
		public double GetHoleGap()
		{
			// RadiusAdd holds half the gap, so a RadiusAdd of 1.5 reports a gap of 3.
			return m_holeParams.RadiusAdd * 2.0;
		}
		public bool SetHoleGap(double value)
		{
			double boltDia = m_bcData.GetHoleDiameter();
			// The gap is tested against the negative hole diameter with Util.FLE; a rejected value
			// returns false without touching the parameters or the cutters.
			if (Util.FLE(value, -boltDia))
				return false;

			var param = m_holeParams;
			param.RadiusAdd = value / 2.0;
			return SetHolesParams(param);
		}
		public bool SetHolesEnabled(bool value)
		{
			var param = m_holeParams;
			param.Enabled = value;
			return SetHolesParams(param);
		}
		/// <summary>
		/// An unchanged target returns false and skips the update. A new target marks the object
		/// modified, then reapplies the current parameters so each cutter switches shape; true is
		/// returned whatever that call reports.
		/// </summary>
		public bool SetTargetOvalHoles(TargetParts value)
		{
			if (m_targetOvalHoles == value)
				return false;

			this.TryModify(false);
			m_targetOvalHoles = value;
			this.SetHolesParams(m_holeParams);
			return true;
		}
		/// <summary>
		/// Returns true if the stored parameters changed or any cutter accepted new ones. The
		/// parameters are pushed to all cutters even when the stored value is unchanged, which
		/// resyncs them.
		/// </summary>
		public bool SetHolesParams(Km3dCuttingByCylindersArray.HoleParams value)
		{
			bool res = false;
			if (!value.Equals(m_holeParams))
			{
				TryModify(false);
				m_holeParams = value;
				res = true;
			}

			var circleParams = value;
			circleParams.Shape = Km3dCuttingByCylindersArray.HoleShape.Circle;
			var ovalParams = value;
			ovalParams.Shape = Km3dCuttingByCylindersArray.HoleShape.Oval;
			var cutters = this.GetHoleCutters();

			// Each cutter index in the target set gets the oval shape, and every other index gets
			// a circle.
			var targetPartIndexes = GetTargetPartsIndexes(m_targetOvalHoles, cutters.Count);

			for (int i = 0; i < cutters.Count; ++i)
			{
				var c = cutters[i];
				var targetParams = targetPartIndexes.Contains(i) ? ovalParams : circleParams;
				var setRes = c.Item2.SetParams(targetParams);
				res |= setRes;

				if (setRes)
					c.Item1.DbEntity.Update();
			}
			return res;
		}

		/// <summary>
		/// For a count of 4, BaseElement gives {3}, AttachedElement {0}, PartsPackage {1,2} and All
		/// {0..3}. With a count of 0, BaseElement holds -1 and so matches no cutter.
		/// </summary>
		public static HashSet<int> GetTargetPartsIndexes(TargetParts targetParts, int count)
		{
			var result = new HashSet<int>();
			switch (targetParts)
			{
				case TargetParts.None:
					return result;
				case TargetParts.BaseElement:
					result.Add(count - 1);
					return result;
				case TargetParts.AttachedElement:
					result.Add(0);
					return result;
				case TargetParts.PartsPackage:
					for (int i = 1; i < count - 1; ++i)
						result.Add(i);
					return result;
				case TargetParts.All:
					for (int i = 0; i < count; ++i)
						result.Add(i);
					return result;
			}

			return result;
		}
		#endregion

		public override void Invalidate()
		{
			m_3dImpl.Clear();
			base.Invalidate();
		}


		/// <summary>
		/// The erase is registered before the Undo check; during Undo the cutters and mark notes
		/// are left in place.
		/// </summary>
		public override void OnErase()
		{
			if (!IsProjectOk)
				return;

			KmMain.RegErasedKmObjInst(this);

			if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo) != 0)
				return;

			//erase cuttingByCylinderss from parts
			var partIds = m_ippDefData.PartIds;
			int num = Math.Min(partIds.Count, m_holeCuttersIds.Count);
			for (int i = 0; i < num; ++i)
			{
				var ent = partIds[i].GetObjectOfType<McEntity>();
				if (ent == null)
					continue;

				var srv = Km3dCuttingService.GetFromObject(ent);
				if (srv == null)
					continue;

				// Removes the cutter from each part, pairing part ids and cutter ids by index as
				// GetHoleCutters does.
				srv.RemoveCuttingTool(m_holeCuttersIds[i]);
			}

			//erase markId if it is not belongs to some viewITem:
			foreach (var markId in m_bcData.GetMarkNotesIds())
			{
				if (!McObjectManager.IsInGroupOperation(markId))
					McObjectManager.Erase(markId);
			}

			base.OnErase();
		}
		#region Write
		/// <summary>
		/// Field order must match read exactly; the fields after the version 1 marker are the ones
		/// read only when the subversion is at least 1.
		/// </summary>
		public override hresult write(McStream S)
		{
			S.PutVersion(1, 1);
			S.PutUInt32((uint)this.m_StateFlags);
			S.PutMatrix(this.m_tfm);
			S.PutEnumerable(this.m_viewType3d);
			S.PutEnumerable(this.m_ippDefData.DefType);
			this.m_ippDefData.write(S);
			S.PutMatrix(this.m_localPartMatrix);
			this.m_bcData.write(S);
			S.PutIdArr(this.m_holeCuttersIds.ToArray());
			// The joint stream is rewound so that it is written from its start.
			this.m_jointSetStream.SeekStart();
			S.PutStream(this.m_jointSetStream);
			S.PutBool(this.m_bEnableHoles);
			S.PutEnumerable(this.m_viewSide);
			S.PutString(this.m__strID);
			this.m_3dImpl.write(S);
			S.PutBool(this.m_bIs2dExactProjection);
			//--version 1
			S.PutMatrix(this.m_assocOffsetMatrix);
			S.PutEnumerable(this.m_viewType2d);
			S.PutInt((int)this.m_markType);
			m_holeParams.write(S);
			S.PutEnumerable(m_targetOvalHoles);


			S.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}
		public override hresult read(McStream S)
		{
			if (!S.GetVersion(out short ver, out short subVer))
				return hresult.e_Fail;
			if (ver != 1)
				return hresult.e_Fail;

			//--version 1
			S.GetUInt32(out uint flags);
			m_StateFlags = (RfStateFlags)flags;
			S.GetMatrix(ref this.m_tfm);
			S.GetEnumerable(out m_viewType3d); ;
			IppDefinitionType defType = default;
			S.GetEnumerable(out defType);
			// m_ippDefData is recreated from the definition type just read, before its own read,
			// because its concrete kind depends on that type.
			m_ippDefData = IppDefinitionData.Create(defType, this);
			m_ippDefData.read(S);
			S.GetMatrix(ref this.m_localPartMatrix);
			this.m_bcData.read(S);
			S.GetIdArr(out McObjectId[] ids);
			// The read ids are appended to whatever m_holeCuttersIds already holds.
			m_holeCuttersIds.AddRange(ids);
			S.GetStream(ref m_jointSetStream);
			S.GetBool(out m_bEnableHoles);
			S.GetEnumerable(out m_viewSide);
			S.GetString(out m__strID);
			// Outside any command mode, the stored string id is replaced with the string of the
			// current id.
			if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.None)
			{
				if (!ID.IsNull)
					m__strID = ID.ToString();
			}
			m_3dImpl.read(S);
			m_bIs2dExactProjection = false;
			if (!S.GetBool(out m_bIs2dExactProjection))
				return hresult.e_Fail;
			// Streams with subversion 0 get fixed defaults for every field added in version 1.
			if (subVer >= 1)
			{
				//--version 1
				S.GetMatrix(ref m_assocOffsetMatrix);
				S.GetEnumerable(out m_viewType2d);
				S.GetInt(out var markType);
				m_markType = (MarkNoteType)markType;
				m_holeParams.read(S);
				S.GetEnumerable(out m_targetOvalHoles);
			}
			else
			{
				m_assocOffsetMatrix = Matrix3d.Identity;
				m_viewType2d = ViewType2D.Full;
				m_markType = MarkNoteType.Common;
				m_holeParams.Reset();
				m_targetOvalHoles = TargetParts.None;
			}
			// The caches are rebuilt only after every field has been loaded, and before the
			// version block is closed.
			RebuildSimpleBodyCache(false);
			Rebuild2dGeometryCache();
			S.ReadVersionBlockEnd();
			m_3dImpl.OnEndRead();
			return hresult.s_Ok;
		}
		public override bool SupportMcStreamSerialization() { return true; }
		#endregion


		/// <summary>
		/// 3D shows View3d; 2D shows View2d, the mark type and the view side. Null entries, from
		/// names that give no property, are removed last.
		/// </summary>
		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			exclusive = true;
			var results = new List<McDynamicProperty>();
			bool is3d = this.Is3d;
			if (is3d)
				results.Add(this.GetProperty("View3d"));
			else
			{
				results.Add(this.GetProperty("View2d"));
				results.Add(this.GetProperty(nameof(MarkNoteType)));
			}
			results.Add(this.GetProperty(nameof(EnableHoles)));
			results.Add(this.GetProperty("bcHoleDiameter"));
			results.Add(this.GetProperty("HoleGap"));
			results.Add(this.GetProperty(nameof(TargetOvalHoles)));
			results.Add(this.GetProperty("HoleOvalLng"));
			results.Add(this.GetProperty("HoleOvalRotAnge"));
			results.Add(this.GetProperty("bcPackThickness"));
			results.Add(this.GetProperty("prtmass"));
			results.Add(this.GetProperty("boltedConInSpec"));
			results.Add(this.GetProperty("prtpos"));
			results.Add(this.GetProperty("rfDenomin"));
			results.Add(this.GetProperty("rfDesignation"));
			if (!is3d)
				results.Add(this.GetProperty("objInsViewSide"));

			var ippProps = m_ippDefData.GetProperties();
			if (ippProps != null)
				results.AddRange(ippProps);
			results.AddRange(m_bcData.GetProperties(this));
			results.RemoveAll(p => p == null);
			return results;
		}
	}
}
