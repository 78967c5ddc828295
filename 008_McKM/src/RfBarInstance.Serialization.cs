/*
 * Holds the part of the reinforcing-bar object that handles segment dimensions, versioned
 * persistence and a few object overrides. Bound dimensions are kept as ids in m_listDimensionsIds,
 * one per segment of the result polyline, so a dimension's list index is the segment it measures.
 * Sketch dimensions are built as temporary document objects, exploded into plain geometry and
 * erased straight away. State goes out through keyed MCS serialization (version 2.3) or the binary
 * stream (version 4.2). The stream readers must consume fields in exactly the order write emits
 * them.
 */
using McKM.Resources;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Dimensions;
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using static Pelvira.DatabaseServices.McEntity;
using static Pelvira.DatabaseServices.McObjectManager;
using Constants = Pelvira.Constants;

namespace McKM
{
	/// <summary>
	/// Экземпляр арматурного стержня указанной формы
	/// </summary>
	public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
	{
		#region Работа с размерами стержня

		/// <summary>
		/// Обновить один конкретный размер с указанным идентификатором DBID
		/// </summary>
		/// <param name="dimId">Ид обновляемого рзамера</param>
		private bool UpdateDimensionByID(McObjectId dimId)
		{
			// The dimension's position in m_listDimensionsIds picks the polyline segment it
			// measures; an id not in the list yields false without touching anything.
			int dimIndex = m_listDimensionsIds.FindIndex(id => id == dimId);
			if (dimIndex < 0)
				return false;

			// A dimension whose object can't be resolved, or which is not in a document, is not
			// updated.
			McDimension dim = m_listDimensionsIds[dimIndex].GetObjectOfType<McDimension>();
			if (dim is null || dim.DbEntity.DocumentID.IsNull)
				return false;

			Polyline3d resShape = GetResultShapeLocalPolyline();
			if (resShape == null)
				return false;

			// The segment comes from the local polyline, so the ECS matrix is passed to
			// UpdateDimension to place the dimension in model space.
			GetECS(out Matrix3d tfm);
			return UpdateDimension(resShape.Segments[dimIndex], dim, tfm);
		}

		/// <summary>
		/// Creates a dimension for one segment and registers it in this object's document: a linear
		/// dimension with arrows, extension lines and dimension lines hidden for a straight
		/// segment, a radial one for an arc, and null for any other curve type.
		/// </summary>
		private McDimension CreateDimension(Curve3d curve)
		{
			McDimension dimension = null;
			if (curve is LineSeg3d)
			{
				McLinearDimension linearDimension = new McLinearDimension();
				linearDimension.DimensionStyle.SetArrowType(0, Arrows.None);
				linearDimension.DimensionStyle.SetArrowType(1, Arrows.None);
				linearDimension.DimensionStyle.SetExtensionLineVisible(0, false);
				linearDimension.DimensionStyle.SetExtensionLineVisible(1, false);
				linearDimension.DimensionStyle.SetDimensionLineVisible(0, false);
				linearDimension.DimensionStyle.SetDimensionLineVisible(1, false);
				dimension = linearDimension;
			}
			else if (curve is CircArc3d)
			{
				dimension = new McRadialDimension();
			}
			if (dimension != null)
			{
				DbEntity.Document.AddObject(dimension.DbEntity);
				// Attaches this bar as a reactor so the bar is told when the dimension changes.
				dimension.DbEntity.AddReactor(ID, true);
			}
			return dimension;
		}

		/// <summary>
		/// Erases every dimension that still resolves to an entity, then empties the id list so no
		/// stale ids stay behind.
		/// </summary>
		private void ClearDimensions()
		{
			if (m_listDimensionsIds.Count == 0)
				return;

			foreach (var dimId in m_listDimensionsIds)
			{
				if (dimId.GetObject() is McEntity dim)
					dim.DbEntity.Erase();
			}
			m_listDimensionsIds.Clear();
		}

		/// <summary>
		/// Получить поэлементные размеры по заранее предопределенному шаблону
		/// </summary>
		/// <param name="bIsForContour">Расчёт размеров для контура <c>true</c>\геометрии <c>false</c></param>
		/// <param name="rDimsScale">Коэффициент размера текста и хвостовиков</param>
		/// <param name="bAngularDim">Добавлять угловые размеры</param>
		/// <param name="bExtLine">Рисовать линии-выносные</param>
		/// <returns>Графика результирующих размеров</returns>
		public List<EntityGeometry> GetSketchDimensionsGeometry(bool bIsForContour, double rDimsScale, bool bAngularDim, bool bExtLine)
		{
			// An object not yet placed in a document yields an empty list, because the temporary
			// dimensions below must be added to the document.
			var resGeoms = new List<EntityGeometry>();
			if (DbEntity.DocumentID.IsNull)
				return resGeoms;
			Polyline3d polyline = GetResultShapeLocalPolyline();
			if (polyline == null || polyline.Segments.Count == 0)
				return resGeoms;
			// The local polyline is moved into model space first, so sizes and offsets below are
			// in model units.
			GetECS(out Matrix3d mcsTfm);
			polyline.TransformBy(mcsTfm);
			BoundBlock blockBounds = polyline.OrthoBoundBlock();
			// Text height scales with the larger side of the bounding box; for a 1000 x 400 shape
			// and rDimsScale 0.01 it is 10.
			double rTextHeight = Math.Max(blockBounds.SizeByX, blockBounds.SizeByY) * rDimsScale;
			McDocument doc = DbEntity.Document;
			double rScale = mcsTfm.GetScale();
			double dScale = 1.0 / rScale;
			// The bar radius is converted by the ECS scale so it matches the transformed polyline.
			double rRad = m_rRadius * rScale;
			List<McDimension> listDims = new List<McDimension>();
			// The offset of the dimension line starts at the bar radius when measuring the contour
			// and grows by five text heights when extension lines are drawn; with rRad 6 and text
			// height 10 it becomes 56.
			double dxOffsetBase = 0.0;
			if (bIsForContour)
				dxOffsetBase = rRad;
			if (bExtLine)
				dxOffsetBase += rTextHeight * 5.0;

			// Each straight segment gets a linear dimension; its neighbours are passed only when
			// they are arcs, so the dimension can be measured to the bend.
			for (int idx = 0; idx < polyline.Segments.Count; idx++)
			{
				CircArc3d prevArc = null;
				CircArc3d nextArc = null;
				LineSeg3d curLine = polyline.Segments[idx] as LineSeg3d;
				if (idx > 0)
					prevArc = polyline.Segments[idx - 1] as CircArc3d;
				if (idx < polyline.Segments.Count - 1)
					nextArc = polyline.Segments[idx + 1] as CircArc3d;

				// Clamp-type bars shift contour endpoints the other way in
				// CreateDimensionForBarSegment.
				bool bForClamp = GetSubTypeId() == "Clamp";
				McLinearDimension dim = CreateDimensionForBarSegment(prevArc, curLine, nextArc, dxOffsetBase, rRad, bIsForContour, bForClamp);
				if (dim != null)
				{
					listDims.Add(dim);
					dim.DimensionStyle.SetExtensionLineVisible(0, bExtLine);
					dim.DimensionStyle.SetExtensionLineVisible(1, bExtLine);
					dim.DimensionStyle.SetDimensionLineVisible(0, bExtLine);
					dim.DimensionStyle.SetDimensionLineVisible(1, bExtLine);
				}
			}

			foreach (var seg in polyline.Segments)
			{
				if (seg is CircArc3d arc)
				{
					McRadialDimension dim = new McRadialDimension();

					// Тут я хочу посчитать длину дуги вдоль сегмента - иначе получим какую-то неприличную фигню неожиданно
					Interval iv = seg.GetInterval();
					// Arcs of length 5 or less get no dimension at all, neither radial nor
					// angular.
					bool bSkip = Util.FLE(seg.Length(iv.Lower, iv.Upper, KmUtil.dTol), 5);
					if (bSkip)
						continue;

					// The radial dimension is kept from here on, even if the angular one below is
					// skipped.
					listDims.Add(dim);
					Point3d ptCenter = arc.Center;
					Point3d ptMidArc = RfUtil.GetCurveMiddlePoint(arc);
					// agNormal is the unit bisector of the arc, pointing from the centre to the
					// arc's middle.
					Vector3d agNormal = (ptMidArc - ptCenter).GetNormal();
					// The dimension point moves toward the centre by the bar radius, and the text
					// sits one text height outward from that point.
					ptMidArc -= agNormal * rRad;
					Point3d ptTxt = ptMidArc + agNormal * rTextHeight;

					dim.Center = ptCenter;
					dim.Position = ptMidArc;
					dim.TextPosition = ptTxt;

					Point3d ptStart = arc.StartPoint;
					Point3d ptEnd = arc.EndPoint;
					Vector3d agStart = (ptStart - ptCenter).GetNormal();
					Vector3d agEnd = (ptEnd - ptCenter).GetNormal();
					// The sweep is measured around the arc's own normal and converted to degrees
					// for the check below.
					double arcAngle = Util.RtoA(agStart.GetAngleTo(agEnd, arc.Normal));

					// Arcs of 179 degrees or more get no angular dimension; near 180 degrees the
					// cosine below goes to zero and the vertex distance would grow without bound.
					if (Util.FGE(arcAngle, 179.0))
						continue;

					if (bAngularDim)
					{
						if (bIsForContour)
						{
							// For the contour, the angle's legs start on the inner face of the
							// bar, one radius closer to the centre.
							ptStart -= agStart * rRad;
							ptEnd -= agEnd * rRad;
						}

						McAngularDimension angDim = new McAngularDimension();
						angDim.SetPosition(0, ptStart);
						angDim.SetPosition(1, ptEnd);
						Vector3d agStartPt = ptStart - ptCenter;
						double a = agStartPt.GetAngleTo(agNormal, arc.Normal);
						// The distance r / cos(a) along the bisector lands where the tangents at
						// the arc's two ends meet, the corner of the bend; for a 90 degree arc
						// with r 10, a is 45 degrees and the vertex is about 14.14 from the
						// centre.
						double rCenter = agStartPt.Length / System.Math.Cos(a);
						angDim.Center = ptCenter + agNormal * rCenter;
						// The angle's line and text go five text heights beyond the centre, on the
						// side opposite the arc.
						angDim.LinePosition = ptCenter - agNormal * rTextHeight * 5;
						angDim.TextPosition = ptCenter - agNormal * rTextHeight * 5;
						listDims.Add(angDim);
					}
				} // if (seg is CircArc3d arc)
			} // foreach (var seg in polyline.Segments)

			// With no dimensions built, nothing is added to the document and the empty list is
			// returned.
			if (listDims.Count == 0)
				return resGeoms;

			// Each dimension is added to the document only long enough to be scaled, updated and
			// exploded into geometry, then it is erased; the caller receives only the exploded
			// primitives.
			foreach (var dim in listDims)
			{
				doc.AddObject(dim.DbEntity);
				dim.DbEntity.Scale = rTextHeight;
				// DScale gets the inverse of the ECS scale so the text size stays at rTextHeight
				// in model units.
				dim.DbEntity.DScale = dScale;
				dim.DbEntity.Update();
				var dimGeoms = dim.DbEntity.Explode();
				if (dimGeoms != null)
					resGeoms.AddRange(dimGeoms);
				dim.DbEntity.Erase();
			}
			return resGeoms;
		}

		/// <summary>
		/// Подготовить правильный линейный размер для сегмента ломанной для стержня
		/// </summary>
		/// <param name="bIsForContour">Расчёт размеров для контура <c>true</c>\геометрии <c>false</c></param>
		/// <param name="bForClamp">Расчёт размеров для клиновых анкеров</param>
		private static McLinearDimension CreateDimensionForBarSegment(CircArc3d arcStart, LineSeg3d line, CircArc3d arcEnd,
			double rExtScale, double rRadius, bool bIsForContour, bool bForClamp)
		{
			// Arcs and any other non-line segments get no linear dimension.
			if (line == null)
				return null;

			Point3d start = line.StartPoint;
			// dirSeg points from the segment's end back to its start, and dirExt defaults to a
			// perpendicular of it.
			Vector3d dirSeg = (line.StartPoint - line.EndPoint).GetNormal();
			Vector3d dirExt = dirSeg.GetPerpendicularVector();

			// delta collects the bar radius for each bend that adjoins the segment, and it is
			// added to the measured value when geometry rather than contour is measured.
			double delta = 0.0;
			if (arcStart != null)
			{
				// The start arc counts only if the point one radius from its centre along dirSeg
				// lies on the arc, that is, the arc really meets this segment there.
				Point3d ptTouchLine = arcStart.Center + dirSeg * arcStart.Radius;
				if (arcStart.IsOn(ptTouchLine, KmUtil.Tol))
				{
					// The dimension line is pushed outward from the bend centre; a matching end
					// arc below overrides this direction.
					dirExt = (line.StartPoint - arcStart.Center).GetNormal();
					start = ptTouchLine;
					// For the contour the start is shifted one bar radius along dirSeg, in the
					// opposite direction for clamps; for geometry the radius is added to the value
					// instead.
					if (bIsForContour)
					{
						if (!bForClamp)
							start += dirSeg * rRadius;
						else
							start -= dirSeg * rRadius;
					}
					else
						delta += rRadius;
				}
			}

			Point3d end = line.EndPoint;
			if (arcEnd != null)
			{
				Point3d ptTouchLine = arcEnd.Center - dirSeg * arcEnd.Radius;
				if (arcEnd.IsOn(ptTouchLine, KmUtil.Tol))
				{
					// Same test and shifts as for the start arc, with the signs reversed because
					// this bend sits at the other end of the segment.
					dirExt = (line.EndPoint - arcEnd.Center).GetNormal();
					end = ptTouchLine;
					if (bIsForContour)
					{
						if (!bForClamp)
							end -= dirSeg * rRadius;
						else
							end += dirSeg * rRadius;
					}
					else
						delta += rRadius;
				}
			}

			// The dimension line and its text sit at the segment midpoint, rExtScale away along
			// dirExt.
			Point3d ptExt = line.MidPoint + dirExt * rExtScale;

			McLinearDimension dim = new McLinearDimension();

			dim.Direction = line.Direction;
			dim.SetPosition(0, start);
			dim.SetPosition(1, end);
			dim.LinePosition = ptExt;
			dim.TextPosition = ptExt;
			// With both bends present and rRadius 6, the displayed value grows by 12.
			if (Util.FGT(delta, 0.0))
				dim.Value += delta;
			return dim;
		}

		#endregion

		#region Запуск стержня на интерактивной генерации

		/// <summary>
		/// Runs the normal edit with the initial-edit flag set only for the duration of the call,
		/// and reports a plain s_False result as an abort.
		/// </summary>
		public hresult initialEdit()
		{
			m__bInInitialEdit = true;
			hresult hres = this.OnEdit(Pelvira.Geometry.Point3d.Origin, EditFlags.None);
			m__bInInitialEdit = false;
			return hres == hresult.s_False ? hresult.e_Abort : hres;
		}

		/// <summary>
		/// Marks the dialog as closed and stops the running jig, if there is one, so interactive
		/// input ends along with the dialog.
		/// </summary>
		private void EditDialog_Closed(object sender, EventArgs e)
		{
			m_IsEditDialogClosed = true;

			if (m_jig != null)
				m_jig.Terminate();
		}
		#endregion

		#region Внешние обновления геометрии и стержня

		/// <summary>
		/// Обновить всё - привязанные размеры и изделия
		/// </summary>
		/// <returns>Внесены изменения или нет</returns>
		public bool UpdateAllDependedObjects()
		{
			bool bChanged = false;

			// The non-short-circuit | makes both updates run even when the first one already
			// reports a change.
			bChanged |= UpdateDimensions() | UpdateMarkNote();

			return bChanged;
		}

		/// <summary>
		/// Для метода резервной загрузки
		/// </summary>
		/// <returns>Получилось и нет</returns>
		public bool UpdateDependedObjects(HashSet<McObjectId> hashSet)
		{
			// A null set means nothing to update and reports no change.
			if (hashSet == null)
				return false;

			bool bChanged = false;

			// Every id is tried as a dimension; ids that are not in the dimension list are ignored
			// by UpdateDimensionByID.
			foreach (McObjectId id in hashSet)
				bChanged |= UpdateDimensionByID(id);

			// The mark note is refreshed only when its id is among the changed ids.
			if (hashSet.Contains(m_markNoteId))
				bChanged |= UpdateMarkNote();

			foreach (McObjectId id in hashSet)
				bChanged |= UpdateKnotsByID(id);

			return bChanged;
		}
		#endregion

		#region Чтение\Запись MCS

		/// <summary>
		/// Writes keyed values as version 2.3; OnMcDeserialization checks Major and gates the newer
		/// keys on Minor.
		/// </summary>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			if (info == null)
				return hresult.e_InvalidArg;

			info.Add("Major"        , 2);
			info.Add("Minor"        , 3);
			info.Add("state"        , (uint)m_StateFlags);
			info.Add("tfm"          ,       m_tfm);
			info.Add("rRadius"      ,       m_rRadius);
			info.Add("bShPrLayer"   ,       m_bShowProtectiveLayer);

			// На диске востребуем только независимый параметр - ViewType
			info.Add("viewType"     , (int)m_viewType);
			info.Add("projection"   ,       m_projection);
			info.Add("leftAnk"      ,       m_leftAnker);
			info.Add("rightAnk"     ,       m_rightAnker);
			info.Add("plShape"      ,       m_plBaseShape);
			
			// Knots are stored as a count followed by keys knot_0, knot_1 and so on.
			info.Add("knotCount"    ,       m_listKnots.Count);
			for (int idx = 0; idx < m_listKnots.Count; idx++)
				info.Add("knot_" + idx, m_listKnots[idx]);

			info.Add("dimsIds"      ,       m_listDimensionsIds.ToArray());
			// The mark-note id is flagged as a hard reference before it is stored.
			m_markNoteId.IsHardRef = true;
			info.Add("markNoteId"   ,       m_markNoteId);

			info.Add("nodeBend"     , (int)m_nodeBendMode);
			info.Add("parentObjId"  ,      m_parentObjectId);

			info.Add("markType"     , (int)m_markType);

			info.Add("standard"    , m_sStandard);
			info.Add("class"   , m_sStandardClass);

			info.Add("massPerUnit"  ,       m_rMassPerUnit);

			info.Add("IdHostView"   ,      m_IdHostView);

			//Новое в версии 2.1
			info.Add("PrLFromC"     , m_bProtLayerFromCenter);

			//Новое в версии 2.2
			info.Add("sPrLayer"     , m_sProtectiveLayer);
			info.Add("sBendFa"     , m_sBendFactor);
			//Надо для TDMS
			info.Add("rPrLayer"     , ProtectiveLayer);
			// rPrLayer, rBendCt and bBendDiam are written as derived or fixed values;
			// OnMcDeserialization does not read them back.
			info.Add("rBendCt"     , ParseDiameterFactor(m_sBendFactor));

			info.Add("bBendDiam"     , false);

			//Новое в 2.3 - магнит и идентификатор стержня как строка для ссылок с другого стержня
			info.Add("snapPar"      , m_snapParameter);
			info.Add("_strID"       , m__strID);
			return hresult.s_Ok;
		}

