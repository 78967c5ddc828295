/*
 * Builds the interactive grips of a fence section and saves its state. Each grip creator works out
 * a position in the object's own frame from m_baseLine, or from m_basePolyline in arbitrary
 * drawing mode, and maps it to world space through the ECS matrix. Each drag handler maps the
 * world offset back through the inverse ECS, applies one component of it, and clamps the result to
 * limits built from m_minLen. The handler then stores the value through SetPropertyValue and calls
 * DbEntity.Update. State is saved in two ways: OnMcSerialization writes named key/value pairs that
 * OnMcDeserialization reads back by name, while write streams fields in a fixed order that any
 * reader must follow.
 */
using System;
using System.Linq;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using McKM.Extensions;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Color = System.Drawing.Color;


namespace McKM
{
    /// <summary>
    /// Экземпляр интеллектуального объекта "Секция ограждения"
    /// </summary>
	public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst
	{
		#region CreateGrip
		/// <summary>
		/// Грипс для ширины секции
		/// </summary>
		private void CreateGripL3(GripPointsInfo info)
		{
			// The ECS maps local geometry to world space; the grip normal and direction below are
			// built from it so the grip moves in the object's plane.
			this.GetECS(out var ecs);

			var normal = Vector3d.ZAxis.TransformBy(ecs);
			// The grip slides perpendicular to the base line, because the base direction is turned
			// a quarter turn about the ECS normal.
			var direction = this.m_baseLine.Direction.TransformBy(ecs).RotateBy(Math.PI / 2, normal);

			Point3d gripPos = default;
			if (this.m_drawingMethod == DrawingMethods.Arbitrary)
			{
				// The distance along the polyline up to the end of the last span is l1 + n·l2 +
				// l3, for example 100 + 3·500 + 100 = 1700.
				var dist = this.Len_l1 + (this.m_n * this.Len_l2) + this.Len_l3;
				// On a closed polyline half an element size comes off this distance, so with an
				// element size of 50 the grip sits at 1675.
				if (this.m_basePolyline.IsClosed()) { dist -= m_dElementSize / 2d; }
				m_basePolyline.GetPointAtDist(dist, ref gripPos);
				// The tangent at the grip point replaces the base-line direction, so the slide
				// direction follows the polyline at that spot.
				this.m_basePolyline.GetFirstDeriv(gripPos, ref direction);
				direction = direction.TransformBy(ecs).RotateBy(Math.PI / 2, normal);
			}
			else
			{
				var lengths = this.CalculateLengthsForVerticalStands();
				// In straight mode the grip lies on the local X axis from the base start point,
				// using the lengths computed for vertical stands.
				gripPos = m_baseLine.StartPoint + Vector3d.XAxis * (lengths.l1 + (this.m_n * lengths.l2) + lengths.l3);
			}

			var grip = new McSmartGrip<KmFenceInst>(gripPos.TransformBy(ecs), McBaseGrip.GripAppearance.Rhombus, 0, Resources.Strings.FenceWidth_l3, Color.Cyan)
			{
				MoveGrip = this.HandleGripOperation_L3,
				Normal = normal,
				Direction = direction
			};
			info.AppendGrip(grip);
		}
		/// <summary>
		/// Грипс для длины первого отрезка
		/// </summary>
		private void CreateGripL1(GripPointsInfo info)
		{
			var ecs = Matrix3d.Identity;
			this.GetECS(out ecs);
			var normal = Vector3d.ZAxis.TransformBy(ecs);
			var direction = this.m_baseLine.Direction.TransformBy(ecs).RotateBy(Math.PI / 2, normal);
			// The first-span grip sits at distance l1 along the local X axis and is then mapped to
			// world space.
			var gripPos = this.m_baseLine.StartPoint + Vector3d.XAxis * this.CalculateLengthsForVerticalStands().l1;
			gripPos = gripPos.TransformBy(ecs);
			var grip = new McSmartGrip<KmFenceInst>(gripPos, McBaseGrip.GripAppearance.Rhombus, 0, Resources.Strings.FenceWidth_l1, Color.Cyan)
			{
				MoveGrip = this.HandleGripOperation_L1,
				Normal = normal,
				Direction = direction
			};
			info.AppendGrip(grip);
		}
		/// <summary>
		/// Грипс для перемещения первой стойки за грипс первого отрезка
		/// </summary>
		private void HandleGripOperation_L1(KmFenceInst obj, McBaseGrip grip, Vector3d offset)
		{
			obj.TryModify();
			var ecs = new Matrix3d();
			this.GetECS(out ecs);
			var invTfm = ecs.Inverse();

			var newLen = this.m_minLen;

			// расчитываем смещение
			var currLen = obj.Len_l1;
			// Only the local X part of the drag changes l1. For example, l1 = 300 and a drag of
			// −350 in X gives −50, which the next check raises to m_minLen.
			var transformedOffset = offset.TransformBy(invTfm);
			double verticalOffset = transformedOffset.X;
			currLen += verticalOffset;
			if (Util.FLE(currLen, newLen, KmUtil.dTol)) currLen = newLen;


			object rowId = null;
			// The value goes through the property setter, not the field, so the new l1 is applied
			// the way a property edit would apply it.
			obj.SetPropertyValue("l1", currLen, ref rowId);
			obj.DbEntity.Update();
		}
		/// <summary>
		/// Грипс для перемещения последней стойки за грипс последнего отрезка
		/// </summary>
		private void HandleGripOperation_L3(KmFenceInst obj, McBaseGrip grip, Vector3d offset)
		{
			if (offset.Equals(Vector3d.Identity)) return;

			this.GetECS(out var ecs);
			var invTfm = ecs.Inverse();

			// Nothing changes if the object cannot be opened for modification.
			if (!obj.TryModify()) return;
			if (m_drawingMethod == DrawingMethods.Arbitrary)
			{
				var transformedOffset = offset.TransformBy(invTfm);
				// In arbitrary mode the last polyline segment decides the new l3.
				Curve3d baseCurve = this.m_basePolyline.Segments.ToList().Last();
				var gripPos = grip.Position.TransformBy(invTfm) + transformedOffset;
				var dir = baseCurve.EndPoint - baseCurve.StartPoint;
				// A long ray starts at the segment start and runs along the segment direction, so
				// the dragged point can project past the current end.
				var line = new LineSeg3d(baseCurve.StartPoint, dir.Normal * 1e6);
				var closePos = line.ClosestPointTo(gripPos, KmUtil.Tol);
				// The new length is the distance from the segment start to the projection. For a
				// segment from (0,0,0) to (400,0,0) and a dragged point at (650,30,0), it is 650.
				var length = closePos.DistanceTo(baseCurve.StartPoint);
				double transformedLength;
				if (Util.FGE(length, this.m_minLen, KmUtil.dTol)) transformedLength = length;
				else transformedLength = this.m_minLen;
				// The change is made on a copy, and m_basePolyline is replaced only when the
				// changed copy passes IsOk.
				var newPolyline = new Polyline3d(this.m_basePolyline);
				obj.ChangeL3(ref newPolyline, transformedLength, true);
				if (newPolyline.IsOk()) obj.m_basePolyline = new Polyline3d(newPolyline);
				object rowId = null;
				obj.SetPropertyValue("l3", transformedLength, ref rowId);
				obj.DbEntity.Update();
			}
			else
			{
				// расчитываем смещение 
				var currLen = obj.Len_l3;
				var transformedOffset = offset.TransformBy(invTfm);
				double verticalOffset = transformedOffset.X;
				currLen += verticalOffset;
				if (Util.FLE(currLen, this.m_minLen, KmUtil.dTol)) currLen = this.m_minLen;
				object rowId = null;
				obj.SetPropertyValue("l3", currLen, ref rowId);
				obj.DbEntity.Update();
			}
		}
		/// <summary>
		/// Изменение количества интервалов секции
		/// </summary>
		private void HandleGripOperation_Count_n(KmFenceInst obj, McBaseGrip grip, Vector3d offset)
		{
			// The handler does nothing while l2 is at or below m_minLen.
			if (Util.FLE(m_l2, m_minLen)) return;
			obj.TryModify();
			var ecs = new Matrix3d();
			GetECS(out ecs);
			var invTfm = ecs.Inverse();
			var gripPos = grip.Position.TransformBy(invTfm);
			var gripOffset = offset.TransformBy(invTfm);
			double alignedDist;
			if (this.m_drawingMethod == DrawingMethods.Arbitrary)
			{
				var newPos = gripPos + gripOffset;
				Curve3d baseCurve = this.m_basePolyline.Segments.Last();
				var line = new Line3d(baseCurve.StartPoint, baseCurve.EndPoint);
				// The dragged point is projected onto the infinite line through the last segment.
				var closePt = line.ClosestPointTo(newPos);
				var vector = gripPos - closePt;
				var direction = baseCurve.StartPoint - baseCurve.EndPoint;
				// The sign comes from comparing the vector from that projection to the original
				// grip with the end-to-start direction. A codirectional result means the drag
				// moved forward along the segment, so the distance is positive; otherwise it is
				// negative.
				if (vector.IsCodirectionalTo(direction)) alignedDist = closePt.DistanceTo(gripPos);
				else alignedDist = -closePt.DistanceTo(gripPos);
			}
			else
			{
				// In straight mode the signed local X offset is the stretch amount.
				alignedDist = gripOffset.X;
			}

			// The signed distance is passed to _Stretch, which applies it to the section.
			obj._Stretch(alignedDist);
			obj.DbEntity.Update();
		}
		/// <summary>
		/// Грипсы для поворота линейно расположенных стоек корпусов КМ
		/// </summary>
		private void TurnGrips(GripPointsInfo info)
		{
			var color = McEntityComboBox.ColorGreen;

			this.GetECS(out var ecs);
			var pos = m_baseLine.StartPoint.TransformBy(ecs);
			// The rotation grip is placed 200 units past the total stand length along the local X
			// axis, away from the base start point.
			var offset = Vector3d.XAxis * (this.CalculateLengthsForVerticalStands().len + 200d);
			offset = offset.TransformBy(ecs);
			// AltPosition at the base start, together with DrawRubber, gives the rubber line that
			// the rotation is measured around.
			var grip = new McSmartGrip<KmFenceInst>(pos + offset, McBaseGrip.GripAppearance.Circle, 0, "", color, this.ModifyDirectionGrip)
			{
				AltPosition = this.m_baseLine.StartPoint.TransformBy(ecs),
				DrawRubber = true,
				AlignCamera = true
			};

			info.AppendGrip(grip);
		}

		/// <summary>
		/// Метод для модификации положения детали при перемещении грипса
		/// </summary>
		/// <param name="fenceInst">Объект "Секция ограждения" </param>
		/// <param name="grip">Грипс</param>
		/// <param name="offset">Смещение</param>
		private void ModifyDirectionGrip(KmFenceInst fenceInst, McBaseGrip grip, Vector3d offset)
		{
			if (offset.IsZeroLength()) return;
			fenceInst.GetECS(out var ecs);

			var altPos = grip.AltPosition;
			var pos = grip.Position;
			// pos + offset + (altPos − pos) reduces to altPos + offset, so the vector below is
			// just the drag offset.
			pos = pos + offset + (altPos - pos);

			var vector = pos - altPos;
			var dir = fenceInst.m_baseLine.Direction.TransformBy(ecs);
			// The angle runs from the world base direction to the drag vector about world Z. For a
			// direction of (1,0,0) and an offset of (0,10,0), it is π/2.
			var angle = dir.GetAngleTo(vector, Vector3d.ZAxis);
			var basePnt = fenceInst.m_baseLine.StartPoint.TransformBy(ecs);
			// The whole entity is rotated by that angle around the world-space base start point.
			var tfm = Matrix3d.Rotation(angle, Vector3d.ZAxis, basePnt);

			fenceInst.DbEntity.Transform(tfm);
			fenceInst.DbEntity.Update();
		}

		/// <summary>
		/// Создание грипсов для перемещения объекта
		/// </summary>
		/// <param name="info"></param>
		private void _MoveGrip(GripPointsInfo info)
		{
			this.GetECS(out var ecs);
			var pos = this.m_baseLine.StartPoint.TransformBy(ecs);
			info.AppendGrip(new McSmartGrip<KmFenceInst>(
				pos,
				McBaseGrip.GripAppearance.Plus,
				0,
				Resources.Strings.FenceDragAnObject,
				Color.Cyan, (obj, grip, offset_wcs) =>
				{
					// The whole entity is moved by the world offset only when it can be opened for
					// modification.
					if (obj.TryModify())
					{
						grip.AlignCamera = true;
						var tfm = Matrix3d.Displacement(offset_wcs);
						obj.DbEntity.Transform(tfm);
						obj.DbEntity.Update();
					}
				}));
		}
		/// <summary>
		/// Грипсы для изменения длины ограждения и его отдельных свойств
		/// </summary>
		private void _SideGrips(GripPointsInfo info)
		{
			GetECS(out var ecs);
			var yAxis = GetYAxisForFrontView();
			var normal = Vector3d.ZAxis.TransformBy(ecs);
			// The H and h1 grips slide perpendicular to the front-view Y axis within the ECS
			// plane.
			var dir = yAxis.TransformBy(ecs).RotateBy(Math.PI / 2, normal);
			CreateGripH(info, dir, yAxis, normal);

			// The h1 grip exists only when the intermediate element is switched on.
			if (IsIntermediateElementOn) CreateGripH1(info, dir, yAxis, normal);
		}
		/// <summary>
		/// Создание грипса для изменения свойства H
		/// </summary>
		private void CreateGripH(GripPointsInfo info, Vector3d gripsDir, Vector3d yAxis, Vector3d gripsNormal)
		{
			this.GetECS(out var ecs);
			// The inverse matrix is taken when the grip is created, and the drag handler reuses
			// it.
			var invTfm = ecs.Inverse();

			var gripPos = this.m_baseLine.StartPoint + (yAxis * this.m_H);
			gripPos = gripPos.TransformBy(ecs);

			var grip = new McSmartGrip<KmFenceInst>(gripPos, McBaseGrip.GripAppearance.Rhombus, 0,
				Resources.Strings.FenceHeight_H, Color.Cyan,
				(obj, grip, offset) =>
				{
					if (obj.TryModify())
					{
						var newLen = obj.Len_H;
						var transformedOffset = offset.TransformBy(invTfm);
						// Only the local Y part of the drag changes H. In the front view of a
						// mirrored fence the sign is flipped so the grip still follows the cursor.
						var verticalOffset = transformedOffset.Y;
						if (m_CurrentView == ViewType.Front && this.IsFenceMirrored()) verticalOffset = -verticalOffset;
						newLen += verticalOffset;
						// The lower limit for H is h1 + m_minLen, plus board_H when a board is
						// present. For example, 600 + 50 + 100 = 750.
						var minLen = obj.Len_h1 + obj.m_minLen;
						if (obj.m_isBoard) minLen += obj.m_board_H;
						if (Util.FLE(newLen, minLen, KmUtil.dTol)) newLen = minLen;
						object rowId = null;
						obj.SetPropertyValue("H", newLen, ref rowId);
						obj.DbEntity.Update();
					}
				})
			{
				Normal = gripsNormal,
				Direction = gripsDir
			};
			info.AppendGrip(grip);
		}
		/// <summary>
		/// Создание грипса для изменения свойства h1
		/// </summary>
		private void CreateGripH1(GripPointsInfo info, Vector3d gripsDir, Vector3d yAxis, Vector3d gripsNormal)
		{
			this.GetECS(out var ecs);
			var invTfm = ecs.Inverse();

			// The h1 grip sits at height H − h1 above the base start point, so h1 is measured down
			// from the top.
			var gripPos = this.m_baseLine.StartPoint + (yAxis * (this.Len_H - this.Len_h1));
			gripPos = gripPos.TransformBy(ecs);
			gripPos = (this.m_baseLine.StartPoint + (yAxis * (this.Len_H - this.Len_h1)));
			gripPos = gripPos.TransformBy(ecs);

			var grip = new McSmartGrip<KmFenceInst>(gripPos, McBaseGrip.GripAppearance.Rhombus, 0,
				Resources.Strings.FenceHeight_h1, Color.Cyan,
				(obj, grip, offset) =>
				{
					if (obj.TryModify())
					{
						var newLinLen = obj.Len_h1;
						var transformedOffset = offset.TransformBy(invTfm);
						var verticalOffset = transformedOffset.Y;
						if (m_CurrentView == ViewType.Front && this.IsFenceMirrored()) verticalOffset = -verticalOffset;
						// The offset is subtracted, so dragging the grip up makes h1 smaller.
						newLinLen -= verticalOffset;
						if (Util.FLT(newLinLen, obj.m_minLen, KmUtil.dTol)) newLinLen = obj.m_minLen;
						// h1 is kept between m_minLen and H − m_minLen, less board_H when a board
						// is present. For example, with H = 1200, a min of 50 and a board of 100,
						// the upper limit is 1050.
						var maxLen = obj.m_H - obj.m_minLen;
						if (obj.m_isBoard) maxLen -= obj.m_board_H;
						if (Util.FGT(newLinLen, maxLen, KmUtil.dTol)) newLinLen = maxLen;
						object rowId = null;
						obj.SetPropertyValue("h1", newLinLen, ref rowId);
						obj.DbEntity.Update();
					}
				})
			{
				Normal = gripsNormal,
				Direction = gripsDir
			};
			info.AppendGrip(grip);
		}
		#endregion
		#region IPlainSerializable
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			if (info == null) return hresult.e_InvalidArg;

			// A version 1.0 tag is written here, and the reader rejects any major version other
			// than 1.
			info.Add("Major", 1);
			info.Add("Minor", 0);
			info.Add("BoardTypedByUser", this.m_BoardTypedByUser);
			info.Add("board_L", this.m_board_L);
			info.Add("FenceMass", this.m_FenceMass);
			info.Add("strID", this.m__strID);
			info.Add("iPropSyncVal", this.m__iPropSyncVal);
			info.Add("IdHostView", this.m_IdHostView);
			info.Add("tfm", this.m_tfm);
			info.Add("L", this.m_L);
			info.Add("l1", this.m_l1);
			info.Add("l2", this.m_l2);
			info.Add("l3", this.m_l3);
			info.Add("l4", this.m_l4);
			info.Add("l5", this.m_l5);
			info.Add("l6", this.m_l6);
			info.Add("l7", this.m_l7);
			info.Add("l8", this.m_l8);
			info.Add("l9", this.m_l9);
			info.Add("n", this.m_n);
			info.Add("H", this.m_H);
			info.Add("h1", this.m_h1);
			info.Add("hk", this.m_hk);
			info.Add("board_H", this.m_board_H);
			info.Add("minLen", this.m_minLen);
			info.Add("isBoard", this.m_isBoard);
			info.Add("CurrentView", (int)this.m_CurrentView);

			info.Add("baseLine", this.m_baseLine);

			// Each element is written under keys el_0, el_1 and so on, in the dictionary's
			// enumeration order.
			int i = 0;
			int nElem = (this.m_PropsElements == null) ? 0 : this.m_PropsElements.Count;
			info.Add("nElem_count", nElem);
			if (nElem > 0)
			{
				foreach (var kvp in this.m_PropsElements)
				{
					string key = $"el_{i.ToString()}";
					info.Add($"{key}_secType", (int)kvp.Value.SectionType);
					info.Add($"{key}_standard", kvp.Value.Standard);
					info.Add($"{key}_typeDim", kvp.Value.TypeDim);
					info.Add($"{key}_material", kvp.Value.Material);
					info.Add($"{key}_uid", kvp.Value.UidStdPart);
					info.Add($"{key}_parCode", kvp.Value.ParCode);
					info.Add($"{key}_len", kvp.Value.Len);
					info.Add($"{key}_typeUser", kvp.Value.LenTypedByUser);
					i++;
				}
			}
			return hresult.s_Ok;
		}
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			if (info == null) return hresult.e_InvalidArg;
			int Major;
			if (!info.GetValue("Major", out Major)) return hresult.e_InvalidArg;
			int Minor;
			if (!info.GetValue("Minor", out Minor)) return hresult.e_InvalidArg;

