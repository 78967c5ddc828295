/*
 * Builds, places and fills the leader notes ("mark notes") that label a fence's components and the
 * fence as a whole, and exposes the fence properties these notes and the stand count depend on.
 * RebuildMarkNote goes through every element name in m_PropsElements, then the board, then the
 * whole fence. Each rebuild first erases the previous note and stops there if the content type is
 * None. Otherwise it takes an anchor from a GetMarkPnt_dcs_* helper or GetPointForFenceMark,
 * copies the note from another fence or makes a new McNotePosition, adds it to the document, links
 * fence and note with reactors both ways, fills the text through a SetMarkNoteContent* method and
 * registers the note with the host view. Property setters call TryModify before they change state,
 * and TryModify(false) is used where only annotation data changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.CustomObjectBase;
using McKM.Resources;
using McKM.UI.ViewModels;
using Pelvira.Graphics;
using System.Linq;
using Pelvira.Runtime;

namespace McKM
{
	/// <summary>
	/// Ограждения и отбойники
	/// </summary>
	[CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F0EEE}", "KmFence", "McKM.Resources.Strings.resources/FenceClsName")]
	public partial class KmFenceInst : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IMcStreamSerializable
	{
		bool m__bInHostViewSelMode = false;
		//Список видов, доступных для связки
		List<KmViewInstance> m__targetViewInstancesCandidates = null;
		int m__iPropSyncVal = 0;
		string m__strID;

		private TypeElement m_HandRail;
		private TypeElement m_Stand;
		private TypeElement m_InterElement;
		/// <summary>
		/// In this part, m_l1 sets the sideways offset of front-view mark anchors. A positive m_l2
		/// or m_l3 adds stands in CountStands. m_l4 + m_l5 + m_L is the fallback intermediate
		/// element length.
		/// </summary>
		private double m_L;
		private double m_l1;
		private double m_l2;
		private double m_l3 = 0;
		private double m_l4;
		private double m_l5;
		private double m_l6;
		private double m_l7;
		private double m_l8;
		private double m_l9 = 0;
		private int m_n;
		/// <summary>
		/// m_H is the full height used by every mark anchor. A positive m_h1 means intermediate
		/// elements are drawn, and at zero or below their note is skipped. m_hk is added to m_H in
		/// StandLen.
		/// </summary>
		private double m_H;
		private double m_h1;
		private double m_hk;
		/// <summary>
		/// m_board_H sets the board note anchor height and is the middle number of
		/// BoardDimensionType.
		/// </summary>
		private double m_board_H;
		private double m_board_L;
		private bool m_BoardTypedByUser;
		private bool m_isBoard;
		private string m_sBoardStandard;
		private string m_sBoardMaterial;
		private double m_FenceMass;
		private double m_minLen = 800.0;

		/// <summary>
		/// Used only with the Arbitrary drawing method, where it gives the fence path, note
		/// directions and the fence-mark midpoint. It may be null, and every use here checks for
		/// that.
		/// </summary>
		private Polyline3d m_basePolyline;
		/// <summary>
		/// Вид на объект
		/// </summary>
		public ViewType m_CurrentView = ViewType.Side;
		private bool m__bInInitialEdit;
		/// <summary>
		/// A value of None means the board or whole-fence note is erased and not recreated.
		/// </summary>
		private FenceMarkContentType m_boardMarkContentType;
		private FenceMarkContentType m_fenceMarkContentType;
		private KmPileInst.TypeConditionalDisplay m_typeCondDisplay;
		private bool m_bIsIntermediateElementOn;
		private StandTypes m_standType;
		private DrawingMethods m_drawingMethod;

		internal bool IsCycleInsertion
		{
			get
			{
				return m_IsCycleInsertion;
			}
			set
			{
				m_IsCycleInsertion = value;
			}
		}

		internal bool IsMultipleInsertion
		{
			get
			{
				return m_IsMultipleInsertion;
			}
			set
			{
				m_IsMultipleInsertion = value;
			}
		}
		
		/// <summary>
		/// Returns false in one case only: the top view together with Arbitrary drawing and at
		/// least one arc segment in the base polyline.
		/// </summary>
		public bool IsFullViewAvailable
		{
			get
			{
				if (m_CurrentView == ViewType.Top
					&& m_drawingMethod == DrawingMethods.Arbitrary
					&& HasCurveSegments)
				{
					return false;
				}
				return true;
			}
		}
		
		/// <summary>
		/// Метод отрисовки
		/// </summary>
		public DrawingMethods DrawingMethod
		{
			get
			{
				return m_drawingMethod;
			}
			set
			{
				m_drawingMethod = value;
				// Arbitrary drawing is shown only in the top view, so choosing it also switches
				// the view. DbEntity.Update runs on every assignment, even when the value does not
				// change.
				if (value == DrawingMethods.Arbitrary)
				{//Для произвольной отрисовки надо всегда устанавливать вид сверху
					ViewTypeValue = ViewType.Top;
				}
				DbEntity.Update();
			}
		}

		//Имеются ли в базовой полилинии сегменты-дуги?
		private bool HasCurveSegments
		{
			get
			{
				if(m_basePolyline == null || m_basePolyline.Segments.Count < 1)
				{//Полилиния пустая
					return false;
				}
				// One Line3d is passed by ref to IsLinear for each segment. A segment counts as
				// curved when that call leaves the reference null.
				Line3d line = new Line3d();
				foreach (Curve3d segment in m_basePolyline.Segments)
				{
					segment.IsLinear(ref line);
					if (line == null)
					{//кривая
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Из свойства в строку
		/// </summary>
		/// <param name="markType"></param>
		/// <returns></returns>
		public string MarkContentTypeToString(FenceMarkContentType markType)
		{
			if (markType == FenceMarkContentType.Position) return Strings.Position;
			else if (markType == FenceMarkContentType.DimensionType) return Strings.DimensionType;
			else if (markType == FenceMarkContentType.Material) return Strings.Material;
			else if (markType == FenceMarkContentType.DimensionType_Material) return Strings.DimensionType + "/" + Strings.Material;
			else if (markType == FenceMarkContentType.Position_Material) return Strings.Position + "/" + Strings.Material;
			else if (markType == FenceMarkContentType.Position_DimType) return Strings.Position + "/" + Strings.DimensionType;
			//только для обвязки
			else if (markType == FenceMarkContentType.Name) return Strings.Name;
			else if (markType == FenceMarkContentType.Mark) return Strings.Mark;
			else return Strings.None;
		}
		/// <summary>
		/// Из строки в свойство
		/// </summary>
		/// <param name="strMarkType"></param>
		/// <returns></returns>
		public FenceMarkContentType StringToMarkContentType(string strMarkType)
		{
			if (strMarkType == Strings.Position) return FenceMarkContentType.Position;
			else if (strMarkType == Strings.DimensionType) return FenceMarkContentType.DimensionType;
			else if (strMarkType == Strings.Material) return FenceMarkContentType.Material;
			else if (strMarkType == Strings.DimensionType + "/" + Strings.Material) return FenceMarkContentType.DimensionType_Material;
			else if (strMarkType == Strings.Position + "/" + Strings.Material) return FenceMarkContentType.Position_Material;
			else if (strMarkType == Strings.Position + "/" + Strings.DimensionType) return FenceMarkContentType.Position_DimType;
			//только для обвязки
			else if (strMarkType == Strings.Name) return FenceMarkContentType.Name;
			else if (strMarkType == Strings.Mark) return FenceMarkContentType.Mark;
			else return FenceMarkContentType.None;
		}
		/// <summary>
		/// Заполнить информацию о типе марки
		/// Используется при смене типа марки
		/// </summary>
		/// <param name="newVal"></param>
		/// <param name="element"></param>
		/// <param name="bUpdateAllInstances"></param>
		/// <returns></returns>
		private bool SetMarkNoteTypeForElement(FenceMarkContentType newVal, TypeElement element, bool bUpdateAllInstances = false)
		{
			if (element == null)
			{
				return false;
			}
			if (element.MarkContentType == newVal)
			{//то же самое
				return true;
			}
			TryModify(false);//Изменение не затрагивает геометрию
			element.MarkContentType = newVal;
			return true;
		}

		/// <summary>
		/// Признак ручного задания количества стоек
		/// </summary>
		private bool m__bInitial_nCount_IsSet = false;

		internal void Clear_Initial_nCount_IsSet()
		{
			m__bInitial_nCount_IsSet = false;
		}

		/// <summary>
		/// Управляется из конструктора
		/// </summary>
		bool m__bInPlaceMode = false;

		McTransientGraphics m_tg = null; //вся графика (она должна помещаться в один набор одного jig)
		 bool m_IsCycleInsertion = false;
		 bool m_IsMultipleInsertion = false;
		 bool m_IsEditDialogClosed = false;
		 InputJig m_jig = null;


		/// <summary>
		/// The optional fence is passed on to every rebuild, so its notes are copied and
		/// transformed onto this fence instead of being made from default offsets. The result is
		/// always true, whatever each rebuild returns.
		/// </summary>
		public bool RebuildMarkNote(KmFenceInst fence = null)
		{
			foreach (string strElementName in m_PropsElements.Keys)
			{
				RebuildMarkNoteForElement(strElementName, fence);
			}
			RebuildMarkNoteForBoardElement(fence);
			RebuildMarkNoteForFence(fence);
			return true;
		}

		public bool RebuildMarkNoteForElement(string strElementName, KmFenceInst fenceInstOrigin = null)
		{
			if (m__bInPlaceMode)
			{
				return false;
			}
			((McEntity)this).TryModify(256u);
			if (String.IsNullOrEmpty(strElementName))
			{
				return false;
			}
			// The element's position number is refreshed before the note is built, so a Position
			// note shows the current value.
			TypeElement element = m_PropsElements[strElementName];
			element.Position = GetElementPosition(strElementName);
			if (element == null)
			{
				return false;
			}
			bool isIntermediateElement = (strElementName == Strings.FenceIntermediateElement);
			// With no intermediate band (m_h1 ≤ tolerance) the method returns here, before the
			// erase below, so any stored note id for that element is kept.
			if (isIntermediateElement && Util.FLE(m_h1, 0, KmUtil.dTol))
			{//нет промежуточных элементов, они заменены
				return false;
			}
			// The old note is erased first, so each element keeps at most one note id.
			if (!element.MarkNoteId.IsNull)
			{
				McObjectManager.Erase(element.MarkNoteId);
				element.MarkNoteId = McObjectId.Null;
			}
			// With None, the old note is gone and no new one is made; this still counts as
			// success.
			if (element.MarkContentType == FenceMarkContentType.None)
			{//то же, что и None, но для ускорения рисования
				return true;
			}
			if (m_CurrentView == ViewType.Top && strElementName != Strings.FenceHandRail)
			{
				element.ResetMarkNote(true);
			}
			double scale = McObjectManager.CurrentStyle.Scale;
			McEntity markNote = null;
			Point3d ptMarkStand = GetMarkPnt_dcs_ForElement(strElementName);
			Vector3d unitV, unitU;
			// Inside a joint view the fence's own scale replaces the style scale. The anchor moves
			// to the joint-view point whenever GetPoint4NoteInJointIns_dcs finds one.
			if (HostViewInst is KmJointInstance)
			{
				scale = DbEntity.Scale;
				Point3d ptView;
				if (GetPoint4NoteInJointIns_dcs(out ptView))
				{
					ptMarkStand = ptView;
				}
			}
			// By default the text point is anchor + 10·scale along X + 10·scale along Y. With
			// scale 1 and anchor (100, 50) it lands at (110, 60).
			unitV = Vector3d.XAxis * 10 * scale;
			unitU = Vector3d.YAxis * 10 * scale;
			// The polyline tangent at the anchor is normalized to a unit vector and then scaled to
			// 10·scale. The second offset is perpendicular to it, so the note follows the local
			// direction of the path instead of the X axis.
			if (m_CurrentView == ViewType.Top && m_drawingMethod == DrawingMethods.Arbitrary && m_basePolyline != null)//Если объект строился по точкам, то выноску нужно строить к ближайшему участку
			{
				m_basePolyline.GetFirstDeriv(ptMarkStand, ref unitV);
				unitV = unitV.Normal;//нам нужен единичный вектор
				unitV *= 10 * scale;
				unitU = unitV.GetPerpendicularVector() * 10 * scale;
			}
			// The offset is flipped to the left. A new note for the intermediate element also gets
			// Angle = π below to match that side.
			if (isIntermediateElement)
			{//Для промежуточных слева не всегда удается забраться в приемлемом положении
				unitV = -unitV;
			}
			Point3d ptText = ptMarkStand + unitV + unitU;
			McNotePosition mnpMarkStand = null;
			// When a source fence is given, its note for the same element name is cloned. If the
			// clone comes back null, a fresh note is built from the default offsets instead.
			if (fenceInstOrigin != null)
			{
				TypeElement otherElement = fenceInstOrigin.PropsElements[strElementName];
				mnpMarkStand = CopyMarkNoteFromOtherFence(fenceInstOrigin,
					otherElement.MarkNoteId, ptMarkStand, ptText);
				markNote = mnpMarkStand;
			}
			if (mnpMarkStand == null)
			{
				mnpMarkStand = new McNotePosition();
				if (HostViewInst is KmJointInstance)
				{
					mnpMarkStand.DbEntity.Scale = DbEntity.Scale;
				}
				if (isIntermediateElement)
				{
					mnpMarkStand.Angle = Math.PI;
				}
				mnpMarkStand.Origin = ptText;
				// If the anchor lies on the fence geometry, the leader is attached to that
				// geometry parameter. Otherwise it is a plain segment from the anchor to the text
				// point.
				McGeomParam paramVert = DbEntity.GetParamAtPoint(ptMarkStand);
				if (paramVert != null)
				{
					mnpMarkStand.Leader.AddSegmentToObject(ptMarkStand, paramVert);
				}
				else
				{
					mnpMarkStand.Leader.AddSegment(ptMarkStand, ptText);
				}
				mnpMarkStand.Arrow = Arrows.None;
				markNote = mnpMarkStand;
			}
			// If the note cannot be added, the method returns false and the element keeps the null
			// id set above.
			if (!McObjectManager.Add2Document(mnpMarkStand.DbEntity))
			{
				return false;
			}
			if (markNote != null)
			{
				// The reactors run both ways: the fence registers the note and the note registers
				// the fence. The text is filled only after the id is stored, because
				// SetMarkNoteContentForElement reads element.MarkNoteId.
				element.MarkNoteId = ((McObject)markNote).ID;
				DbEntity.AddReactor(element.MarkNoteId, true);
                mnpMarkStand.DbEntity.AddReactor(ID, true);
				SetMarkNoteContentForElement(element);
				KmViewInstance viewInst = HostViewInst;
				if (viewInst != null)
				{
					viewInst.ReferenceDesignObject(element.MarkNoteId);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null when the id does not resolve to an McNotePosition or the clone is not an
		/// McDbEntity. The attach and shelf points passed in are used only when the leader segment
		/// is rebuilt below.
		/// </summary>
		McNotePosition CopyMarkNoteFromOtherFence(KmFenceInst fenceInstOrigin,
			McObjectId markNoteId, Point3d ptAttach, Point3d ptShelf)
		{
			McNotePosition mnpResult = null;
			McNotePosition mnpMarkStand = markNoteId.GetObject()
				as McNotePosition;
			if (mnpMarkStand != null)
			{
				McDbEntity mnpClone = mnpMarkStand.DbEntity
                    .Clone() as McDbEntity;
				if (mnpClone != null)
				{
					// The "true" matrix moves the whole clone from the source fence to this one.
					// The "false" matrix is used only to test for mirroring and to move the
					// leader's start point.
					Matrix3d matFromAtoB = KmUtil.GetMatrixFromTo(
						fenceInstOrigin, this, true);
					mnpClone.Transform(matFromAtoB);
					mnpResult = mnpClone.Entity as McNotePosition;
					if (mnpResult.Leader.Count > 0)
					{
						McBLSegmentList childs = mnpResult.Leader.Childs;
						if (childs.Count > 0)
						{
							Matrix3d matEnds = KmUtil.GetMatrixFromTo(fenceInstOrigin, this, false);
							// Under a mirror the source leader's start is transformed directly,
							// the origin is put at that point plus the source leader vector, and
							// the angle is reflected as π − angle, so an angle of 0 becomes π.
							if(matEnds.IsMirroring())//Отражение, координаты конечной точки трансформируем и свою добавляем
							{
								McBLSegmentList childs1 = mnpMarkStand.Leader.Childs;
								if(childs1.Count > 0)
								{
									ptAttach = childs1[0].Start.TransformBy(matEnds);
								}
								Vector3d vV = childs1[0].End - childs1[0].Start;
								mnpResult.Origin = ptAttach + vV;
								mnpResult.Angle = Math.PI - mnpResult.Angle;
							}
							else
							{
								ptAttach = childs[0].Start;
							}
							// The first leader segment is removed and re-added below, so the
							// leader is tied to this fence's geometry instead of the source's.
							mnpResult.Leader.DelSegment(0);
						}
					}
					McGeomParam paramVert = DbEntity.GetParamAtPoint(ptAttach);
					if (paramVert != null)
					{
						mnpResult.Leader.AddSegmentToObject(ptAttach,
							paramVert);
					}
					else
					{
						mnpResult.Leader.AddSegment(ptAttach, ptShelf);
					}
				}
			}
			return mnpResult;
		}

		/// <summary>
		/// An empty or unknown element name returns the origin point untransformed. Each branch
		/// returns a point already moved from entity coordinates into world coordinates.
		/// </summary>
		private Point3d GetMarkPnt_dcs_ForElement(string strElementName)
		{
			Point3d pnt3d = Point3d.Origin;
			if (String.IsNullOrEmpty(strElementName))
			{
				return pnt3d;
			}
			if (strElementName == Strings.FenceHandRail)
			{
				pnt3d = GetMarkPnt_dcs_ForHandRail();
			}
			else if (strElementName == Strings.FenceStand)
			{
				pnt3d = GetMarkPnt_dcs_ForStand();
			}
			else if (strElementName == Strings.FenceIntermediateElement)
			{
				pnt3d = GetMarkPnt_dcs_ForInterElement();
			}
			else if (strElementName == Strings.FenceBoardElement)
			{
				pnt3d = GetMarkPnt_dcs_ForBoardElement();
			}
			return pnt3d;
		}

		private Point3d GetMarkPnt_dcs_ForStand()
		{
			Matrix3d fromECStoWCS;
            this.GetECS(out fromECStoWCS);
			// With intermediate elements the anchor sits at m_H − m_h1/2, otherwise at m_H/2. For
			// m_H = 1100 and m_h1 = 400 that is 900; with m_h1 = 0 it is 550.
			Vector3d vHeight = GetYAxisForFrontView() * (m_h1 > KmUtil.dTol ? m_H - m_h1 / 2.0 : m_H / 2.0);//Для промежуточных элементов берем точкой выноски на осевой линии
			Vector3d vLen2 = Vector3d.XAxis * m_l1;
			Point3d pnt3d = m_baseLine.StartPoint + vHeight;
			if (m_CurrentView == ViewType.Front)
			{
				pnt3d = pnt3d + vLen2;
			}

			pnt3d = pnt3d.TransformBy(fromECStoWCS);
			return pnt3d;
		}
		/// <summary>
		/// In the side view the height uses the plain Y axis. The front view uses
		/// GetYAxisForFrontView and also shifts by half of m_l1. The top view adds no height, and
		/// with Arbitrary drawing it starts from the polyline's first point.
		/// </summary>
		private Point3d GetMarkPnt_dcs_ForHandRail()
		{
			Matrix3d fromECStoWCS;
            this.GetECS(out fromECStoWCS);
			Vector3d vLen2 = Vector3d.XAxis * m_l1 / 2.0;
			Vector3d vHeight = GetYAxisForFrontView() * m_H;
			Point3d pnt3d = m_baseLine.StartPoint;
			if (m_drawingMethod == DrawingMethods.Arbitrary && m_CurrentView == ViewType.Top)
			{
				if (m_basePolyline != null)
				{
					pnt3d = m_basePolyline.StartPoint;
				}
			}
			if (m_CurrentView == ViewType.Side)
			{
				pnt3d = pnt3d + Vector3d.YAxis * m_H;
			}
			if (m_CurrentView == ViewType.Front)
			{
				pnt3d = pnt3d + GetYAxisForFrontView() * m_H;//вид спереди
				pnt3d = pnt3d + vLen2;
			}

			pnt3d = pnt3d.TransformBy(fromECStoWCS);
			return pnt3d;
		}

		private Point3d GetMarkPnt_dcs_ForInterElement()
		{
			Matrix3d fromECStoWCS;
            this.GetECS(out fromECStoWCS);
			// The anchor is at m_H − m_h1 on the start side, so m_H = 1100 and m_h1 = 400 give
			// 700. In the front view it also shifts by m_l1/2.
			Vector3d vHeight = GetYAxisForFrontView() * (m_H - m_h1);
			Vector3d vLen2 = Vector3d.XAxis * m_l1 / 2.0;
			Point3d pnt3d = m_baseLine.StartPoint + vHeight;//Слева от первой стойки
			if (m_CurrentView == ViewType.Front)
			{
				pnt3d = pnt3d + vLen2;
			}

			pnt3d = pnt3d.TransformBy(fromECStoWCS);
			return pnt3d;
		}

		private Point3d GetMarkPnt_dcs_ForBoardElement()
		{
			Matrix3d fromECStoWCS;
            this.GetECS(out fromECStoWCS);
			// The anchor is at board height, and in the front view it also shifts by a third of
			// m_l1.
			Vector3d vHeight = GetYAxisForFrontView() * m_board_H;
			Vector3d vLen2 = Vector3d.XAxis * m_l1 / 3.0;
			Point3d pnt3d = m_baseLine.StartPoint + vHeight;
			if (m_CurrentView == ViewType.Front)
			{
				pnt3d = pnt3d + vLen2;
			}

			pnt3d = pnt3d.TransformBy(fromECStoWCS);
			return pnt3d;
		}

		/// <summary>
		/// This follows the same erase, anchor, copy-or-create, add, link and fill steps as the
		/// element notes, but stores the id through BoardMarkId, whose setter calls
		/// TryModify(false).
		/// </summary>
		public bool RebuildMarkNoteForBoardElement(KmFenceInst fenceInstOrigin = null)
		{
			if (!m_boardMarkId.IsNull)
			{
				McObjectManager.Erase(m_boardMarkId);
				m_boardMarkId = McObjectId.Null;
			}
			if (m_boardMarkContentType == FenceMarkContentType.None)
			{//то же, что и None, но для ускорения рисования
				return true;
			}
			double scale = McObjectManager.CurrentStyle.Scale;
			McEntity markNote = null;
			Point3d ptMarkStand = GetMarkPnt_dcs_ForElement(Strings.FenceBoardElement);
            if (HostViewInst is KmJointInstance)
            {
                scale = DbEntity.Scale;
				Point3d ptView;
				if(GetPoint4NoteInJointIns_dcs(out ptView))
				{
					ptMarkStand = ptView;
				}
            }
			// The text point is anchor − 10·scale along X + 8·scale along Y, so with scale 1 the
			// anchor (0, 0) gives (−10, 8). There is no tangent adjustment for the board note.
			Vector3d unitV = Vector3d.XAxis * 10 * scale;
			Vector3d unitU = Vector3d.YAxis * 8 * scale;
			unitV = -unitV;//Для щита слева удается поместить выноску без пересечения со стойкой
			Point3d ptText = ptMarkStand + unitV + unitU;//выноска начинается в правом верхнем углу выбранного элемента
			McNotePosition mnpMarkStand = null;
			if(fenceInstOrigin != null)
			{
				mnpMarkStand = CopyMarkNoteFromOtherFence(fenceInstOrigin,
					fenceInstOrigin.BoardMarkId, ptMarkStand, ptText);
				markNote = mnpMarkStand;
			}
			if(mnpMarkStand == null)
			{
				mnpMarkStand = new McNotePosition();
				if (HostViewInst is KmJointInstance)
				{
					mnpMarkStand.DbEntity.Scale = DbEntity.Scale;
				}
				//выноска горизонтальная, расположена справа от объекта по середине
				mnpMarkStand.Angle = Math.PI;
				mnpMarkStand.Origin = ptText;
				//выноска прямая
				McGeomParam paramVert = DbEntity.GetParamAtPoint(ptMarkStand);
				if (paramVert != null)
				{
					mnpMarkStand.Leader.AddSegmentToObject(ptMarkStand, paramVert);
				}
				else
				{
					mnpMarkStand.Leader.AddSegment(ptMarkStand, ptText);
				}
				mnpMarkStand.Arrow = Arrows.None;
				markNote = mnpMarkStand;
			}
			if (!McObjectManager.Add2Document(mnpMarkStand.DbEntity))
			{
				return false;
			}
			if (markNote != null)
			{
				BoardMarkId = ((McObject)markNote).ID;
				DbEntity.AddReactor(BoardMarkId, true);
                mnpMarkStand.DbEntity.AddReactor(this.ID, true);
				//импорт данных в запись
				SetMarkNoteContentForBoardElement();
				KmViewInstance viewInst = HostViewInst;
				if (viewInst != null)
				{
					viewInst.ReferenceDesignObject(BoardMarkId);
				}
			}
			return true;
		}

		/// <summary>
		/// Перелестроить выноску для всего ограждения
		/// Пока условие, что выноска для всего ограждения только одна.
		/// </summary>
		/// <param name="fence"></param>
		private void RebuildMarkNoteForFence(KmFenceInst fence = null)
		{
			// The field is changed directly here, not through the FenceMarkId setter, so this
			// erase does not call TryModify.
			if (!m_FenceMarkId.IsNull)
			{
				McObjectManager.Erase(m_FenceMarkId);
				m_FenceMarkId = McObjectId.Null;
			}
			if (m_fenceMarkContentType == FenceMarkContentType.None)
			{//то же, что и None, но для ускорения рисования
				return;
			}
			CreateMarkNoteForFence(fence);
		}

		/// <summary>
		/// Создать выносное обозначение для всего ограждения
		/// </summary>
		private void CreateMarkNoteForFence(KmFenceInst fenceInstOrigin)
		{
			double scale = McObjectManager.CurrentStyle.Scale;
			McEntity markNote = null;
			// Unlike element notes, the tangent below replaces the flipped X offset, and the
			// perpendicular part is scaled by 8 rather than 10.
			Vector3d unitV = Vector3d.XAxis * 10 * scale;
			Vector3d unitU = Vector3d.YAxis * 8 * scale;
			unitV = -unitV;
			Point3d ptMarkStand = GetPointForFenceMark();//точка расположения размерной линии
			if (m_CurrentView == ViewType.Top && m_drawingMethod == DrawingMethods.Arbitrary && m_basePolyline != null)
			{
				m_basePolyline.GetFirstDeriv(ptMarkStand, ref unitV);
				unitV = unitV.Normal;
				unitV *= 10 * scale;
				unitU = unitV.GetPerpendicularVector() * 8 * scale;
			}
			Point3d ptText = ptMarkStand + unitV + unitU;//выноска начинается в правом верхнем углу выбранного элемента
			McNotePosition mnpMarkStand = null;
			if (fenceInstOrigin != null)
			{
				mnpMarkStand = CopyMarkNoteFromOtherFence(fenceInstOrigin,
					fenceInstOrigin.FenceMarkId, ptMarkStand, ptText);
				markNote = mnpMarkStand;
			}
			if (mnpMarkStand == null)
			{
				mnpMarkStand = new McNotePosition();
				if (HostViewInst is KmJointInstance)
				{
					mnpMarkStand.DbEntity.Scale = DbEntity.Scale;
				}
				//выноска горизонтальная, расположена справа от объекта по середине
				mnpMarkStand.Angle = Math.PI;
				mnpMarkStand.Origin = ptText;
				//выноска прямая
				McGeomParam paramVert = DbEntity.GetParamAtPoint(ptMarkStand);
				if (paramVert != null)
				{
					mnpMarkStand.Leader.AddSegmentToObject(ptMarkStand, paramVert);
				}
				else
				{
					mnpMarkStand.Leader.AddSegment(ptMarkStand, ptText);
				}
				mnpMarkStand.Arrow = Arrows.None;
				markNote = mnpMarkStand;
			}

			// The id is stored whatever Add2Document returns.
			McObjectManager.Add2Document(mnpMarkStand.DbEntity);
			if (markNote != null)
			{
				m_FenceMarkId = ((McObject)markNote).ID;
				DbEntity.AddReactor(m_FenceMarkId, true);
                mnpMarkStand.DbEntity.AddReactor(this.ID, true);
				//импорт данных в запись
				SetMarkNoteContentForFence();
				KmViewInstance viewInst = HostViewInst;
				if (viewInst != null)
				{
					viewInst.ReferenceDesignObject(m_FenceMarkId);
				}
			}
		}

		/// <summary>
		/// With Arbitrary drawing and a non-empty polyline the anchor is the midpoint by length, so
		/// a length of 6000 gives the point at 3000. Otherwise the view decides the anchor. The ECS
		/// transform is then applied to every branch, the polyline point included.
		/// </summary>
		private Point3d GetPointForFenceMark()
		{
			Point3d pnt3d = new Point3d();
			if(m_drawingMethod == DrawingMethods.Arbitrary && m_basePolyline != null && m_basePolyline.Length > 0)
			{
				m_basePolyline.GetPointAtDist(m_basePolyline.Length / 2, ref pnt3d);
			}
			else if (m_CurrentView == ViewType.Side)
			{//базовая линия проходит через все ограждения вида сбоку, как у подпорных стенок
				pnt3d = m_baseLine.StartPoint;
			}
			else if (m_CurrentView == ViewType.Front)
			{
				pnt3d = new Point3d(Len_L / 2.0, 0.0, 0.0);
				Matrix3d trans;
				trans = Matrix3d.Displacement(GetYAxisForFrontView() * Len_H);//вид спереди
				pnt3d = pnt3d.TransformBy(trans);
			}
			else
			{
				pnt3d = new Point3d(Len_L / 2.0, 0.0, 0.0);
			}
			Matrix3d ecs;
            this.GetECS(out ecs);
			pnt3d = pnt3d.TransformBy(ecs);
			return pnt3d;
		}

		private void SetMarkNoteContentForFence()
		{
			if (m_FenceMarkId.IsNull)
			{
				return;
			}
			// Only the first line is set for the fence note; its content type only decides whether
			// the note exists.
			string firstLine = MetaFence.PartPosition;
			McNotePosition markNote = m_FenceMarkId.GetObjectOfType<McNotePosition>();
			if (markNote != null)
			{
				markNote.FirstLine = firstLine;
			}
		}
		public string BoardDimensionType
		{
			get
			{
				// Formats as "-thickness x height x length". For example, thickness 4, height 150
				// and length 2000 give "-4x150x2000".
				string strFormat = $"-{m_boardThickness}x{m_board_H}x{Board_L}";
				return strFormat;
			}
		}
		/// <summary>
		/// Конструктивная схема стоек ограждения: облегченная или обычная
		/// </summary>
		public StandTypes FenceStandType
		{
			get
			{
				return m_standType;
			}
			set
			{
				// An unchanged value does nothing. If TryModify refuses, the old value is kept.
				// PresentType and ConditionalType below follow the same guard.
				if (m_standType == value)
				{
					return;
				}
				if (!TryModify())
				{
					return;
				}
				m_standType = value;
			}
		}

		/// <summary>
		/// Способ отображения
		/// </summary>
		public KmObject.KmPresentType PresentType
		{
			get
			{
				return m_presentType;
			}
			set
			{
				if (m_presentType == value)
				{
					return;
				}
				if (!TryModify())
				{
					return;
				}
				m_presentType = value;
			}
		}


		/// <summary>
		/// Способ представления (условное обозначение либо (отверстие + позиция))
		/// </summary>
		public KmPileInst.TypeConditionalDisplay ConditionalType
		{
			get
			{
				return m_typeCondDisplay;
			}
			set
			{
				if (m_typeCondDisplay == value)
				{
					return;
				}
				if (!TryModify())
				{
					return;
				}
				m_typeCondDisplay = value;
			}
		}

		/// <summary>
		/// Содержание марки щита для обвязки
		/// </summary>
		public FenceMarkContentType BoardMarkContentType
		{
			get
			{
				return m_boardMarkContentType;
			}
			set
			{
				if (m_boardMarkContentType == value)
				{
					return;
				}
				//параметр не изменяет геометрию объекта
				TryModify(false);
				m_boardMarkContentType = value;
			}
		}

		public McObjectId BoardMarkId
		{
			get
			{
				return m_boardMarkId;
			}
			set
			{
				if (m_boardMarkId == value)
				{
					return;
				}
				//параметр не изменяет геометрию объекта
				TryModify(false);
				m_boardMarkId = value;
			}
		}

		public McObjectId FenceMarkId
		{
			get
			{
				return m_FenceMarkId;
			}
			set
			{
				if (m_FenceMarkId == value)
				{
					return;
				}
				//параметр не изменяет геометрию объекта
				TryModify(false);
				m_FenceMarkId = value;
			}
		}

		public double GetLenElement(string nameElt)
		{
			double len = 0;
			// A length typed by the user is returned rounded to a whole number. Otherwise the
			// computed length for the element name is used, and any other name gives 0.
			if (m_PropsElements[nameElt].LenTypedByUser)
			{
				len = m_PropsElements[nameElt].Len;
				return Math.Round(len, 0);
			}

			if (nameElt == Strings.FenceHandRail)
			{
				return len = HandrailLen_L;
			}
			else if (nameElt == Strings.FenceStand)
			{
				return len = StandLen;
			}
			else if (nameElt == Strings.FenceIntermediateElement)
			{
				return len = InterElementLen;
			}
			return len;
		}

		private void SetlenElement(string nameElt, object oVal, bool bUpdateAllInstances)
		{
			// Any element name other than handrail, stand or intermediate element gets a default
			// of 0.
			double DefautLen = 0;
			//Так как длина регулируется, то
			if (nameElt == Strings.FenceHandRail)
			{
				DefautLen = HandrailLen_L;
			}
			else if (nameElt == Strings.FenceStand)
			{
				DefautLen = StandLen;
			}
			else if (nameElt == Strings.FenceIntermediateElement)
			{
				DefautLen = InterElementLen;
			}
			double len;
			KmUtil.ObjToDouble(oVal, out len);
			// Nothing changes when the value equals the current typed length, or equals the
			// default while nothing is typed. For example, entering 1200 when the default is 1200
			// and nothing is typed is a no-op.
			if (m_PropsElements[nameElt].LenTypedByUser && KmUtil.Equ(len, m_PropsElements[nameElt].Len))
			{
				return;
			}
			if (!m_PropsElements[nameElt].LenTypedByUser && KmUtil.Equ(len, DefautLen))
			{
				return;
			}

			TryModify();
			// A positive value becomes a fixed user length. Zero or a negative value clears the
			// user flag and restores the default. Mass and template instances are then updated in
			// that order.
			if (len > 0)
			{
				m_PropsElements[nameElt].Len = len;
				m_PropsElements[nameElt].LenTypedByUser = true;
			}
			else
			{
				m_PropsElements[nameElt].Len = DefautLen;
				m_PropsElements[nameElt].LenTypedByUser = false;
			}
			//пересчёт массы
			ResetMass();
			//Обновляем объект в проекте
			_UpdateByTemplate(bUpdateAllInstances);
		}

		public int CountStands
		{
			get
			{
				// Starts from two end stands, adds m_n when m_l2 > 0 and adds one more when m_l3 >
				// 0. For m_l2 = 1500, m_n = 3 and m_l3 = 0 the count is 5.
				int retCount = 2;
				if (m_l2 > 0)
				{
					retCount += m_n;
				}
				if (m_l3 > 0)
				{
					retCount++;
				}
				return retCount;
			}
		}

		/// <summary>
		/// Записи для ограждения и элементов
		/// </summary>
		public void SetMarkNoteContent()
		{
			foreach (TypeElement elt in m_PropsElements.Values)
			{
				SetMarkNoteContentForElement(elt);
			}
			SetMarkNoteContentForBoardElement();
			SetMarkNoteContentForFence();
		}

		/// <summary>
		/// Содержимое выноски элементов ограждения
		/// </summary>
		/// <param name="element"></param>
		private void SetMarkNoteContentForElement(TypeElement element)
		{
			if (element.MarkNoteId.IsNull)
			{
				return;
			}
			string firstLine = "";
			string secondLine = "";
			// Name, Mark and None leave both lines empty. A dimension line is a symbol for the
			// composite section type followed by TypeDim.
			switch(element.MarkContentType)
			{
				case FenceMarkContentType.DimensionType:
					char dimComposite = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(element.SectionType);
					firstLine = $"{dimComposite}{element.TypeDim}";
					break;
				case FenceMarkContentType.Material:
					firstLine = element.Material;
					break;
				case FenceMarkContentType.Position:
					firstLine = $"{element.Position}";
					break;
				case FenceMarkContentType.Position_DimType:
					firstLine = $"{element.Position}";
					char dimCompos = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(element.SectionType);
					secondLine = $"{dimCompos}{element.TypeDim}";
					break;
				case FenceMarkContentType.Position_Material:
					firstLine = $"{element.Position}";
					secondLine = element.Material;
					break;
				case FenceMarkContentType.DimensionType_Material:
					char dimCompositeType = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(element.SectionType);
					firstLine = $"{dimCompositeType}{element.TypeDim}";
					secondLine = element.Material;
					break;
			}
			McNotePosition mnp = element.MarkNoteId.GetObjectOfType<McNotePosition>();
			if (mnp != null)
			{
				mnp.FirstLine = firstLine;
				mnp.SecondLine = secondLine;
			}
		}

		private void SetMarkNoteContentForBoardElement()
		{
			if (m_boardMarkId.IsNull)
			{
				return;
			}
			//Записи
			string firstLine = "";
			string secondLine = "";
			// The position number is fetched on every call, so the Position variants show the
			// current value. The Name and Mark types give an empty note.
			string pos = GetElementPosition(Strings.FenceBoardElement).ToString();
			switch (m_boardMarkContentType)
			{
				case FenceMarkContentType.DimensionType:
					firstLine = BoardDimensionType;
					break;
				case FenceMarkContentType.Material:
					firstLine = BoardMaterial;
					break;
				case FenceMarkContentType.Position:
					firstLine = pos;
					break;
                case FenceMarkContentType.Position_DimType:
                    firstLine = pos;
                    secondLine = BoardDimensionType;
					break;
				case FenceMarkContentType.Position_Material:
					firstLine = pos;
					secondLine = BoardMaterial;
					break;
				case FenceMarkContentType.DimensionType_Material:
					firstLine = BoardDimensionType;
					secondLine = BoardMaterial;
					break;
			}
			McNotePosition markNote = m_boardMarkId.GetObjectOfType<McNotePosition>();
			if (markNote != null)
			{
				markNote.FirstLine = firstLine;
				markNote.SecondLine = secondLine;
			}
		}

        public double StandLen
		{
			get
			{
				// Stand length is height plus m_hk, rounded, so 1100 + 300 gives 1400.
				return Math.Round((m_H + m_hk), 0);
			}
		}

		public double InterElementLen
		{
			get
			{
				double dd;
				dd = m_l4 + m_l5 + m_L;
				// Once any element is registered, the stored intermediate element length replaces
				// the sum. With no elements the sum is used, so 100 + 100 + 3000 gives 3200.
				if (m_PropsElements.Count != 0)
				{
					dd = m_PropsElements[Strings.FenceIntermediateElement].Len;
				}
				return Math.Round(dd, 0);
			}
		}
    }
}