		/// <summary>
		/// Accepts only Major 2; each missing key makes the read fail with e_Fail, and keys added
		/// in later minors are read only when Minor says they exist, otherwise defaults are set.
		/// </summary>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			if (info == null)
				return hresult.e_InvalidArg;

			// Проверка версии и подверсии и совместимости версии
			if (!info.GetValue("Major", out int major))
				return hresult.e_Fail;
			if (!info.GetValue("Minor", out int minor))
				return hresult.e_Fail;

			if (major != 2)
				return hresult.e_Fail;

			// Устанавливаем параметры
			if (!info.GetValue("state", out uint iState))
				return hresult.e_Fail;
			m_StateFlags = (RfStateFlags)iState;
			if (!info.GetValue("tfm", out m_tfm))
				return hresult.e_Fail;
			if (!info.GetValue("rRadius", out m_rRadius))
				return hresult.e_Fail;
			if (!info.GetValue("bShPrLayer", out m_bShowProtectiveLayer))
				return hresult.e_Fail;
			if (!info.GetObject("leftAnk", m_leftAnker))
				return hresult.e_Fail;
			if (!info.GetObject("rightAnk", m_rightAnker))
				return hresult.e_Fail;

			// На диске хранится ViewType - независимый параметр
			if (!info.GetValue("viewType", out int viewType))
				return hresult.e_Fail;
			m_viewType = (ViewType)viewType;
			// Зависящий от него параметр определяется как...
			if (!info.GetValue("projection", out int projection))
				return hresult.e_Fail;
			m_projection = (RfProjectionView)projection;