			// A wrong major version returns e_Fail, while a missing key returns e_InvalidArg,
			// leaving any fields already read in place.
			if (Major != 1) return hresult.e_Fail;

			if (!info.GetValue("BoardTypedByUser", out m_BoardTypedByUser)) return hresult.e_InvalidArg;
			if (!info.GetValue("board_L", out m_board_L)) return hresult.e_InvalidArg;
			if (!info.GetValue("FenceMass", out m_FenceMass)) return hresult.e_InvalidArg;

			if (!info.GetValue("strID", out m__strID)) return hresult.e_InvalidArg;
			// During a move/copy command the stored string ID is replaced by this object's own ID
			// whenever that ID is set.
			if (Pelvira.DatabaseServices.McObjectManager.AllCurrentCommandModes ==
			    Pelvira.DatabaseServices.McObjectManager.CommandMode.MoveCopy)
				if (!this.ID.IsNull) m__strID = this.ID.ToString();

			if (!info.GetValue("iPropSyncVal", out m__iPropSyncVal)) return hresult.e_InvalidArg;
			if (!info.GetValue("IdHostView", out m_IdHostView)) return hresult.e_InvalidArg;
			if (!info.GetValue("tfm", out m_tfm)) return hresult.e_InvalidArg;
			if (!info.GetValue("L", out m_L)) return hresult.e_InvalidArg;
			if (!info.GetValue("l1", out m_l1)) return hresult.e_InvalidArg;
			if (!info.GetValue("l2", out m_l2)) return hresult.e_InvalidArg;
			if (!info.GetValue("l3", out m_l3)) return hresult.e_InvalidArg;
			if (!info.GetValue("l4", out m_l4)) return hresult.e_InvalidArg;
			if (!info.GetValue("l5", out m_l5)) return hresult.e_InvalidArg;
			if (!info.GetValue("l6", out m_l6)) return hresult.e_InvalidArg;
			if (!info.GetValue("l7", out m_l7)) return hresult.e_InvalidArg;
			if (!info.GetValue("l8", out m_l8)) return hresult.e_InvalidArg;
			if (!info.GetValue("l9", out m_l9)) return hresult.e_InvalidArg;
			if (!info.GetValue("n", out m_n)) return hresult.e_InvalidArg;
			if (!info.GetValue("H", out m_H)) return hresult.e_InvalidArg;
			if (!info.GetValue("h1", out m_h1)) return hresult.e_InvalidArg;
			if (!info.GetValue("hk", out m_hk)) return hresult.e_InvalidArg;
			if (!info.GetValue("board_H", out m_board_H)) return hresult.e_InvalidArg;
			if (!info.GetValue("minLen", out m_minLen)) return hresult.e_InvalidArg;
			if (!info.GetValue("isBoard", out m_isBoard)) return hresult.e_InvalidArg;
			int CurrentView;
			if (!info.GetValue("CurrentView", out CurrentView)) return hresult.e_InvalidArg;
			this.m_CurrentView = (ViewType)CurrentView;

