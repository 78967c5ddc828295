using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет твердотельный объект, определенный смоделированной геометриэ и параметрами, определяющтми топологию.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.HistoryItem"/>
	/// <seealso cref="Pelvira.Mc3D.I3dQueryable"/>
	/// <seealso cref="Pelvira.Mc3D.IMc3dConstraintApplicable"/>
	public partial class Mc3dSolid : HistoryItem, I3dQueryable, IMc3dConstraintApplicable
	{
		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		[System.NonSerialized()]
		internal unsafe IMc3dSolid *m_pClass;
		/// <summary>
		/// Cached body slot that is not touched by mcs_reset here.
		/// </summary>
		internal SolidBody m__pCachedSolidBody = null;
		/// <summary>
		/// Resolves the solid interface once and caches it until mcs_reset clears it.
		/// </summary>
		internal unsafe IMc3dSolid* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (Mc3dSolidHandle handle = new Mc3dSolidHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			// Drops the cached pointer so it is not used after the base reset.
			m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}

		/// <summary>
		/// Добавляет эскиз в документ, которому принадлежит тело.
		/// </summary>
		/// <returns>Созданный и добавленный эскиз</returns>
		public PlanarSketch AddPlanarSketch()
		{
			// A solid with no document returns null without creating a sketch.
			McDocument doc = DbEntity.Document;
			if (doc != null)
			{
				PlanarSketch psk = new PlanarSketch();
				// If adding the sketch to the document fails, the created sketch is not returned
				// and the method returns null.
				if (McObjectManager.Add2Document(psk.Cast<McDbObject>(), doc))
					return psk;
			}
			return null;
		}

		#region AddFeatures

		/// <summary>
		/// Создает элемент Extrude. Перед вызовом функции необходимо создать профиль в качестве переменной в
		/// база данных и вызвать <see cref="Mc3dSolid.AddHistoryItem">AddHistoryItem</see> с вызывающим его экземпляром Фигура
		/// продолжается как подобъект переменной
		/// </summary>
		/// <param name="distance">Продолжительность</param>
		/// <param name="angle">Угол наклона грани экструдирования</param>
		/// <param name="direction">Определяет от какого сечения (1-го или 2-го) производится выдавливание</param>
		/// <returns>Возвращает созданный объект Pelvira.Mc3D.ExtrudeFeature</returns>
		/// <remarks>Если происходит ошибка - возвращает null</remarks>
		public ExtrudeFeature AddExtrudeFeature(McObjectId profileId, double distance, double angle,
												FeatureExtentDirection direction)
		{
			// All Add*Feature methods share one pattern: create the feature inside this solid,
			// then set its parameters only if creation succeeded; on failure null is passed
			// straight back.
			ExtrudeFeature ef = CreateFeatureInSolid<ExtrudeFeature>();
			if (ef != null)
			{
				// The profile ID is set before the geometric parameters, matching the order used
				// by the other profile-based features.
				ef.ProfileID = profileId;
				ef.Distance = distance;
				ef.Angle = angle;
				ef.Direction = direction;
			}
			return ef;
		}
		/// <summary>
		/// Создает элемент Revolve. Перед вызовом функции необходимо создать профиль в качестве
		/// переменной в база данных и вызвать <see cref="Mc3dSolid.AddHistoryItem">AddHistoryItem</see>
		/// с вызывающим его экземпляром. Фигура продолжается как подобъект переменной.
		/// </summary>
		/// <param name="axis">Ось вращения</param>
		/// <param name="angle">Угол в градусах</param>
		/// <returns>Возвращает созданный объект Pelvira.Mc3D.RevolveFeature</returns>
		/// <remarks>Если возникла ошибка - возвращает null</remarks>
		public RevolveFeature AddRevolveFeature(McObjectId profileId, McGeomParam axis, double angle)
		{
			RevolveFeature rf = CreateFeatureInSolid<RevolveFeature>();
			if (rf != null)
			{
				rf.ProfileID = profileId;
				rf.Axis = axis;
				rf.Angle = angle;
			}
			return rf;
		}
		/// <summary>
		/// Создает элемент Extrude along path. Перед вызовом функции необходимо создать профиль в качестве
		/// переменной в база данных и вызвать <see cref="Mc3dSolid.AddHistoryItem">AddHistoryItem</see>
		/// с вызывающим его экземпляром.  Фигура продолжается как подобъект переменной.
		/// </summary>
		/// <param name="path">Набор геометрических параметров, определяющих траекторию движения профиля</param>
		/// <returns>Возвращает созданный объект Pelvira.Mc3D.ExtrudeAlongPathFeature</returns>
		/// <remarks>Если возникла ошибка - возвращает null</remarks>
		public ExtrudeAlongPathFeature AddExtrudeAlongPathFeature(McObjectId profileId, System.Collections.Generic.ICollection<McGeomParam> path)
		{
			ExtrudeAlongPathFeature pf = CreateFeatureInSolid<ExtrudeAlongPathFeature>();
			if (pf != null)
			{
				pf.ProfileID = profileId;
				pf.SetPath(path);
			}
			return pf;
		}
		/// <summary>
		/// Создает элемент Loft. Перед вызовом функции необходимо создать профиль в качестве
		/// переменной в база данных, и вызвать <see cref="Mc3dSolid.AddHistoryItem">AddHistoryItem</see>
		/// с вызывающим его экземпляром. Фигура продолжается как подобъект переменной.
		/// </summary>
		/// <param name="sections">Наборы геометрических параметров, которые определяют 
		/// разделы, через которые будет построенно тело</param>
		/// <returns>Возвращает созданный объект Pelvira.Mc3D. LoftFeature</returns>
		/// <remarks>Если возникла ошибка - возвращает null</remarks>
		public LoftFeature AddLoftFeature(McObjectId baseProfileId, params ICollection<McGeomParam>[] sections)
		{
			LoftFeature lf = CreateFeatureInSolid<LoftFeature>();
			if (lf != null)
			{
				lf.ProfileID = baseProfileId;
				// A null sections array is allowed and simply adds no sections; a null element
				// inside the array is passed on unchecked.
				if (sections != null)
				{
					for (int i = 0; i < sections.Length; i++)
						lf.AddSection(sections[i]);
				}
			}
			return lf;
		}
		/// <summary>
		/// Создает элемент Circular Pattern
		/// </summary>
		/// <param name="solidsIds">Массив McObjectId для базовой геометрии</param>
		/// <param name="axis">Параметры оси круговой решетки</param>
		/// <param name="size">Количество требуемых экземпляров базовой геометрии в круговом массиве</param>
		/// <param name="angle">Круговой  угол между базовой и последним экземпляр базовой геометрии в круговом массиве</param>
		/// <returns>Возвращает созданный объект Pelvira.Mc3D.CircularPatternFeature</returns>
		/// <remarks>Если возникла ошибка - возвращает null</remarks>
		public CircularPatternFeature AddCircularPatternFeature(System.Collections.Generic.IEnumerable<McObjectId> solidsIds, McGeomParam axis, int size, double angle)
		{
			CircularPatternFeature cf = CreateFeatureInSolid<CircularPatternFeature>();
			if (cf != null)
			{
				// Base objects are attached before the axis and count are set; a null solidsIds
				// adds nothing.
				AddSolidsToArrayFeature(cf, solidsIds);
				cf.SetAxis(axis);
				cf.Size = size;
				cf.Angle = angle;
			}
			return cf;
		}
		/// <summary>
		/// Создает элемент Rectangular Pattern
		/// </summary>
		/// <param name="solidsIds">Массив McObjectId для базовой геометрии</param>
		/// <param name="directionX">Направление X прямоугольного массива</param>
		/// <param name="sizeX">Количество требуемых экземпляров базовой геометрии в направление X прямоугольного массива</param>
		/// <param name="distanceX">Расстояние между экземплярами базовой геометрии в X-направление прямоугольного массива</param>
		/// <param name="directionY">Направление Y прямоугольного массива</param>
		/// <param name="sizeY">Количество требуемых экземпляров базовой геометрии в Y-направление прямоугольного массива</param>
		/// <param name="distanceY">Расстояние между экземплярами базовой геометрии в Y-направление прямоугольного массива</param>
		/// <remarks>Если возникла ошибка - возвращает null</remarks>
		public RectangularPatternFeature AddRectangularPatternFeature(System.Collections.Generic.IEnumerable<McObjectId> solidsIds, McGeomParam directionX, int sizeX, double distanceX, McGeomParam directionY, int sizeY, double distanceY)
		{
			RectangularPatternFeature rf = CreateFeatureInSolid<RectangularPatternFeature>();
			if (rf != null)
			{
				AddSolidsToArrayFeature(rf, solidsIds);
				rf.SetDirectionX(directionX);
				rf.SizeX = sizeX;
				rf.DistancesX = distanceX;
				rf.SetDirectionY(directionY);
				rf.SizeY = sizeY;
				rf.DistancesY = distanceY;
			}
			return rf;
		}
		/// <summary>
		/// Создает элемент Mirror
		/// </summary>
		/// <param name="solidsIds">Массив McObjectId с базовой геометрией</param>
		/// <param name="planeId">McObjectId объекта, определяющего  плоскость</param>
		public MirrorFeature AddMirrorFeature(System.Collections.Generic.IEnumerable<McObjectId> solidsIds, McObjectId planeId)
		{
			MirrorFeature mf = CreateFeatureInSolid<MirrorFeature>();
			if (mf != null)
			{
				AddSolidsToArrayFeature(mf, solidsIds);
				mf.SetPlane(planeId);
			}
			return mf;
		}
		/// <summary>
		/// Создает элемент Chamfer 
		/// </summary>
		/// <param name="edgesIds">Массив McObjectId ребер</param>
		/// <param name="chamferType">Тип фаски</param>
		/// <param name="chamferSetbackType">Режим размерного типа</param>
		/// <param name="distance">Расстояние или радиус</param>
		/// <param name="distance2">Расстояние 2</param>
		/// <param name="angle">Угол в градусах</param>
		public ChamferFeature AddChamferFeature(System.Collections.Generic.IEnumerable<McObjectId> edgesIds, ChamferType chamferType, ChamferSetbackType chamferSetbackType,
												double distance, double distance2, double angle)
		{
			// Builds the feature with the two-argument overload first, then overwrites type,
			// setback, second distance and angle.
			ChamferFeature cf = AddChamferFeature(edgesIds, distance);
			if (cf != null)
			{
				cf.ChamferType = chamferType;
				cf.ChamferSetbackType = chamferSetbackType;
				cf.Distance2 = distance2;
				cf.Angle = angle;
			}
			return cf;
		}
		/// <summary>
		/// Создает элемент Chamfer
		/// </summary>
		/// <param name="edgesIds">Массив McObjectId ребер</param>
		/// <param name="distance">Расстояние или радиус</param>
		public ChamferFeature AddChamferFeature(System.Collections.Generic.IEnumerable<McObjectId> edgesIds, double distance)
		{
			ChamferFeature cf = CreateFeatureInSolid<ChamferFeature>();
			if (cf != null)
			{
				cf.SetEdges(edgesIds);
				cf.Distance = distance;
			}
			return cf;
		}
		/// <summary>
		/// Создает элемент Fillet
		/// </summary>
		/// <param name="edgesIds">Массив McObjectId ребер</param>
		/// <param name="radius">Расстояние или радиус</param>
		public ChamferFeature AddFilletFeature(System.Collections.Generic.IEnumerable<McObjectId> edgesIds, double radius)
		{
			// Returns the fillet cast to ChamferFeature, so callers get the chamfer type even
			// though a FilletFeature was created.
			FilletFeature ff = CreateFeatureInSolid<FilletFeature>();
			if (ff != null)
			{
				ff.SetEdges(edgesIds);
				ff.Radius = radius;
				return ff.Cast<ChamferFeature>();
			}
			return null;
		}

		/// <summary>
		/// A null feature or null ID sequence is skipped silently; duplicate IDs are passed on as
		/// given.
		/// </summary>
		private void AddSolidsToArrayFeature(ArrayFeature feature, System.Collections.Generic.IEnumerable<McObjectId> solidsIds)
		{
			if ((feature != null) && solidsIds != null)
			{
				foreach (McObjectId i in solidsIds)
				{
					// The second argument is always false for every object added here.
					feature.AddObject(i, false);
				}
			}
		}
		#endregion AddFeatures
	}
}