			if (!info.GetValue("dimsIds", out McObjectId[] arrDimsIds))
				return hresult.e_Fail;
			m_listDimensionsIds.Clear();
			m_listDimensionsIds.AddRange(arrDimsIds);
			if (!info.GetValue("markNoteId", out m_markNoteId))
				return hresult.e_Fail;
			if (!info.GetValue("parentObjId", out m_parentObjectId))
				return hresult.e_Fail;
			if (!info.GetObject("plShape", m_plBaseShape))
				return hresult.e_Fail;

			// Knots are rebuilt from the freshly read base shape, so plShape must be read before
			// this call; stored knots then overwrite the rebuilt ones.
			RebuildKnots();
			if (!info.GetValue("knotCount", out int knotCount))
				return hresult.e_Fail;
			// Only as many stored knots as the rebuilt shape has are read; with 5 stored and 4
			// rebuilt, knot_4 is not read.
			knotCount = Math.Min(knotCount, m_listKnots.Count);
			for (int idx = 0; idx < knotCount; idx++)
				if (!info.GetObject("knot_" + idx, m_listKnots[idx]))
					return hresult.e_Fail;

			if (!info.GetValue("nodeBend", out int bend))
				return hresult.e_Fail;
			m_nodeBendMode = (NodeBendMode)bend;

