using System;
using System.Runtime.InteropServices;
using Pelvira;                 // Required to access Multicad. namespace
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira
{
	namespace Geometry
	{
	/// <summary>
	/// Пользовательский класс расширения контурных алгоритмов геометрии.
    /// Класс <c>GeomExtension</c> реализует пользовательские расширения
    /// контурных алгоритмов геометрии.
	/// </summary>
	public class GeomExtension
	{
		/// <summary>
		/// Process-wide registry of extensions with no locking; each instance appears at most once.
		/// </summary>
		internal static System.Collections.Generic.List<GeomExtension> sExtensions = new System.Collections.Generic.List<GeomExtension>();

		/// <summary>
		/// Инициализация расширения.
		/// Метод необходимо вызывать единожды при запуске модуля (inited).
		/// </summary>
		public static void Initialize()
		{
            Module1.initGeomExt();
		}

		/// <summary>
		/// Вычисляет смещение полилинии Polyline, длину и абсциссы точек смщения
		/// OffsetData с учетом их пересечения.
		/// Пересечение полилинии Polyline вычисляется в плоскости с нормалью 
		/// OffsetData.PlaneNormal.
		/// Используется при выполнении контурных алгоритмов Coupe, Horizontal сечения
		/// геометрии, Blackout деревьев подреза по горизонтали.
		/// Реализация возвращает текущей геометрии.
		/// </summary>
		///
		/// <param name="Polyline">Входная полилиния.</param>
		/// <param name="OffsetData">Входные параметры смещения, результат смещения.</param>
		///
		/// <returns>
		/// Программное предопределенное значение S_OK  или E_NOTIMPLEMENTED, говорящее 
		/// о:
        /// -том, выполнен ли обработчик по вычислению пересечений полилинии
		/// идентификаторов классов(TRUE) или необходимо восстатновить стандартное 
        /// поведение(FALSE);
		/// -том, пересекаются ли OffsetData.CoupeFlatContours.Polyline (пересечение
		/// в плоскости с нормаль PlaneNormal).
		/// </returns>
		public virtual hresult GetPolylineTrimmedOffset(Polyline3d Polyline, Polyline3d.PolylineOffsetData OffsetData)
		{
			// The default returns not-implemented, which lets callers fall back to standard
			// behaviour; overrides signal handling with their return value.
			return hresult.e_NotImplemented;
		}
		/// <summary>
		/// Выполняет сохранение тестовой информации, после выполнения алгоритма
		/// смещения полилинии GetPolylineTrimmedOffset.
        /// Данные для теста сохраняются как образец теста.
		/// Необходимо актуальное выполнение смещения GetPolylineTrimmedOffset
		/// предыдущего, а также существование объектов смещения.
        /// Сохранение выполняется в БД текущего документа, в объект расширения модуля.
		/// </summary>
		///
		/// <param name="Polyline">Входная полилиния.</param>
		/// <param name="OffsetData">Входные параметры смещения, результат смещения.</param>
		///
		/// <returns>
		/// TRUE – образец теста сохранен.
		/// FALSE – Сохранение образца теста не выполнено.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetTrimOfs_Test_StoreSample(Polyline3d Polyline, Polyline3d.PolylineOffsetData OffsetData)
		{
			return (false);
		}
		/// <summary>
        /// Выполняет возврат количества образцов тестовых данных, сохраненных выполнения
		/// алгоритмов GetPolylineTrimmedOffset.
		/// Например, для выполнения теста, следует сохранить данные об абциссах смещения,
		/// относительно координат выходных полилиний 2D-DWG (используется при выполнении
		/// сечения геометрии Horizontal, подреза по горизонтали деревьев Blackout.
		/// Образец же представляет из себя координаты смещения OffsetLocation полилинии OLdLocation
		/// несколько объектов, каждый из которых определен Identification и IdentificationDwg.
		/// </summary>
		///
		/// <returns>
		/// Метод возвращает количество образцов тестовых данных.
		/// </returns>
		public virtual int GetTrimOfs_Test_GetTestSamplesNumber()
		{
			return (0);
		}
		/// <summary>
		/// Выполняет обработку (загрузку образца тестовых данных) и выполнение
		/// теста сравнения координат смещений и длин
		/// (Polyline3d.PolylineOffsetData) по сохраненному образцу с результатом
        ///(обработки)
		/// GetPolylineTrimmedOffset.
		/// Запись Polyline3d.PolylineOffsetData сохраняет положение смещения
		/// на полилинии OldLocation (полилиния смещения OldLocation.CoupeFlatContours[OldLocation.nPlainIndex]),
		/// так же как и длину вдоль оси z.
		/// Идентификация объекта сохранения осуществляется посредством
		/// Identification и IdentificationDwg.
		/// </summary>
		///
		/// <returns>
        ///S_OK – тест успешно мрошел, E_FAIL – тест не прошел (различие в длине
        /// объекта OldLocation.OffsetLengt.Z),
		/// E_FAIL – тест не прошел (различие в положении смещения OffsetLocation),
		/// E_FAIL – тест не прошел (объект для идентификации не найден).
		/// </returns>
		public virtual hresult GetTrimOfs_Test_DoTestSample(int idxSample)
		{
			return hresult.e_NotImplemented;
		}
		// Методы вычисления смещённой кривой
		/// <summary>
		/// Выполняет аппроксимацию данной смещённой кривой c-NURB-ом. Если в
		/// результате аппроксимации получен не сплайн, то выходной ResNurbs равен
		/// null. В этом случае следует провести аппроксимацию 
		/// OffsetCurve3D::OriginalCurve, а затем выполнить build-оffsetCurve3D.
		/// </summary>
		///
		/// <param name="OfsCurve"> смещенная кривая</param>
		/// <param name="ResNurbs"> выходной NURBС-curve</param>
		/// <param name="Tolerance"> Tolerance of approximation</param>
		///
		/// <returns>
		/// S_OK – при успешной аппроксимации, E_FAIL при неудачном завершении
		/// аппроксимации
		/// </returns>
		public virtual hresult ApproximateOffsetCurveBySpline(OffsetCurve3d OfsCurve, out NurbCurve3d ResNurbs, double Tolerance)
		{
			// The out parameter must be assigned even when nothing is produced.
			ResNurbs = null;

			return hresult.e_NotImplemented;
		}

		/// <summary>
		/// Добавляет расширение модуля.
		/// Метод необходимо вызывать при инициализации модуля.
		/// </summary>
		public static void AddExtension(GeomExtension Ext)
		{
			// Null and duplicate registrations are ignored.
			if (Ext != null)
				if (!sExtensions.Contains(Ext))
					sExtensions.Add(Ext);
		}

		/// <summary>
		/// Удаляет расширение модуля.
		/// Метод необходимо вызывать при деинициализации модуля.
		/// </summary>
		public static void RemoveExtension(GeomExtension Ext)
		{
			// Removing an extension that is not registered does nothing.
			sExtensions.Remove(Ext);
		}
	}
	} // end of namespace Geometry
} // end of namespace Multicad
