/*
 * Keeps the companion objects of one range of a reinforcement distribution in step with it: linear
 * dimensions in slots 0 to 5, a schematic range object, and a mark note. Each object is positioned
 * at this range's place along the distribution's trajectory, which GetDistanceFromFirstDiapason
 * derives from the margins and lengths of the ranges before it. Rebuild methods erase the old
 * object, create a new one when the distribution's mode asks for it, add it to the document with
 * the distribution as a reactor, and then call the matching position update. OnUpdate,
 * ChangeHostView and OnErase move these objects with the distribution. The serialization methods
 * store and restore the step data and the companion object IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using static Pelvira.DatabaseServices.McObjectManager;
using Pelvira.Dimensions;
using Pelvira.Symbols;

namespace McKM {
	using static RfExtensions;
	using static KmUtil;
	using static KmMain;
	using static RfUtil;

	public partial class RfDistributionInstance {
		public partial class RfRange : IMcSerializable, IMcStreamSerializable {

			#region Размерные линии

			/// <summary>
			/// Reuses the dimension in slot i if it still resolves to an McLinearDimension,
			/// otherwise creates a new one, and writes its ID back into the slot. When dimensions
			/// are hidden or the projection is not Outlooker, it returns a null ID and leaves the
			/// slot unchanged.
			/// </summary>
			McObjectId AddLinearDimensionAt(int i) {
				if(!m_distribution.ShowDimensions)
					return McObjectId.Null;

				if(m_distribution.m_projection != RfProjectionView.Outlooker)
					return McObjectId.Null;

				McLinearDimension dim = m_listDimensionsIds[i].GetObjectOfType<McLinearDimension>();
				if (dim == null)
					dim = new McLinearDimension();
				m_listDimensionsIds[i] = dim.ID;

				m_distribution.DbEntity.Document.AddObject(dim.DbEntity);
				dim.DbEntity.AddReactor(m_distribution.ID, true);

				var hostView = m_distribution.HostViewInst;
				if(hostView != null)
					hostView.ReferenceDesignObject(dim.ID);

				return dim.ID;
			}

			/// <summary>
			/// Обновить размерные линии диапазона.
			/// </summary>
			/// <param name="pntStart">Точка начала первой размерной линии.</param>
			/// <param name="tfm"></param>
			/// <returns> true, если размерные линии были изменены. </returns>
			internal bool UpdateDimensions(Point3d pntStart, Matrix3d tfm) {
				// Slot use below: 0 is the whole step chain, 1 the margin to the previous range, 2
				// a single step, 3 the additional step, 4 the start offset and 5 the end offset.
				// All points are built in local coordinates along Y, and UpdateDimensionAt maps
				// them with tfm.
				if(!m_distribution.m_bShowDimensions)
					return false;

				// размеры размерных линий
				double dScale = m_distribution.DbEntity.Scale;
				double dDScale = m_distribution.DbEntity.DScale;

				double rFromFirstDiapasonDist = GetDistanceFromFirstDiapason();
				Vector3d dir = Vector3d.YAxis;
				// The range starts after all earlier ranges and their margins along the local Y
				// axis.
				Point3d startPnt = pntStart + dir * rFromFirstDiapasonDist;

				RfRange nextDiapason = NextDiapason;
				Point3d pnt0End = startPnt + dir * Length;

				int stepsCount = StepsCount;
				// With merging on, a next margin equal to this step length is drawn as one more
				// step of this chain. The next range then skips its own margin dimension (the
				// check before slot 1). Example: 5 steps of 200 and a next margin of 200 give a
				// chain of 6 steps.
				if(nextDiapason != null && RfRange.s_MERGE_DIMS && Util.FEQ(StepLength, nextDiapason.Margin)) {
					pnt0End += dir * nextDiapason.Margin;
					++stepsCount;
				}

				double additionalStep = m_distribution.m_rAdditionalStep;
				// A positive additional step on the last range is folded into the chain's end only
				// when it equals the step length.
				if(IsLast && Util.FGT(additionalStep, 0) && Util.FEQ(StepLength, additionalStep)) {
					pnt0End += dir * additionalStep;
					++stepsCount;
				}

				double abs = Math.Abs(additionalStep);
				Point3d pnt01Start = startPnt;
				// A negative additional step on the first range moves the chain's start back by
				// its magnitude, because the negative value is added.
				if(IsFirst && Util.FLT(additionalStep, 0) && Util.FEQ(StepLength, abs)) {
					pnt01Start += dir * additionalStep;
					++stepsCount;
				}

				bool bModified = false;
				McLinearDimension longestDim = UpdateDimensionAt(0, dir, pnt01Start, pnt0End, dScale * 10, dScale, dDScale, tfm, ref bModified);
				if(longestDim != null) {
					// With zero steps the chain dimension is erased. Otherwise its text reads
					// count x rounded step = product; a StepLength of 199.6 with 6 steps gives
					// "6x200=1200".
					if(stepsCount == 0)
						Erase(longestDim.ID);
					else
						longestDim.Text = $"{stepsCount}x{Math.Round(StepLength)}={Math.Round(StepLength) * stepsCount}";
				}

				RfRange prevDiapason = PreviousDiapason;

				if(prevDiapason != null) {
					// This mirrors the merge test above from the other side, so a margin already
					// counted in the previous range's chain is not dimensioned twice.
					if(!RfRange.s_MERGE_DIMS || !Util.FEQ(prevDiapason.StepLength, Margin)) {
						Point3d pnt2Start = startPnt - dir * Margin;
						UpdateDimensionAt(1, dir, pnt2Start, startPnt, dScale * 10, dScale, dDScale, tfm, ref bModified);
					}
				}

				// The single-step dimension uses half the usual line offset (5 instead of 10 times
				// scale) and is drawn only in FullView with more than one element.
				if(m_distribution.m_presentationMode == RfPresentationMode.FullView && ElementsCount > 1)
					UpdateDimensionAt(2, dir, pnt01Start, pnt01Start + dir * StepLength, dScale * 5, dScale, dDScale, tfm, ref bModified);

				// Slot 3 is shared. The first range uses it for a negative additional step drawn
				// before its start, and the last range uses it for a positive one drawn after its
				// end.
				if(IsFirst) {
					if(Util.FLT(additionalStep, 0)) {
						Point3d pnt3End = startPnt - dir * abs;
						UpdateDimensionAt(3, dir, pnt3End, pnt3End + dir * abs, dScale * 10, dScale, dDScale, tfm, ref bModified);
					}

					double rStartOffset = m_distribution.m_rStartOffset;
					if(!Util.FEQ(rStartOffset, 0)) {
						// The start offset ends where the additional step begins. With offset 50
						// and additional step -30, it runs from start-80 to start-30.
						Point3d pnt4Start = startPnt - dir * rStartOffset;
						if(Util.FLT(additionalStep, 0))
							pnt4Start += dir * additionalStep;
						UpdateDimensionAt(4, dir, pnt4Start, pnt4Start + dir * rStartOffset, dScale * 10, dScale, dDScale, tfm, ref bModified);
					}
				}

				if(IsLast) {
					if(Util.FGT(additionalStep, 0)) {
						Point3d pnt3Start = startPnt + dir * Length;
						UpdateDimensionAt(3, dir, pnt3Start, pnt3Start + dir * additionalStep, dScale * 10, dScale, dDScale, tfm, ref bModified);
					}

					double rEndOffset = m_distribution.m_rEndOffset;
					if(!Util.FEQ(rEndOffset, 0)) {
						// The end offset begins after any positive additional step, matching the
						// start side.
						Point3d pnt5Start = startPnt + dir * Length;
						if(Util.FGT(additionalStep, 0))
							pnt5Start += dir * additionalStep;
						UpdateDimensionAt(5, dir, pnt5Start, pnt5Start + dir * rEndOffset, dScale * 10, dScale, dDScale, tfm, ref bModified);
					}
				}

				return bModified;
			}

			/// <summary>
			/// Обновить размерные линии диапазона, первую размерную и/или выносные линии.
			/// </summary>
			/// <param name="i">индекс обновляемой размерной линии</param>
			/// <param name="direction"></param>
			/// <param name="pnt1"></param>
			/// <param name="pnt2"></param>
			/// <param name="lineOffset"></param>
			/// <param name="scale"></param>
			/// <param name="dScale"></param>
			/// <param name="tfm"></param>
			/// <param name="bModified"> true, если размерная линия была изменена. </param>
			/// <returns> Обновлённую размерную линию. </returns>
			McLinearDimension UpdateDimensionAt(int i, Vector3d direction,
			  Point3d pnt1, Point3d pnt2, double lineOffset,
			  double scale, double dScale, Matrix3d tfm, ref bool bModified) {
				// Returns null, without changing bModified, when the slot is empty or its
				// dimension is no longer in a document.
				McObjectId dimId = m_listDimensionsIds[i];
				if(dimId.IsNull)
					return null;

				McLinearDimension dim = dimId.GetObjectOfType<McLinearDimension>();
				if(dim == null || dim.DbEntity.DocumentID.IsNull)
					return null;

				// Вектор, перпендикулярный направлению и ориентированный вправо относительно него
				Vector3d perpVec = direction.GetPerpendicularVector();
				Point3d middlePnt = pnt1 + (pnt2 - pnt1) * 0.5;

				// Следует также подстроить положение надписи под измененный Direction.
				Point3d textOriginalPos = Point3d.Origin;
				// A user-moved text position is saved in the coordinates given by the inverse of
				// the dimension's transform before the geometry changes, and is mapped back
				// afterwards. This keeps it in the same place relative to the updated dimension.
				if(!dim.IsTextPositionDefault) {
					// Преобразовать TextPosition из системы координат объекта в систему координат документа здесь [запомнить оригинальный TextPosition]
					Matrix3d dimTfm = GetLinearDimTfm(dim);
					textOriginalPos = dim.TextPosition.TransformBy(dimTfm.Inverse());
				}


				// Определение нужного Direction в ИСК документа
				dim.Direction = direction.TransformBy(tfm);

				// установить размеры
				dim.DbEntity.Scale = scale;
				dim.DbEntity.DScale = dScale;

				// Установка опорных точек из ИСК объекта
				dim.SetPosition(0, pnt1.TransformBy(tfm));
				dim.SetPosition(1, pnt2.TransformBy(tfm));

				// A nonzero stored offset for this slot replaces the default lineOffset after
				// being multiplied by dScale. Slots outside the offset list keep the default. The
				// line is then placed at the midpoint of pnt1 and pnt2, moved sideways by that
				// offset.
				if(i > -1 && i < m_listOffsetDimensions.Count) {
					double offset = m_listOffsetDimensions[i];
					if(!Util.FEQ(offset, 0))
						lineOffset = offset * dScale;
				}

				// Вычислить и задать положение размерной линии
				dim.LinePosition = (middlePnt + perpVec * lineOffset).TransformBy(tfm);

				// Если было, преобразовать обратно TextPosition.
				if(!dim.IsTextPositionDefault) {
					Matrix3d dimTfm = GetLinearDimTfm(dim);
					dim.TextPosition = textOriginalPos.TransformBy(dimTfm);
				}

				// bModified is only ever raised, so it accumulates across all slot updates in one
				// pass.
				bModified = bModified || dim.DbEntity.IsModified;
				return dim;
			}

			#endregion

			#region WirebarRange

			// Обновить
			internal void RebuildRangeObject() {
				// The old range object is always erased first, so outside Schematic mode the range
				// is left without one.
				if(!m_rangeObjectId.IsNull) {
					Erase(m_rangeObjectId);
					m_rangeObjectId = McObjectId.Null;
				}

				if(m_distribution.m_presentationMode != RfPresentationMode.Schematic)
					return;

				McRange range = new McRange();
				range.ArrowType = Arrows.None;
				m_distribution.DbEntity.Document.AddObject(range.DbEntity);
				m_rangeObjectId = range.ID;
				// The reactor is attached before positioning; UpdateRangeObjectPosition needs the
				// ID already stored in m_rangeObjectId.
				range.DbEntity.AddReactor(m_distribution.ID, true);
				UpdateRangeObjectPosition();
			}

			private void UpdateRangeObjectPosition() {
				if(m_rangeObjectId.IsNull)
					return;

				McRange range = m_rangeObjectId.GetObjectOfType<McRange>();
				if(range == null || range.DbEntity.DocumentID.IsNull)
					return;

				// размеры полки
				double scale = m_distribution.DbEntity.Scale;
				// Scale and DScale are written only when they differ, as the Equ checks below do
				// for the geometry, so an unchanged entity is not touched.
				if(!Util.FEQ(range.DbEntity.Scale, scale))
					range.DbEntity.Scale = scale;
				double dScale = m_distribution.DbEntity.DScale;
				if(!Util.FEQ(range.DbEntity.DScale, dScale))
					range.DbEntity.DScale = dScale;

				BoundBlock sourceBB = m_distribution.GetSourceObjectsLocalBoundBlock();
				// The stored offset moves the anchor along Direction1 of the source bounding box.
				// The same local point is then carried by trajectory matrices to three distances:
				// range start, start plus SchematicBarOffset, and range end.
				Point3d rangeObjPos = sourceBB.Center + sourceBB.Direction1 * m_rRangeObjectOffset;

				double rFromFirstDiapasonDist = GetDistanceFromFirstDiapason();
				Point3d begin = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist) * rangeObjPos;
				Point3d barOffsetPos = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist + SchematicBarOffset) * rangeObjPos;
				Point3d end = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist + Length) * rangeObjPos;

				Matrix3d ecs;
				m_distribution.GetECS(out ecs);

				begin = begin.TransformBy(ecs);
				barOffsetPos = barOffsetPos.TransformBy(ecs);
				end = end.TransformBy(ecs);

				// The range direction is the normalized perpendicular of the chord from begin to
				// end.
				Vector3d rangeNormal = end - begin;
				rangeNormal = rangeNormal.GetPerpendicularVector();
				Vector3d normal = rangeNormal.GetNormal();

				if(!Equ(normal, range.Direction))
					range.Direction = normal;
				if(!Equ(range.FirstBoundPosition, begin))
					range.FirstBoundPosition = begin;
				if(!Equ(range.BasePosition, barOffsetPos))
					range.BasePosition = barOffsetPos;
				if(!Equ(range.SecondBoundPosition, end))
					range.SecondBoundPosition = end;
			}

			/// <summary>
			/// Reverses UpdateRangeObjectPosition: the user-moved BasePosition is brought back to
			/// local coordinates and turned into a fraction of the source width.
			/// </summary>
			internal void SaveRangeObjectOffset() {
				McRange range = m_rangeObjectId.GetObjectOfType<McRange>();
				if(range == null || range.DbEntity.DocumentID.IsNull)
					return;

				// Определение длины объекта
				BoundBlock sourceBB = m_distribution.GetSourceObjectsLocalBoundBlock();
				double dLengthByX = sourceBB.SizeByX;
				// A zero-width source returns here, before the division below.
				if(Util.FEQ(dLengthByX, 0))
					return;

				Matrix3d tfm;
				m_distribution.GetInversedECS(out tfm);
				Point3d rangeAxisPnt = range.BasePosition.TransformBy(tfm);

				// Nothing is stored unless the distribution can be modified.
				if(!m_distribution.TryModify())
					return;

				// Поиск смещения оси и нормализация
				Vector3d rangeOffsetVec = rangeAxisPnt - sourceBB.Center;
				// Example: with SizeByX 100, a base point 30 right of the center gives 0.3. A
				// point 80 right gives 0.8, which is clamped to 0.5, the half-width edge.
				double distance = rangeOffsetVec.DotProduct(Vector3d.XAxis) / sourceBB.SizeByX;

				// Занесение в распределение
				m_rRangeObjectOffset = distance.Clamp(-0.5, 0.5);

				UpdateRangeObjectPosition();
			}
			#endregion

			#region MarkNote

			/// <summary>
			/// Only the mark note's position is refreshed.
			/// </summary>
			internal bool UpdateAllDependedObjects() {
				bool bModified = false;
				bModified |= UpdatePositionNote();
				return bModified;
			}

			/// <summary>
			/// The note is refreshed only when the set of changed objects contains its ID.
			/// </summary>
			internal bool UpdateDependedObjects(HashSet<McObjectId> objsSet) {
				bool bModified = false;
				if(objsSet.Contains(m_markNoteId))
					bModified |= UpdatePositionNote();
				return bModified;
			}

			/// <summary>
			/// Forgets the note ID without erasing the note object; the result of TryModify is
			/// ignored.
			/// </summary>
			internal void ResetMarkNoteID() {
				m_distribution.TryModify();
				m_markNoteId = McObjectId.Null;
			}

			// Обновить плашку
			internal void RebuildMarkNote() {
				if(!m_markNoteId.IsNull) {
					Erase(m_markNoteId);
					m_markNoteId = McObjectId.Null;
				}

				// No note is created when marking is off or the distribution is not in a document.
				if(m_distribution.m_markFlags == RfDistributionMarkFlags.NoMark || m_distribution.DbEntity.DocumentID.IsNull)
					return;

				McCdEntity note = null;
				switch(m_distribution.m_markNoteType) {
					case RfDistributionMarkType.Common:
						// Only the Common kind is registered as an object depending on the
						// distribution; its leader is placed in UpdatePositionNote.
						McNotePosition commonMarkNote = new McNotePosition() { Arrow = Arrows.Arrow };
						note = commonMarkNote;
						RegObjectToUpdateDependedObject(m_distribution.ID, note.ID);
						break;
					case RfDistributionMarkType.Chain:
						var chainMarkNote = new McNoteChain();
						// The two origin segments are placeholders that UpdateMarkNotePosition
						// reshapes into real leader points.
						chainMarkNote.Arrow = Arrows.DotBlank;
						chainMarkNote.Origin = Point3d.Origin;
						chainMarkNote.Leader.AddSegment(Point3d.Origin, new Point3d(0, -1, 0));
						chainMarkNote.Leader.AddSegment(new Point3d(0, -1, 0), Point3d.Origin);
						note = chainMarkNote;
						break;
					case RfDistributionMarkType.Comb:
						var combMarkNote = new McNoteComb() { IsOnStart = true };
						note = combMarkNote;
						break;
				}

				// A mark type not covered by the switch leaves note null, and no note is created.
				if(note == null)
					return;
				// Note text properties are keyed by range index: DiapMNStr1 for the first line and
				// DiapMNStr2 for the second.
				m_distribution.SetStringPropertyForNote(note, "String1", "DiapMNStr1" + Index.ToString());

				m_distribution.DbEntity.Document.AddObject(note.DbEntity);
				// Unlike the dimensions and the range object, the note's reactor is added with
				// false.
				note.DbEntity.AddReactor(m_distribution.ID, false);
				m_markNoteId = note.ID;

				var hostView = m_distribution.HostViewInst;
				if(hostView != null)
					hostView.ReferenceDesignObject(m_markNoteId);

				m_distribution.UpdateMarkNoteSecondReference(m_markNoteId, "DiapMNStr2" + Index.ToString(),
					IsSecondLineMarkNoteActive());
				// Positioning comes last, after the note is in the document and its ID is stored.
				UpdateMarkNotePosition();
			}

			/// <summary>
			/// Works only on McNotePosition notes; any other kind returns false.
			/// </summary>
			private bool UpdatePositionNote() {
				if(m_markNoteId.IsNull)
					return false;

				McNotePosition note = m_markNoteId.GetObjectOfType<McNotePosition>();
				if(note == null)
					return false;

				double scale = m_distribution.DbEntity.Scale;

				// A new note without a leader gets its leader point from GetMarkNotePosition,
				// snapped onto the distribution through a geometry parameter. The note origin is
				// placed 10 times scale to the right of and above that point.
				if(note.Leader.Childs.Count == 0) {
					Matrix3d ecs;
					m_distribution.GetECS(out ecs);

					Point3d leaderPnt = GetMarkNotePosition(ecs);
					McGeomParam param = m_distribution.OnGetParamAtPoint(leaderPnt);
					param.CalculatePoint(ref leaderPnt);
					Point3d notePos = leaderPnt + new Vector3d(10 * scale, 10 * scale, 0);
					note.Origin = notePos;
					note.Leader.AddSegmentToObject(leaderPnt, param);
				} else {
					McGeomParam param = note.Leader.Childs[0].Companion;
					// An existing leader is left as placed. Only when its first segment lacks a
					// usable companion parameter (null, IsNull, or Data of 0) is the start
					// re-snapped and the parameter attached.
					if(param == null || param.IsNull || param.Data == 0) {
						Point3d leaderChildStart = note.Leader.Childs[0].Start;
						McGeomParam calcParam = m_distribution.OnGetParamAtPoint(leaderChildStart);
						if(calcParam != null) {
							calcParam.CalculatePoint(ref leaderChildStart);
							note.Leader.Childs[0].Start = leaderChildStart;
							note.Leader.Childs[0].Companion = calcParam;
						}
					}
				}
				return note.DbEntity.IsModified;
			}

			/// <summary>
			/// Only the note's Scale is kept equal to the distribution's; the write is skipped if
			/// it already matches.
			/// </summary>
			public void OnScaleChanged() {
				if(m_markNoteId.IsNull)
					return;

				McCdEntity note = m_markNoteId.GetObjectOfType<McCdEntity>();
				if(note == null)
					return;

				double scale = m_distribution.DbEntity.Scale;
				if(!Util.FEQ(scale, note.DbEntity.Scale))
					note.DbEntity.Scale = scale;
			}

			private void UpdateMarkNotePosition() {
				if(m_markNoteId.IsNull)
					return;

				// A note not hosted in a document is not repositioned.
				if(m_markNoteId.IdHostDoc.IsNull)
					return;

				Matrix3d tfm; m_distribution.GetECS(out tfm);
				double scale = m_distribution.DbEntity.Scale;
				// Position notes are only registered here; their leader is placed through
				// UpdatePositionNote.
				if(m_markNoteId.IdentifiesObjectOfType<McNotePosition>()) {
					RegObjectToUpdateDependedObject(m_distribution.ID, m_markNoteId);
				} else if(m_markNoteId.IdentifiesObjectOfType<McNoteChain>()) {
					var chainNote = m_markNoteId.GetObjectOfType<McNoteChain>();
					// The points are reversed, so index 0 is the last point along the range. The
					// origin and a zero-length first segment sit there.
					var leaderPoints = GetChainNotePoints(tfm);
					leaderPoints.Reverse();
					// Trailing segments are deleted until at most two remain. The loop also stops
					// if a deletion fails, which prevents endless looping.
					while(chainNote.Leader.Count >= 3)
						if(!chainNote.Leader.DelSegment(chainNote.Leader.Count - 1))
							break;

					chainNote.Origin = leaderPoints[0];
					var seg = chainNote.Leader.Childs[0];
					seg.Start = leaderPoints[0];
					seg.End = leaderPoints[0];

					// A single point, as in SourceObject mode, gets a second point one unit below
					// it so that at least one link is drawn.
					if(leaderPoints.Count == 1) {
						leaderPoints.Add(leaderPoints[0] - Vector3d.YAxis);
					}

					// Segment i runs from point i to point i-1, reusing existing segments and
					// appending new ones when there are too few. In FullView with 3 steps, the 4
					// points give links 1 to 3.
					for(int i = 1; i < leaderPoints.Count; i++) {
						if(chainNote.Leader.Count > i) {
							var seg2 = chainNote.Leader.Childs[i];
							seg2.End = leaderPoints[i - 1];
							seg2.Start = leaderPoints[i];
						} else {
							chainNote.Leader.AddSegment(leaderPoints[i], leaderPoints[i - 1]);
						}
					}

					chainNote.DbEntity.Update();
				} else if(m_markNoteId.IdentifiesObjectOfType<McNoteComb>()) {
					var combNote = m_markNoteId.GetObjectOfType<McNoteComb>();
					var leaderPoints = GetChainNotePoints(tfm);
					// Every comb segment is removed; the loop stops when DelSegment reports
					// failure.
					while(combNote.Leader.DelSegment(combNote.Leader.Count - 1))
						continue;

					var positions = leaderPoints.OrderByDescending(p => p.Y).ToList();

					double offsetY = 10 * scale;

					// The comb line lies 10 times scale above the highest leader point.
					double toY = positions[0].Y + offsetY;

					List<Point3d[]> notePoints = new List<Point3d[]>();

					for(int i = 0; i < leaderPoints.Count; i++) {
						var p1 = leaderPoints[i];
						// Each leader rises at 45 degrees, shifted in X by its vertical distance
						// to the comb line. With scale 1, points (0,0) and (0,50) give toY 60 and
						// ends at (60,60) and (10,60).
						var offsetX = p1.X + Math.Abs(p1.Y - toY);
						notePoints.Add(new[] { p1, new Point3d(offsetX, toY, 0) });
					}
					// Sorting by end X, largest first, makes the comb run from (60,60) to (10,60)
					// in that example, and its segments are created in the same order.
					var orderedPoints = notePoints.OrderByDescending(s => s[1].X).ToList();
					combNote.Start = orderedPoints[0][1];
					combNote.End = orderedPoints[orderedPoints.Count - 1][1];


					for(int i = 0; i < orderedPoints.Count; i++) {
						var pnts = orderedPoints[i];
						if(combNote.Leader.Count > i) {
							var seg2 = combNote.Leader.Childs[i];
							seg2.Start = pnts[0];
							seg2.End = pnts[1];
						} else {
							combNote.Leader.AddSegment(pnts[0], pnts[1]);
						}
					}
					combNote.DbEntity.Update();
				}
			}

			/// <summary>
			/// The anchor is the point of the source entity nearest to its bounding-box center,
			/// found in document coordinates and brought back to local ones. It is then carried
			/// along the trajectory to each distance.
			/// </summary>
			private List<Point3d> GetChainNotePoints(Matrix3d tfm) {
				// Определение точек стрелки линии выноски перпендикулярным методом
				BoundBlock sourceBB = m_distribution.GetSourceObjectsLocalBoundBlock();
				Point3d firstNotePoint = sourceBB.Center.TransformBy(tfm);
				Point3d newBasePoint = m_distribution.SourceDbEntity.GetNearestPoint(firstNotePoint)
					.TransformBy(tfm.Inverse());
				double rFromFirstDiapasonDist = GetDistanceFromFirstDiapason();
				List<Point3d> points = new List<Point3d>();
				switch(m_distribution.m_presentationMode) {
					case RfPresentationMode.FullView:
						// FullView gives StepsCount+1 points, one per bar, each StepLength apart.
						for(var i = 0; i < StepsCount + 1; i++) {
							Matrix3d matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist);
							points.Add(newBasePoint.TransformBy(matr));
							rFromFirstDiapasonDist += StepLength;
						}
						break;
					case RfPresentationMode.SourceObject: {
							Matrix3d matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist);
							points.Add(newBasePoint.TransformBy(matr));
							break;
						}
					// Other modes mark the range start and, if there is at least one step, the
					// range end at Length.
					default: {
							Matrix3d matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist);
							points.Add(newBasePoint.TransformBy(matr));
							if(StepsCount > 0) {
								matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist + Length);
								points.Add(newBasePoint.TransformBy(matr));
							}

							break;
						}
				}

				// All points are returned in the coordinates given by tfm.
				for(int i = 0; i < points.Count; i++) {
					points[i] = points[i].TransformBy(tfm);
				}

				return points;
			}

			private Point3d GetMarkNotePosition(Matrix3d tfm) {
				// Определение размещения выноски в зависимости от типа
				// Положение объекта пересечения с нормалью и линией выноски
				BoundBlock sourceBB = m_distribution.GetSourceObjectsLocalBoundBlock();
				// Unlike GetChainNotePoints, the anchor is moved 0.15 along Direction1 from the
				// center before the nearest point is found.
				Point3d firstNotePoint = (sourceBB.Center + sourceBB.Direction1 * 0.15).TransformBy(tfm);
				Point3d newBasePoint = m_distribution.SourceDbEntity.GetNearestPoint(firstNotePoint)
					.TransformBy(tfm.Inverse());
				double rFromFirstDiapasonDist = GetDistanceFromFirstDiapason();
				Matrix3d matr;
				switch(m_distribution.m_presentationMode) {
					case RfPresentationMode.FullView:
						// FullView points at the middle bar. With 5 steps, Math.Ceiling(2.5) is 3,
						// so the point lies 3 steps from the range start.
						matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist + Math.Ceiling(StepsCount * 0.5) * StepLength);
						break;
					case RfPresentationMode.FiniteBars:
					case RfPresentationMode.SourceObject:
						matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist);
						break;
					case RfPresentationMode.Schematic:
						matr = m_distribution.GetCurveTrajectoryMatrixAtDistance(rFromFirstDiapasonDist + SchematicBarOffset);
						break;
					// Modes not listed use the identity matrix, so the anchor is not moved along
					// the trajectory.
					default:
						matr = Matrix3d.Identity;
						break;
				}

				return newBasePoint.TransformBy(matr).TransformBy(tfm);
			}

			// Распределение может состоять из нескольких диапазонов.
			// Этот метод вычисляет расстояние этого диапазона от 
			// начала первого диапазона распределения.
			private double GetDistanceFromFirstDiapason() {
				// Sums the margins of non-first ranges up to this one and the lengths of the
				// ranges before it. Example: A is first with length 1000, B has margin 100 and
				// length 600, C has margin 150. For C this gives 1000+100+600+150 = 1850.
				double rDistance = 0;
				if(!IsFirst) {
					foreach(RfRange rng in m_distribution.m_listRanges) {
						if(!rng.IsFirst)
							rDistance += rng.Margin;
						if(rng == this)
							break;
						rDistance += rng.Length;
					}
				}
				return rDistance;
			}

			#endregion

			/// <summary>
			/// Перезаписать в диапазон зависимые объекты вызванные HostView объекта распределения.
			/// Внимание: Объект распределения должен быть модифицируемым.
			/// </summary>
			/// <param name="curVI"> Текущий HostView объекта распределения. </param>
			/// <param name="newVI"> Новый HostView объекта распределения. </param>
			internal void ChangeHostView(KmViewInstance curVI, KmViewInstance newVI) {
				// Every dimension slot ID is moved between views, null ones included; the range
				// object is not referenced by either view here.
				if(curVI != null) {
					if(!MarkNoteID.IsNull)
						curVI.DereferenceDesignObject(MarkNoteID);
					foreach(var dimId in m_listDimensionsIds)
						curVI.DereferenceDesignObject(dimId);
				}
				if(newVI != null) {
					if(!MarkNoteID.IsNull)
						newVI.ReferenceDesignObject(MarkNoteID);

					foreach(var dimId in m_listDimensionsIds)
						newVI.ReferenceDesignObject(dimId);
				}
			}

			/// <summary>
			/// Repositions the mark note, then the range object.
			/// </summary>
			internal void OnUpdate() {
				UpdateMarkNotePosition();
				UpdateRangeObjectPosition();
			}

			internal void OnErase() {
				// Companion objects that are part of a group operation in progress are not erased
				// here.
				if(!IsInGroupOperation(m_markNoteId)) Erase(m_markNoteId);
				if(!IsInGroupOperation(m_rangeObjectId)) Erase(m_rangeObjectId);

				foreach(var dimId in m_listDimensionsIds)
					if(!IsInGroupOperation(dimId)) Erase(dimId);
			}

			public hresult OnMcSerialization(McSerializationInfo info) {
				if(info == null)
					return hresult.e_InvalidArg;
				// Deserialization accepts only Major 2.
				info.Add("Major", 2);
				info.Add("Minor", 0);

				info.Add("stepCount", m_iStepsCount);
				info.Add("stepLng", m_rStepLength);
				info.Add("margin", m_rMargin);
				info.Add("schBarOff", m_rSchematicBarOffset);
				info.Add("rRngObjOffs", m_rRangeObjectOffset);

				// The hard-reference flag is set on the stored fields themselves before they are
				// written.
				m_markNoteId.IsHardRef = true;
				info.Add("markNoteId", m_markNoteId);
				m_rangeObjectId.IsHardRef = true;
				info.Add("rngObjId", m_rangeObjectId);

				info.Add("dimsIds", m_listDimensionsIds.ToArray());
				return hresult.s_Ok;
			}

			public hresult OnMcDeserialization(McSerializationInfo info) {
				if(info == null)
					return hresult.e_InvalidArg;
				// Minor is read but not compared.
				if(!info.GetValue("Major", out int major))
					return hresult.e_Fail;
				if(!info.GetValue("Minor", out int minor))
					return hresult.e_Fail;
				if(major != 2)
					return hresult.e_Fail;

				// Any missing key returns e_Fail. Fields read before it have already been
				// overwritten, because out writes straight into them.
				if(!info.GetValue("stepCount", out m_iStepsCount))
					return hresult.e_Fail;
				if(!info.GetValue("stepLng", out m_rStepLength))
					return hresult.e_Fail;
				if(!info.GetValue("margin", out m_rMargin))
					return hresult.e_Fail;
				if(!info.GetValue("schBarOff", out m_rSchematicBarOffset))
					return hresult.e_Fail;
				if(!info.GetValue("rRngObjOffs", out m_rRangeObjectOffset))
					return hresult.e_Fail;

				if(!info.GetValue("markNoteId", out m_markNoteId))
					return hresult.e_Fail;
				if(!info.GetValue("rngObjId", out m_rangeObjectId))
					return hresult.e_Fail;

				if(!info.GetValue("dimsIds", out McObjectId[] dimsIds))
					return hresult.e_Fail;
				// Copies only up to the shorter length. The list's size never changes: stored
				// extra IDs are ignored, and slots beyond the stored array keep their current IDs.
				for(int i = 0; i < Math.Min(dimsIds.Length, m_listDimensionsIds.Count); i++) {
					m_listDimensionsIds[i] = dimsIds[i];
				}

				return hresult.s_Ok;
			}
		}
	}
}
