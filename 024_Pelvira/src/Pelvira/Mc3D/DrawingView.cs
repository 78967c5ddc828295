using System;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <seealso cref="Pelvira.Mc3D.HistoryItem"/>
	public partial class DrawingView : HistoryItem
	{

		/// <summary>
		/// The numbering is not in declaration order: kViewCurrent is 1, and kViewNone (-1) is
		/// refused by CreateChildView.
		/// </summary>
		public enum ViewDirectionType
		{
			kViewFront = 0,
			kViewTop = 2,
			kViewBottom = 3,
			kViewLeft = 4,
			kViewRight = 5,
			kViewBack = 6,
			kViewIsoTopRight = 7,
			kViewIsoTopLeft = 8,
			kViewIsoBottomRight = 9,
			kViewIsoBottomLeft = 10,
			kViewCurrent = 1,
			kViewNone = -1
		}

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dDrawingView *m_pClass;
		/// <summary>
		/// Resolves the drawing view interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dDrawingView* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (DrawingViewHandle handle = new DrawingViewHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		/// <summary>
		/// Создает дочерний чертеж подчиненный существующему чертежу тогда и тольно тогда,
		/// когда производится выравнивание главного вида и вспомогательных видов.
		/// </summary>
		/// <param name="type">Направление дочернего вида</param>
		/// <param name="ViewPlaneForChildView">Плоскость на которой будет находиться чертеж дочернего вида</param>
		/// <returns>Возвращает М3д объект вида чертежа</returns>
		public DrawingView CreateChildView(ViewDirectionType type, Pelvira.Geometry.Plane3d ViewPlaneForChildView)
		{
			// kViewNone produces no child view and returns null.
			if (type == ViewDirectionType.kViewNone)
				return null;

			DrawingView childDView = new DrawingView();

			childDView.AlignOnParent = true;
			childDView.SectionID = SectionID;
			// The child copies this view's section, slice state, 3D entities and projection plane,
			// so it shows the same content from a different direction.
			childDView.SetIsSection(IsSlice);
			childDView.Set3dEntsIds(Get3dEntitiesInView(), true);
			childDView.DirectionType = type;
			// With a null plane argument, the child reuses this view's plane.
			Pelvira.Geometry.Plane3d plane = ViewPlaneForChildView != null ? ViewPlaneForChildView : ViewPlane;
			childDView.ViewPlane = plane;
			childDView.ProjPlane = ProjPlane;
			McObjectId dParentViewId = base.ID;
			childDView.ParentViewID = dParentViewId;
			// The child's ID is read after all properties are set, then registered on this view
			// through AppendChild.
			McObjectId childId = childDView.ID;
			AppendChild(childId);
			return childDView;
		}

	}
}