			// The base line is read into the existing m_baseLine object.
			if (!info.GetObject("baseLine", this.m_baseLine)) return hresult.e_InvalidArg;

			int nElem = 0;
			if (!info.GetValue("nElem_count", out nElem)) return hresult.e_InvalidArg;
			if (nElem > 0)
			{
				int i = 0;
				int tmpInt;
				string tmpStr;
				// Values are read into the entries already in m_PropsElements, in their
				// enumeration order, so the stored count is not used to create or remove entries.
				// The per-element reads do not check whether each key is present.
				foreach (var kvp in this.m_PropsElements)
				{
					string key = $"el_{i.ToString()}";
					info.GetValue($"{key}_secType", out tmpInt);
					kvp.Value.SectionType = (KmObject.KmCompositeSectionType)tmpInt;
					info.GetValue($"{key}_standard", out tmpStr);
					kvp.Value.Standard = tmpStr;
					info.GetValue($"{key}_typeDim", out tmpStr);
					kvp.Value.TypeDim = tmpStr;
					info.GetValue($"{key}_material", out tmpStr);
					kvp.Value.Material = tmpStr;
					long tmpUid = 0;
					info.GetValue($"{key}_uid", out tmpUid);
					kvp.Value.UidStdPart = tmpUid;
					info.GetValue($"{key}_parCode", out tmpStr);
					kvp.Value.ParCode = tmpStr;
					double tmpDouble;
					info.GetValue($"{key}_len", out tmpDouble);
					kvp.Value.Len = tmpDouble;
					bool tmpBool;
					info.GetValue($"{key}_typeUser", out tmpBool);
					kvp.Value.LenTypedByUser = tmpBool;
					i++;
				}
			}