			if (!info.GetValue("markType", out int markType))
				return hresult.e_Fail;
			m_markType = (RfBarMarkType)markType;

			if (!info.GetValue("standard", out m_sStandard))
				return hresult.e_Fail;
			if (!info.GetValue("class", out m_sStandardClass))
				return hresult.e_Fail;
			if (!info.GetValue("massPerUnit", out m_rMassPerUnit))
				return hresult.e_Fail;
			if (!info.GetValue("IdHostView", out m_IdHostView))
				return hresult.e_Fail;

			// Minor 0 data has no PrLFromC key, so the flag defaults to false.
			if (minor > 0)
			{
				if (!info.GetValue("PrLFromC", out m_bProtLayerFromCenter))
					return hresult.e_Fail;
			}
			else
				m_bProtLayerFromCenter = false;
			if (minor > 1)
			{
				if (!info.GetValue("sPrLayer", out m_sProtectiveLayer))
					return hresult.e_Fail;
				if (!info.GetValue("sBendFa", out m_sBendFactor))
					return hresult.e_Fail;
			}
			else
			{
				// Data older than minor 2 gets protective-layer "0" and bend factor "1.5d" as
				// defaults.
				m_sProtectiveLayer = "0";
				m_sBendFactor = "1.5d";
			}
			
