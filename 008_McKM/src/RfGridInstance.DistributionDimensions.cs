/*
 * Holds the settings of one reinforcement distribution inside a grid, along with the dimension
 * entities and leader note tied to it. Most setters round or check the new value and ask the
 * owning grid for permission through TryModify. If allowed, they store the value and flag the grid
 * to rebuild its geometry. RebuildDimensions creates one dimension entity per needed slot when
 * that count changes, and UpdateDimensions then lays those slots out along the distribution
 * through UpdateDimensionAt. RebuildMarkNote creates a leader note bound to the grid, and
 * UpdateMarkNote re-anchors that leader when it has no curve parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Dimensions;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Text;

using static Pelvira.Util;

namespace McKM
{
	public partial class RfGridInstance : McOverlappedBase, IMcDynamicProperties, 
																		IRfGenericObjInst, 
																		IRfDependedObjectsUpdater
	{
		public partial class InnerDistribution
		{
			/// <summary>
			/// A direction pointing the same way as the distribution (positive dot product) sets
			/// the end offset; an opposite or perpendicular one sets the start offset.
			/// </summary>
			public bool SetOffsetByDirection(Vector3d dir, double value)
			{
				if(FGT(m__vDirection.DotProduct(dir), 0))
					return SetEndOffset(value);
				else
					return SetStartOffset(value);
			}

		

			/// <summary>
			/// Общее количество отрезков распределения, в том числе, дополнительный
			/// </summary>
			/// <param name="value">Новое значение</param>
			/// <returns></returns>
			public bool SetElementsCount(int value)
			{
				// The value counts every segment, including the additional one, so 1 is
				// subtracted, plus 1 more when an additional step exists. For example, 5 with a
				// nonzero additional step becomes SetStepsCount(3), and 5 without one becomes 4.
				if(value < 1 || value == ElementsCount)
					return false;

				int add = -1;
				if(!FEQ(m_rAdditionalStep, 0))
					add--;

				return SetStepsCount(value + add);
			}


			public bool SetAdditionalStep(double value)
			{
				// The sign is kept after rounding: UpdateDimensions places a negative additional
				// step before the regular steps and a positive one after them.
				value = System.Math.Round(value);

				if(FEQ(m_rAdditionalStep, value))
					return false;

				// If the grid refuses modification, the field stays unchanged and false is
				// returned; every setter below follows this order.
				if(!m__grid.TryModify())
					return false;

				m_rAdditionalStep = value;
				// Both flags are needed for the grid to regenerate with the new value; each setter
				// sets them together after storing.
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			public bool SetStepLength(double value)
			{
				// Округление длинны шага, подготавливаемое для включения в записку
				value = System.Math.Round(value);

				// Math.Round rounds midpoints to even by default, so 0.4 and 0.5 both become 0 and
				// are then rejected as non-positive.
				if(FEQ(value, m_rStep)
					|| FLE(value, 0))
					return false;

				if(!m__grid.TryModify())
					return false;

				m_rStep = value;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}

		

			public bool SetStepsCount(int value)
			{
				// Zero steps is allowed; UpdateDimensions then erases the element dimension.
				if(value < 0 || value == m_iStepsCount)
					return false;

				if(!m__grid.TryModify())
					return false;

				m_iStepsCount = value;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			public bool SetStartOffset(double value)
			{
				// Округление длин свеса арматуры
				value = System.Math.Round(value);

				// Zero is a valid offset, and a small negative input such as -0.4 rounds to zero
				// and is accepted; only values still negative after rounding are rejected.
				if(FEQ(value, m_rStartOffset)
					|| FLT(value, 0))
					return false;

				if(!m__grid.TryModify())
					return false;

				m_rStartOffset = value;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}

		

			public bool SetEndOffset(double value)
			{
				// Округление длин свеса арматуры
				value = System.Math.Round(value);

				if(FEQ(value, m_rEndOffset)
					|| FLT(value, 0))
					return false;

				if(!m__grid.TryModify())
					return false;

				m_rEndOffset = value;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			public bool SetVerticalDisplacement(double value)
			{
				// No rounding or range check here, so any value different from the current one is
				// stored, negative values included.
				if(FEQ(value, m_rVerticalDisplacement))
					return false;

				if(!m__grid.TryModify())
					return false;

				m_rVerticalDisplacement = value;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			public bool SetDirection(Vector3d value)
			{
				// An unchanged direction is rejected before the zero-length check; an accepted
				// vector is stored normalized.
				if(KmUtil.Equ(value, m__vDirection))
					return false;

				if(value.IsZeroLength(KmUtil.Tol))
					return false;

				if(!m__grid.TryModify())
					return false;

				m__vDirection = value.GetNormal();
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			/// <summary>
			/// Keeps the current diameter and picks the nearest available sizes within the given
			/// standard.
			/// </summary>
			public bool SetRfStandard(RfBarGost gost)
			{
				if(gost == null)
					return false;

				RfBarGostSizes sizes;
				if(!gost.TryGetNearestSizes(Diameter, out sizes))
					return false;

				return SetRfGostSizes(sizes);
			}

			/// <summary>
			/// Looks up the standard by name, then resolves the sizes nearest to the current
			/// diameter.
			/// </summary>
			public bool SetRfStandard(string value)
			{
				RfBarGost gost;
				if(!RfBarGost.TryGetGost(value, out gost))
					return false;

				RfBarGostSizes sizes;
				if(!gost.TryGetNearestSizes(Diameter, out sizes))
					return false;

				return SetRfGostSizes(sizes);
			}

			/// <summary>
			/// The class change is resolved inside the current standard with the current diameter,
			/// so the stored diameter may snap to the nearest size in the new class.
			/// </summary>
			public bool SetRfClass(string value)
			{
				RfBarGost gost;
				if(!RfBarGost.TryGetGost(RfStandard, out gost))
					return false;

				RfBarGostSizes sizes;
				if(!gost.TryGetNearestSizes(value, Diameter, out sizes))
					return false;

				return SetRfGostSizes(sizes);
			}

			/// <summary>
			/// The requested diameter is snapped to the nearest size in the current standard and
			/// class, so the stored value can differ from the input.
			/// </summary>
			public bool SetDiameterByGost(double value)
			{
				RfBarGost gost;
				if(!RfBarGost.TryGetGost(RfStandard, out gost))
					return false;

				RfBarGostSizes sizes;
				if(!gost.TryGetNearestSizes(RfClass, value, out sizes))
					return false;

				return SetRfGostSizes(sizes);
			}


			/// <summary>
			/// Common sink for every standard, class and diameter setter: it stores all four size
			/// fields together. It returns false for invalid sizes or when all four already match.
			/// </summary>
			public bool SetRfGostSizes(RfBarGostSizes sizes)
			{
				// NOTE: Проверка диаметра на минимальную толщину

				if(FLT(sizes.RunningMeterMass, 0)
					|| FLE(sizes.Diameter, 0))
					return false;

				if(sizes.Standard == m_sRfStandard
					&& sizes.StandardClass == m_sRfClass
					&& FEQ(sizes.Diameter, m_rDiameter)
					&& FEQ(sizes.RunningMeterMass, m_rMassPerUnit))
					return false;

				if(!m__grid.TryModify())
					return false;

				m_sRfStandard = sizes.Standard;
				m_sRfClass = sizes.StandardClass;
				m_rMassPerUnit = sizes.RunningMeterMass;
				m_rDiameter = sizes.Diameter;
				m__grid.m_StateFlags |= RfStateFlags.GeometryChanged;
				m__grid.m__bRebuildGeometry = true;
				return true;
			}


			/// <summary>
			/// Moves the dimension references from one view to another; either view may be null, in
			/// which case only the other side is processed.
			/// </summary>
			public void ChangeHostView(KmViewInstance curVI, KmViewInstance newVI)
			{
				if(curVI != null)
					foreach(McObjectId idDim in m_listDimensionsIds)
						curVI.DereferenceDesignObject(idDim);

				if(newVI != null)
					foreach(McObjectId idDim in m_listDimensionsIds)
						newVI.ReferenceDesignObject(idDim);
			}


			/// <summary>
			/// Проверяем необходимо ли строить размеры связанные с распределением, по разным критериям
			/// Выносим эти проверки в отдельную фукцию, чтобы не дублировать в двух разных
			/// </summary>
			/// <returns></returns>
			private bool IsDimensionsAcive()
			{
				// Dimensions are hidden when the grid turns them off. They are also hidden for a
				// horizontal distribution seen from above or below, and for a vertical one seen
				// from left or right.
				if(!m__grid.ShowDimensions)
					return false;

				if(m__dirEnum == RfGridDistribDirection.Horizontal)
				{
					if(m__grid.Projection == RfProjectionView.Above || m__grid.Projection == RfProjectionView.Below)
						return false;
				}
				else if(m__dirEnum == RfGridDistribDirection.Vertical)
				{
					if(m__grid.Projection == RfProjectionView.Left || m__grid.Projection == RfProjectionView.Right)
						return false;
				}

				return true;
			}

			/// <summary>
			/// Функция для вычисления максимального количества отрезков в которые разбивается распределение
			/// </summary>
			/// <returns></returns>
			public int GetMaxDimensionsCount()
			{
				// Counts slots using the same conditions UpdateDimensions uses to fill them. For
				// example, with finite bars, 3 steps of 200, an additional step of 50, a start
				// offset of 25 and no end offset, the result is 2+1+1+1=5. An additional step
				// equal to the step length adds no slot, because it is folded into the step count.
				int count = 0;
				count++;   //dimension for whole distribution
				count++;   //dimension for elements of the distribution
				if(m__grid.PresentationMode == RfPresentationMode.FiniteBars
					&& StepsCount > 1)
					count++;  //dimension for a single element
				double add_step = System.Math.Abs(m_rAdditionalStep);
				if(!FEQ(m_rAdditionalStep, 0) && !FEQ(StepLength, add_step))
					count++; //dimension for additional element
				if(!FEQ(m_rStartOffset, 0))
					count++;
				if(!FEQ(m_rEndOffset, 0))
					count++;
				return count;
			}


			/// <summary>
			/// Функция для обновления размеров -- редко, но размеры иногда не обновляются сами, если просто перерисовывать сообщением
			/// </summary>
			public void ForceUpdateDimensions()
			{
				foreach(McObjectId idDim in m_listDimensionsIds)
				{
					McDbEntity dbDim = idDim.GetObjectOfType<McDbEntity>();
					if(dbDim != null)
						dbDim.Update();
				}
			}


			public void RebuildDimensions()
			{
				// Nothing is rebuilt for an unsaved grid, during in-place or initial editing, or
				// during a graphics-only update.
				if(((McObject)m__grid).ID.IsNull)
					return;

				if(m__grid.m__bInPlaceMode || m__grid.m__bInInitialEdit)
					return;

				if(m__grid.DbEntity.IsGraphicsOnlyUpdate)
					return;

				int dimCount = GetMaxDimensionsCount();

				// проверяем необходимо ли строить размеры
				if(!IsDimensionsAcive()
					|| m__grid.DbEntity.DocumentID.IsNull
					|| m__grid.HostViewInst is KmJointInstance)
					dimCount = 0;

				// When the count already matches, existing entities and their stored line offsets
				// are kept as they are.
				if(m_listDimensionsIds.Count == dimCount)
					return;

				// Otherwise every old dimension is erased and all slots are recreated, which also
				// discards user line offsets.
				for(int i = 0; i < m_listDimensionsIds.Count; i++)
					McObjectManager.Erase(m_listDimensionsIds[i]);

				m_listDimensionsIds.Clear();
				m_listOffsetDimensions.Clear();

				for(int j = 0; j < dimCount; j++)
				{
					McLinearDimension dim = new McLinearDimension();
					var dimId = dim.ID;
					m_listDimensionsIds.Add(dimId);
					m_listOffsetDimensions.Add(0);
					// Each dimension is added to the grid's document with the grid as a reactor,
					// and is referenced by the host view when one exists.
					m__grid.DbEntity.Document.AddObject(dim.DbEntity);
					dim.DbEntity.AddReactor(m__grid.ID, false);

					var hostViewInst = m__grid.HostViewInst;
					if(hostViewInst != null)
						hostViewInst.ReferenceDesignObject(dimId);
				}
			}


			/// <summary>
			/// Сбрасывает смещение всех размерных линий в ноль
			/// И запоминает факт модификации
			/// </summary>
			public void ResetDimensionsOffset()
			{
				// Zeroed offsets make UpdateDimensionAt fall back to its default line offset for
				// every slot.
				if(!m__grid.TryModify())
					return;

				for(int i = 0; i < m_listOffsetDimensions.Count; i++)
					m_listOffsetDimensions[i] = 0;
			}

			//обновляет все размеры, связанные с распределением, в том числе размер на распределение, на шаг, на элемент и на отдельный элемент
			public bool UpdateDimensions()
			{
				if(((McObject)m__grid).ID.IsNull)
					return false;

				if(m__grid.DbEntity.IsGraphicsOnlyUpdate)
					return false;

				if(m_listDimensionsIds.Count == 0)
					return false;

				if(!IsDimensionsAcive())
					return false;

				// Slots stay empty when dimensions are inactive, so nothing is updated in that
				// case; the result tells whether any dimension entity changed.
				double scale = m__grid.DbEntity.Scale;   //коэффициент масштабирования dim для учета MarkScale
				double dScale = m__grid.DbEntity.DScale; //коэффициент масштабирования TextHeight

				Vector3d vDir = m__vDirection;

				// Local coordinates are mapped by the grid's ECS combined with its alignment
				// offset matrix.
				Matrix3d tfmDcs2Lcs;
				m__grid.GetECS(out tfmDcs2Lcs);
				tfmDcs2Lcs = m__grid.GetALigmentOffsetMatrix().PreMultiplyBy(tfmDcs2Lcs);

				double lng = GetDistribLength();

				// NOTE: размерная линия -- позиция относительно размещения, поэтому вычисляем смещение относительно размещения
				Vector3d vPerpDir = vDir.GetPerpendicularVector();

				//в плановой проекции размерные линии уходят в плоскость x,y, исправляем
				if(m__grid.Projection != RfProjectionView.None)
				{
					// In a projection view, the perpendicular is flipped to agree with the
					// alignment offset vector; when the two are orthogonal, it is replaced by
					// Vector3d.Identity.
					Vector3d vPerpDirIso = m__grid.m_aligment.GetOffsetVector(1, 1);
					double sgn = vPerpDir.DotProduct(vPerpDirIso);
					vPerpDir = FEQ(sgn, 0) ? Vector3d.Identity : vPerpDir * RfUtil.SignD(sgn);
				}

				// The first point lies half the length back from the centre and is shifted
				// sideways by half the bar length plus the vertical displacement. For example, a
				// length of 1000 and a bar length of 400 give -500 along the direction and +200
				// across it.
				Vector3d p0 = -vDir * lng * 0.5 + vPerpDir * (BarLength * 0.5 + m_rVerticalDisplacement);

				double lineOffset = scale;

				// The other dimension side mirrors only the Y component and flips the sign of
				// every line offset.
				if(m_bDimensionsSide == false)
				{
					p0.Y = -p0.Y;
					lineOffset = -scale;
				}

				Point3d pnt0 = p0.GetVectorAsPoint();

				bool bModify = false;

				int iDim = 0;
				// Slot 0 spans the whole length at 15 units; the chained dimensions follow at 10
				// units and the single-step dimension at 5. The fill order is start offset,
				// negative additional step, steps, single step, positive additional step, end
				// offset.
				UpdateDimensionAt(
					iDim++,
					vDir, pnt0, pnt0 + vDir * lng,
					lineOffset * 15,
					scale, dScale,
					tfmDcs2Lcs,
					ref bModify);

				if(!FEQ(m_rStartOffset, 0))
				{
					UpdateDimensionAt(
						iDim++,
						vDir, pnt0, pnt0 + vDir * m_rStartOffset,
						lineOffset * 10,
						scale, dScale,
						tfmDcs2Lcs,
						ref bModify);

					// The chain start advances so the next dimension begins where this one ends.
					pnt0 = pnt0 + vDir * m_rStartOffset;
				}

				double add_mod = System.Math.Abs(m_rAdditionalStep);
				// A negative additional step is dimensioned before the regular steps; a positive
				// one is handled after them.
				if(FLT(m_rAdditionalStep, 0) && !FEQ(StepLength, add_mod))
				{
					UpdateDimensionAt(
						iDim++,
						vDir, pnt0, pnt0 + vDir * add_mod,
						lineOffset * 10,
						scale, dScale,
						tfmDcs2Lcs,
						ref bModify);

					pnt0 = pnt0 + vDir * add_mod;
				}

				// Если стоит галка вкл. длину доп. шага, то добавим длину этого единичного шага к кол-ву
				int iStepsCount = StepsCount;
				// An additional step equal to the step length counts as one more step. For
				// example, 4 steps of 200 plus 200 gives the label 5x200=1000.
				if(FEQ(StepLength, add_mod))
					iStepsCount++;

				Point3d pnt1 = pnt0 + vDir * (iStepsCount * StepLength);


				var dimElems = UpdateDimensionAt(
					iDim++,
					vDir, pnt0, pnt1,
					lineOffset * 10,
					scale, dScale,
					tfmDcs2Lcs,
					ref bModify);

				// With zero steps the element dimension is erased; otherwise its text shows count,
				// floored step and floored total.
				if(dimElems != null)
				{
					// Стираем линии с нулем элементов, 
					// тем самым сохраняем
					// обратную совместимость
					if(iStepsCount == 0)
						McObjectManager.Erase(dimElems.ID);
					else
						dimElems.Text = String.Format("{0}x{1}={2}", iStepsCount, System.Math.Floor(StepLength), System.Math.Floor(StepLength * iStepsCount));
				}

				// The single-step dimension is drawn only for finite bars with more than one step,
				// starting where the steps begin.
				if(m__grid.m_presentationMode == RfPresentationMode.FiniteBars
					&& StepsCount > 1)
				{
					UpdateDimensionAt(
						iDim++,
						vDir, pnt0, pnt0 + vDir * StepLength,
						lineOffset * 5,
						scale, dScale,
						tfmDcs2Lcs,
						ref bModify);
				}

				// A positive additional step is chained after the steps' end point, and the end
				// offset then follows from there.
				if(FGT(m_rAdditionalStep, 0)
					&& !FEQ(StepLength, add_mod))
				{
					UpdateDimensionAt(
						iDim++,
						vDir, pnt1, pnt1 + vDir * add_mod,
						lineOffset * 10,
						scale, dScale,
						tfmDcs2Lcs,
						ref bModify);

					pnt1 = pnt1 + vDir * add_mod;
				}

				if(!FEQ(m_rEndOffset, 0))
				{
					UpdateDimensionAt(
						iDim++,
						vDir, pnt1, pnt1 + vDir * m_rEndOffset,
						lineOffset * 10,
						scale, dScale,
						tfmDcs2Lcs,
						ref bModify);
				}

				return bModify;
			}


			private McLinearDimension UpdateDimensionAt(
				int i,
				Vector3d direction,
				Point3d pnt1, Point3d pnt2,
				double lineOffset,
				double scale,
				double dScale,
				Matrix3d tfm,
				ref bool bModified)
			{
				// Returns null without touching anything when the slot index is out of range, the
				// id is null, the object is not a linear dimension, or it is not in a document.
				if(i < 0 || i >= m_listDimensionsIds.Count)
					return null;

				var idDim = m_listDimensionsIds[i];
				if(idDim.IsNull)
					return null;

				McLinearDimension dim = idDim.GetObjectOfType<McLinearDimension>();

				if(dim == null || dim.DbEntity.DocumentID.IsNull)
					return null;

				Vector3d vPerpDir = direction.GetPerpendicularVector();
				// The midpoint of the measured span anchors the dimension line position.
				Point3d database = pnt1 + (pnt2 - pnt1) * 0.5;

				// Отзеркаленное распределение
				if(tfm.IsMirroring())
				{
					// Under a mirroring transform, the endpoints are swapped before being
					// transformed.
					Point3d pnt = pnt1;
					pnt1 = pnt2;
					pnt2 = pnt;
				}

				// Запоминаем позу размерной линии
				Point3d textPosData = Point3d.Origin;
				// A text position the user moved is saved in the dimension's own frame before
				// geometry changes, then reapplied after, so the text follows the dimension.
				if(!dim.IsTextPositionDefault)
				{
					Matrix3d dimLinTfm = RfUtil.GetLinearDimTfm(dim);
					textPosData = dim.TextPosition.TransformBy(dimLinTfm.Inverse());
				}

				// Сначала обновляем параметры длины и масштабов
				dim.Direction = direction.TransformBy(tfm);
				dim.DbEntity.Scale = scale;
				dim.DbEntity.DScale = dScale;

				dim.SetPosition(0, pnt1.TransformBy(tfm));
				dim.SetPosition(1, pnt2.TransformBy(tfm));


				// A nonzero stored offset for this slot replaces the default, scaled by dScale
				// rather than scale.
				if(i > -1 && i < m_listOffsetDimensions.Count)
				{
					double off = m_listOffsetDimensions[i];
					if(!FEQ(off, 0))
						lineOffset = off * dScale;

				}
				dim.LinePosition = ((database) + vPerpDir * lineOffset).TransformBy(tfm);

				// Проверяем, надо ли указывать позу вдоль нормали размерной линии
				if(!dim.IsTextPositionDefault)
				{
					// Необходимо вычислить поз. в новом масштабе и новой конфигурации размерной линии
					Matrix3d dimLinTfm = RfUtil.GetLinearDimTfm(dim);
					dim.TextPosition = textPosData.TransformBy(dimLinTfm);
				}

				// Modification flags accumulate across all slots through the ref parameter.
				bModified |= dim.DbEntity.IsModified;

				return dim;
			}


			//обновляет всю нотную линию выноску на распределение
			public void RebuildMarkNote()
			{
				// The old note is erased before any further check, so a mark type of None, or a
				// position-type mark on a vertical distribution, leaves no note at all.
				if(!m__grid.TryModify())
					return;

				if(!m_markNoteId.IsNull)
				{
					McObjectManager.Erase(m_markNoteId);
					m_markNoteId = McObjectId.Null;
				}

				if(m__grid.DbEntity.DocumentID.IsNull)
					return;

				if(m__grid.m_markType == RfGridMarkType.None)
					return;

				// Выноски на поперечное распределение не отображаются в случае:
				if((m__grid.m_markType == RfGridMarkType.Position
					|| m__grid.m_markType == RfGridMarkType.NoteMark
					|| m__grid.m_markType == RfGridMarkType.NoteDenomination)
					&& m__dirEnum == RfGridDistribDirection.Vertical)
					return;

				double scale = m__grid.DbEntity.Scale;


				// Создаем новую выноску
				McNotePosition mnAdd = new McNotePosition();
				mnAdd.Arrow = Arrows.Dotsmall;
				mnAdd.DbEntity.Scale = scale;

				Matrix3d tfmDcs2Lcs;
				m__grid.GetECS(out tfmDcs2Lcs);
				Matrix3d tfmDcs2Lcs_al = m__grid.GetALigmentOffsetMatrix().PreMultiplyBy(tfmDcs2Lcs);
				Point3d pntOnCurve;
				// The anchor point comes from the grid for joint hosts. With no projection, it
				// lies along the direction at half the length minus the end offset. In a
				// projection view, it is the ECS origin.
				if(m__grid.HostViewInst is KmJointInstance)
				{
					// Получаем точку в ДСК
					m__grid.GetPoint4NoteInJointIns_dcs(out pntOnCurve);
				}
				else if(m__grid.m_projection == RfProjectionView.None)
				{
					double length = GetDistribLength() * 0.5 - EndOffset;

					// нота находится на кривой!
					pntOnCurve = Point3d.Origin + this.Direction * length;
					pntOnCurve = pntOnCurve.TransformBy(tfmDcs2Lcs_al);
				}
				else
				{
					// нота находится на кривой!
					pntOnCurve = Point3d.Origin.TransformBy(tfmDcs2Lcs);
				}

				// The point is snapped onto the grid entity; without a parameter the note is still
				// placed but its leader gets no segment.
				McGeomParam param = m__grid.DbEntity.GetParamAtPoint(pntOnCurve);
				if(param != null) // null должно быть в крайне редких случаях
					pntOnCurve = m__grid.DbEntity.GetPointAtParam(param);

				// The text is offset by 10 units times the scale in both X and Y from the anchor.
				Point3d pntTextStart = pntOnCurve + new Vector3d(10 * scale, 10 * scale, 0);

				mnAdd.Origin = pntTextStart;

				if(param != null)
					mnAdd.Leader.AddSegmentToObject(pntOnCurve, param);

				int dir = m__dirEnum.ToDistrIdx();

				// The first note string gets a reference to the grid property rfMarkValue followed
				// by the distribution index, so the note text follows that value.
				string sName = "String1";
				var str = new RichText(mnAdd.DbEntity.ObjectProperties.GetValueEx(sName, "").ToString());
				str.InsertReference(m__grid, "rfMarkValue" + dir.ToString(), sName, mnAdd);

				m__grid.DbEntity.Document.AddObject(mnAdd.DbEntity);

				// The grid becomes a reactor of the note, and the new id is stored so the next
				// rebuild can erase it.
				mnAdd.DbEntity.AddReactor(m__grid.ID, false);
				m_markNoteId = mnAdd.ID;

				KmViewInstance hostViewInst = m__grid.HostViewInst;
				if(hostViewInst != null)
					hostViewInst.ReferenceDesignObject(m_markNoteId);

				// add a reference to the second string for notemark to pointmark redraw on
				// diameter, class or step chage
				RfExtensions.UpdateMarkNoteSecondReference(m__grid, m_markNoteId, "DistrMNStr2" + dir.ToString(), IsSecondLineMarkNoteActive());
			}

			/// <summary>
			/// A mark type other than None shows a second line when it carries either the step flag
			/// or the diameter-and-class flag.
			/// </summary>
			public bool IsSecondLineMarkNoteActive()
			{
				RfGridMarkType markType = m__grid.m_markType;

				//none
				if(markType == RfGridMarkType.None)
					return false;

				//step
				if((markType & RfGridMarkType.SecondLineStep) != 0)
					return true;

				//class and diameter
				if((markType & RfGridMarkType.SecondLineDiameterClass) != 0)
					return true;

				return false;
			}

			/// <summary>
			/// если ноты нет - в файле просто будет создана новая инстанция выноски
			/// если в ноте сменили кривую - нечего не делать
			/// если в ноте сменили сторону несущую кривую - обновить вынос
			/// </summary>
			internal bool UpdateMarkNote()
			{
				// Only a leader whose first segment has no usable parameter (null, null id or zero
				// data) is re-snapped. Position-type marks use the grid's lookup, and other marks
				// use this distribution's own OnGetParamAtPoint.
				if(((McObject)m__grid).ID.IsNull)
					return false;

				if(m__grid.DbEntity.IsGraphicsOnlyUpdate)
					return false;

				if(m_markNoteId.IsNull)
					return false;

				var nt = m_markNoteId.GetObjectOfType<McNotePosition>();
				if(nt == null || nt.Leader == null || nt.Leader.Childs.Count == 0)
					return false;

				McGeomParam curParam = nt.Leader.Childs[0].Companion;
				if(curParam == null || curParam.IsNull || curParam.Data == 0)
				{
					// выноска находится на стороне
					Point3d start = nt.Leader.Childs[0].Start;

					bool isMark4Position = (m__grid.m_markType == RfGridMarkType.Position) ||
											(m__grid.m_markType == RfGridMarkType.NoteMark) ||
											(m__grid.m_markType == RfGridMarkType.NoteDenomination);

					McGeomParam pr;
					if(isMark4Position)
						pr = m__grid.OnGetParamAtPoint(start);
					else
					{
						// Только так можно рассчитать середину по длине при изменении направления распределения в плане --
						// OnGetParamAtPoint_marked не может учесть логику построения в плане
						double mps;
						pr = this.OnGetParamAtPoint(start, out mps);
					}


					if(pr != null)
					{
						pr.CalculatePoint(ref start);
						nt.Leader.Childs[0].Start = start;
						nt.Leader.Childs[0].Companion = pr;
					}
				}

				// The result reports whether the note entity was modified, including by earlier
				// changes.
				return nt.DbEntity.IsModified;
			}


			public ICollection<McDynamicProperty> GetProperties()
			{
				// Horizontal maps to index 1 and vertical to 0. Any other direction yields -1 and
				// an empty group caption.
				int direction = -1;
				string dirText = "";
				if(m__dirEnum == RfGridDistribDirection.Horizontal)
				{
					direction = 1;
					dirText = Resources.Strings.LongitudinalDistrib;
				}
				else if(m__dirEnum == RfGridDistribDirection.Vertical)
				{
					direction = 0;
					dirText = Resources.Strings.TransverseDistrib;
				}

				List<McDynamicProperty> props = new List<McDynamicProperty>();

				props.Add(GetProperty("barStandard", dirText, direction));
				props.Add(GetProperty("barClass", dirText, direction));
				props.Add(GetProperty("barDiameter", dirText, direction));

				props.Add(GetProperty("rfStepLng", dirText, direction));
				props.Add(GetProperty("rfAddStep", dirText, direction));

				// The vertical displacement property is listed only for vertical distributions,
				// giving 11 properties there and 10 otherwise.
				if(m__dirEnum == RfGridDistribDirection.Vertical)
					props.Add(GetProperty("rfVertDispl", dirText, direction));

				props.Add(GetProperty("rfElsCount", dirText, direction));
				props.Add(GetProperty("rfLOverh", dirText, direction));
				props.Add(GetProperty("rfROverh", dirText, direction));
				props.Add(GetProperty("rfMassPerUnit", dirText, direction));
				props.Add(GetProperty("rfBarLng", dirText, direction));

				return props;
			}
		}
	}
}