			return hresult.s_Ok;
		}

		public override hresult write(McStream S)
		{
			// The version written here starts a block that WriteVersionBlockEnd closes at the end,
			// and fields must be read back in exactly this order.
			S.PutVersion(2,6);

			S.PutBool(this.m_BoardTypedByUser);
			S.PutDouble(this.m_board_L);
			S.PutDouble(this.m_FenceMass);

			S.PutString(this.m__strID);

			S.PutInt(this.m__iPropSyncVal);
			S.PutId(this.m_IdHostView);
			S.PutMatrix(this.m_tfm);
			S.PutDouble(this.m_L);
			S.PutDouble(this.m_l1);
			S.PutDouble(this.m_l2);
			S.PutDouble(this.m_l3);
			S.PutDouble(this.m_l4);
			S.PutDouble(this.m_l5);
			S.PutDouble(this.m_l6);
			S.PutDouble(this.m_l7);
			S.PutDouble(this.m_l8);
			S.PutDouble(this.m_l9);
			S.PutInt(this.m_n);
			S.PutDouble(this.m_H);
			S.PutDouble(this.m_h1);
			S.PutDouble(this.m_hk);
			S.PutDouble(this.m_board_H);
			S.PutDouble(this.m_minLen);
			S.PutBool(this.m_isBoard);
			S.PutInt((int)this.m_CurrentView);

			m_baseLine.write(S);

			// A null element collection is written as a count of 0.
			int nElem = (this.m_PropsElements == null) ? 0 : this.m_PropsElements.Count;
			S.PutInt(nElem);
			if (nElem > 0)
			{
				foreach (var kvp in this.m_PropsElements)
				{
					S.PutInt((int)kvp.Value.SectionType);
					S.PutString(kvp.Value.Standard);
					S.PutString(kvp.Value.TypeDim);
					S.PutString(kvp.Value.Material);
					S.PutI64(kvp.Value.UidStdPart);
					S.PutString(kvp.Value.ParCode);
					S.PutDouble(kvp.Value.Len);
					S.PutBool(kvp.Value.LenTypedByUser);
					// The streamed form also carries each element's mark content type and mark
					// note ID, which the key/value form does not.
					S.PutInt((int)kvp.Value.MarkContentType);
					S.PutId(kvp.Value.MarkNoteId, McObjectId.TypeModifier.OpenForWrite);
				}
			}

			S.PutInt((int)this.m_boardMarkContentType);
			S.PutId(this.m_boardMarkId, McObjectId.TypeModifier.OpenForWrite);

			S.PutInt((int)this.m_presentType);

			// условное отображение типов ограждения
			S.PutInt((int)m_typeCondDisplay);

			S.PutDouble(this.m_dElementSize);

			S.PutDouble(this.m_boardThickness);
			S.PutString(this.m_sBoardMaterial);
			S.PutString(this.m_sBoardStandard);

			S.PutEnumerable(this.m_standType);//1.4
			S.PutEnumerable(this.m_drawingMethod);//1.4
			// The polyline is written only after a flag set to true, and only when the drawing
			// method is arbitrary and a polyline exists.
			var hasPolyline = this.m_drawingMethod == DrawingMethods.Arbitrary && this.m_basePolyline != null;
			S.PutBool(hasPolyline);
			if (hasPolyline) this.m_basePolyline.write(S);

			S.PutBool(this.m_bIsIntermediateElementOn);//1.6
			S.PutEnumerable(this.m_fenceMarkContentType);
			S.PutId(this.m_FenceMarkId, McObjectId.TypeModifier.OpenForWrite);

			// This closes the version block opened by PutVersion.
			S.WriteVersionBlockEnd();

			return hresult.s_Ok;
		}
		#endregion
	}
}