			if (minor > 2)
			{
				// Параметры магнита
				if (!info.GetObject("snapPar", m_snapParameter))
					return hresult.e_Fail;
				if (!info.GetValue("_strID", out m__strID))
					return hresult.e_Fail;
				// With no command active the string id is replaced by the object's own id text,
				// whenever that id is not null.
				if (AllCurrentCommandModes == CommandMode.None)
				{
					// Новый экземпляр объекта! При создании бар он у нас один с одним идентификатором, но прочитан он
					// может быть только из чертежа через клеймо ID или из резервной копии ID. Если ID установлен, то
					// текущей строковой переменной присваиваем содержимое ID
					if (!ID.IsNull)
					{
						m__strID = ID.ToString();
					}
				}
			}
			else
			{
				m_snapParameter = new RfBarSnapParameter();
				m__strID = null;
			}
			return hresult.s_Ok;
		}

		/// <summary>
		/// Устаревшая процедура чтения стрежней
		/// </summary>
		public override hresult read(McStream S)
		{
			// The stream version picks the layout: major 3 goes to _read_3_x, 4 is read here, and
			// any other version fails.
			if (!S.GetVersion(out short sMajor, out short sMinor))
				return hresult.e_Fail;

			// sMinor is passed on because the 3.x layout also changes by minor version.
			if (sMajor == 3)
				return _read_3_x(S, sMinor);


			if (sMajor != 4)
				return hresult.e_Fail;

			S.GetUInt32(out uint iState);
			m_StateFlags = (RfStateFlags)iState;
			S.GetMatrix(ref m_tfm);
			S.GetDouble(out m_rRadius);
			S.GetBool(out m_bShowProtectiveLayer);
			m_leftAnker.read(S);
			m_rightAnker.read(S);
			
			// Считываем значения на диске
			S.GetInt(out int viewType);
			m_viewType = (ViewType)viewType;

			S.GetInt(out int projection);
			m_projection = (RfProjectionView)projection;

			// Дальше старый код

			S.GetIdArr(out McObjectId[] arrDimsId);
			m_listDimensionsIds.Clear();
			m_listDimensionsIds.AddRange(arrDimsId);
			S.GetId(ref m_markNoteId);
			S.GetId(ref m_parentObjectId);

			m_plBaseShape.read(S);
			// As in OnMcDeserialization, knots are rebuilt from the shape just read, and only the
			// smaller of the stored and rebuilt counts is read.
			RebuildKnots();
			S.GetInt(out int knotCount);
			knotCount = Math.Min(knotCount, m_listKnots.Count);
			for (int idx = 0; idx < knotCount; idx++)
				m_listKnots[idx].read(S);

			S.GetInt(out int bend);
			m_nodeBendMode = (NodeBendMode)bend;

			S.GetInt(out int markType);
			m_markType = (RfBarMarkType)markType;

			S.GetString(out m_sStandard);
			S.GetString(out m_sStandardClass);

			S.GetDouble(out m_rMassPerUnit);

			S.GetId(ref m_IdHostView);
			S.GetBool(out m_bProtLayerFromCenter);
			S.GetString(out m_sProtectiveLayer);
			S.GetString(out m_sBendFactor);
			m_snapParameter.read(S);
			S.GetString(out m__strID);
			// With no command active, the string id read from the stream is replaced by the
			// object's own id when that id is not null.
			if (AllCurrentCommandModes == CommandMode.None)
			{
				// Новый экземпляр объекта! При создании бар он у нас один с одним идентификатором, но прочитан он
				// может быть только из чертежа через клеймо ID или из резервной копии ID. Если ID установлен, то
				// текущей строковой переменной присваиваем содержимое ID
				if (!ID.IsNull)
				{
					m__strID = ID.ToString();
				}
			}
			S.GetInt(out int placeMode);
			m_placeMode = (BarPlaceMode)placeMode;
			// m_iPlacementVersion stays 0 unless the stream is minor 2 or later.
			m_iPlacementVersion = 0;
			// Hatch settings exist from minor 1 and the placement version from minor 2, matching
			// write, which always emits 4.2.
			if (sMinor >= 1)
				m_hatchSettings.read(S);
			if (sMinor >= 2)
				S.GetInt(out m_iPlacementVersion);
			S.ReadVersionBlockEnd();
			return hresult.s_Ok;
		}

		/// <summary>
		/// Reads the 3.x layout, which ends after the string id and an optional place mode, with no
		/// hatch settings or placement version; the minor argument decides whether the place mode
		/// is stored.
		/// </summary>
		private hresult _read_3_x(McStream S, int minor)
		{
			S.GetUInt32(out uint iState);
			m_StateFlags = (RfStateFlags)iState;
			S.GetMatrix(ref m_tfm);
			S.GetDouble(out m_rRadius);
			S.GetBool(out m_bShowProtectiveLayer);
			m_leftAnker.read(S);
			m_rightAnker.read(S);

			// Считываем значения на диске
			S.GetInt(out int viewType);
			m_viewType = (ViewType)viewType;

			S.GetInt(out int projection);
			m_projection = (RfProjectionView)projection;

			// Дальше старый код

			S.GetIdArr(out McObjectId[] arrDimsIds);
			m_listDimensionsIds.Clear();
			m_listDimensionsIds.AddRange(arrDimsIds);
			S.GetId(ref m_markNoteId);
			S.GetId(ref m_parentObjectId);

			m_plBaseShape.read(S);
			RebuildKnots();
			S.GetInt(out int knotCount);

			knotCount = Math.Min(knotCount, m_listKnots.Count);
			for (int idx = 0; idx < knotCount; idx++)
				m_listKnots[idx].read(S);

			S.GetInt(out int bend);
			m_nodeBendMode = (NodeBendMode)bend;

			S.GetInt(out int markType);
			m_markType = (RfBarMarkType)markType;

			S.GetString(out m_sStandard);
			S.GetString(out m_sStandardClass);

			S.GetDouble(out m_rMassPerUnit);

			S.GetId(ref m_IdHostView);
			S.GetBool(out m_bProtLayerFromCenter);
			S.GetString(out m_sProtectiveLayer);
			S.GetString(out m_sBendFactor);
			m_snapParameter.read(S);
			S.GetString(out m__strID);
			if (AllCurrentCommandModes == CommandMode.None)
			{
				// Новый экземпляр объекта! При создании бар он у нас один с одним идентификатором, но прочитан он
				// может быть только из чертежа через клеймо ID или из резервной копии ID. Если ID установлен, то
				// текущей строковой переменной присваиваем содержимое ID
				if (!ID.IsNull)
				{
					m__strID = ID.ToString();
				}
			}

			// Minor 0 data has no place mode, so it is derived: a section projection gives Pin,
			// otherwise the subtype decides, for example "Claw" gives Staple and unknown subtypes
			// give Common.
			if (minor > 0)
			{
				S.GetInt(out int placeMode);
				m_placeMode = (BarPlaceMode)placeMode;
			}
			else
			{
				// Мы вдруг обнаружили, что плейсмод можно определить только от отсутствия класса!
				if (Projection == RfProjectionView.Section)
					m_placeMode = BarPlaceMode.Pin;
				else
				{
					switch (GetSubTypeId())
					{
						case "Claw":
							m_placeMode = BarPlaceMode.Staple;
							break;
						case "Stud":
							m_placeMode = BarPlaceMode.Pin;
							break;
						case "Clamp":
							m_placeMode = BarPlaceMode.Clamp;
							break;
						default:
							m_placeMode = BarPlaceMode.Common;
							break;
					}					
				}
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Always writes version 4.2 in the order read expects for major 4; adding or moving a
		/// field here needs a matching change in read.
		/// </summary>
		public override hresult write(McStream S)
		{
			S.PutVersion(4, 2);
			S.PutUInt32((uint)m_StateFlags);
			S.PutMatrix(m_tfm);
			S.PutDouble(m_rRadius);
			S.PutBool(m_bShowProtectiveLayer);
			m_leftAnker.write(S);
			m_rightAnker.write(S);

			// На диске записываем viewType
			S.PutInt((int)m_viewType);
			// projection - только для совместимости с версией 2.2.0
			S.PutInt((int)m_projection);

			// Дальше старый код
			// Для хардреферов меняем тип перед записью и возвращаем обратно только в том случае, если установка
			// типа не привела к изменениям
			var arrDim = m_listDimensionsIds.ToArray();
			// Each id in the written array is flagged as a hard reference before the array is
			// stored.
			for (int idx = 0; idx < arrDim.Length; idx++)
			{
				McObjectId id = arrDim[idx];
				id.IsHardRef = true;
				arrDim[idx] = id;
			}
			S.PutIdArr(arrDim);

			// The two ids get opposite type modifiers, owner to mark-note label and back.
			S.PutId(m_markNoteId, McObjectId.TypeModifier.OwnerToMarkNoteLbl);
			S.PutId(m_parentObjectId, McObjectId.TypeModifier.MarkNoteLblToOwner);

			m_plBaseShape.write(S);
			S.PutInt(m_listKnots.Count);
			for (int idx = 0; idx < m_listKnots.Count; idx++)
				m_listKnots[idx].write(S);

			S.PutInt((int)m_nodeBendMode);
			S.PutInt((int)m_markType);

			S.PutString(m_sStandard);
			S.PutString(m_sStandardClass);

			S.PutDouble(m_rMassPerUnit);

			S.PutId(m_IdHostView);
			S.PutBool(m_bProtLayerFromCenter);
			S.PutString(m_sProtectiveLayer);
			S.PutString(m_sBendFactor);
			m_snapParameter.write(S);
			S.PutString(m__strID);

			S.PutInt((int)m_placeMode);

			// The hatch settings and placement version are what read expects for minors 1 and 2.
			m_hatchSettings.write(S);
			S.PutInt(m_iPlacementVersion);

			S.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}

		#endregion

		#region Перегрузки объектных методов

		/// <summary>
		/// Reports that this object persists through the McStream read and write methods shown
		/// here.
		/// </summary>
		public override bool SupportMcStreamSerialization()
			{
				return true;
			}

			/// <summary>
			/// Offers two commands, rfGetLength and stChangeView; the two trailing arguments
			/// differ, true for the first and false for the second.
			/// </summary>
			public override List<ContextMenuItem> GetContextMenu()
			{
				List<ContextMenuItem> res = new List<ContextMenuItem>();
				res.Add(new ContextMenuItem(Strings.GetLengthFromObject, "rfGetLength", 0, true));
				res.Add(new ContextMenuItem(Strings.ReassingView, "stChangeView", 0, false));

				return res;
			}

			/// <summary>
			/// Переставляет начальную точку в указанную координату
			/// </summary>
			/// <param name="pt">Новая координата начала</param>
			/// <returns>Успешно ли</returns>
			private bool InitTfmByPoint(Point3d pt)
			{
				// Nothing changes if the object can't be opened for change.
				if (!TryModify())
					return false;

				// Я тут не менял матрицу предварительного преобразования, значит, просто перенесу начало tmf на точку захвата
				Point3d ptOrg = default;
				Vector3d axX = default, axY = default, axZ = default;
				m_tfm.GetCoordinateSystem(ref ptOrg, ref axX, ref axY, ref axZ);
				// The axes are kept and only the origin moves to pt, so orientation and scale stay
				// the same.
				m_tfm = Matrix3d.SetCoordinateSystem(pt, axX, axY, axZ);

				// The shift of the origin is recorded as the base-point offset, for example
				// (3,4,0) when the origin moves from (0,0,0) to (3,4,0).
				SetBasePointOffset(pt - ptOrg);
				return true;
			}

			/// <summary>
			/// Местное преобразование, включающее пространственное преобразование и масштабирование
			/// </summary>
			/// <param name="tfm">Матрица местного преобразования</param>
			/// <returns>Успешно ли</returns>
			public bool GetInversedECS(out Matrix3d tfm)
			{
				bool b = GetECS(out Matrix3d tfInverse);
				tfm = tfInverse.Inverse();
				return b;
			}

			/// <summary>
			/// Матрица местного преобразования
			/// </summary>
			/// <param name="tfm">Матрица местного преобразования</param>
			/// <returns>Успешно ли</returns>
			public override bool GetECS(out Matrix3d tfm)
            {
				// The stored matrix is combined with a scaling by 1 / DScale about its own origin;
				// with DScale 2 local geometry is halved around that origin, and the method always
				// reports success.
				tfm = m_tfm;

				Point3d ptOrg = default;
				Vector3d axX = default, axY = default, axZ = default;
				m_tfm.GetCoordinateSystem(ref ptOrg, ref axX, ref axY, ref axZ);
				Matrix3d tfmScale = Matrix3d.Scaling(1.0 / DbEntity.DScale, ptOrg);

				tfm = tfm.PreMultiplyBy(tfmScale);

				return true;
			}

			public override void OnDraw(GeometryBuilder dc)
			{
				if (dc == null)
					return;

				// The builder and the contour list are both emptied, so each draw starts from
				// nothing.
				dc.Clear();
				// Контуры тоже сразу чистим - признак аналитического приложения использовавшего контуры
				this.Contours.Clear();
				dc.Is3d = false;

				Tolerance vTol = KmUtil.Tol;				
				
				// Для интерактивности запомним цвет!
				Color pseudoColor = m__bInPlaceMode ? Color.Green : Constants.Colors.ByObject;
				
				// По существу, это один весьма обширный оператор выбора
				List<Polyline3d> listContours;
				// All views come from GetProjectionViewGeometry; the bar is drawn green while in
				// place mode and with the object colour otherwise.
				List<EntityGeometry> geoms = GetProjectionViewGeometry(m_projection, m_viewType,
					out listContours, pseudoColor, Constants.LineWeights.ByObject, Constants.LineTypes.ByObject, vTol);

				if (geoms != null)
				{
					// Не уверен, что правильно выставляем цвет для случая с Byobject (штриховка - объектный цвет не работает)
					for(int i = 0; i < geoms.Count; i++)
					{
						var geom = geoms[i];
						dc.Color = geom.Color;
						dc.LineWidth = geom.Weight;
						dc.LineType = geom.LineType;
						dc.LineTypeScale = geom.LineTypeScale;
						// Each piece is drawn with its own colour, weight, line type and scale,
						// and receives the index i + 1, so indices start at 1.
						dc.DrawGeometry(geom, i+1);
					}
				}

				// Contours from the projection are appended after the clear above, so they hold
				// only this draw's outlines.
				if (listContours != null)
					RfExtensions.AddRange(Contours, listContours);
			}

			// Изменения в объекте возможны...
			public bool TryModify()
			{
				// The request result is ignored, so this overload always returns true.
				TryModify(0u);
				return true;
			}
		#endregion
	}
}
