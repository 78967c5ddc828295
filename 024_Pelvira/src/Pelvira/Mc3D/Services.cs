using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Вспомогательный объект с полезными функциями.
	/// </summary>
	public partial class Service
	{
		/// <summary>
		/// Возвращает копию геометрии объекта, закрепленного на грани или ребре твердого тела.
		/// </summary>
		/// <param name="idFEV">Ид объекта, в зависимости от него будет возвращена геометрия.</param>
		/// <returns>Копия геометрии объекта.</returns>
		/// <remarks>
		/// <para>
		/// <b>Внимание:</b>
		/// Если переданный в качестве параметра объект подстраивается под видимую геометрию грани,
		/// возвращенная геометрия может не совпадать с исходной. Изменение топологии также может
		/// привести к ошибочным результатам. Такой объект является видимой геометрией, которая
		/// подстраивается под исходную. Обычно и функции возвращают геометрию объектов, закрепленных
		/// к ребрам или граням твердых тел. Геометрия, возвращаемая для таких объектов, является
		/// точной, если нет подстраивания под видимую геометрию (т.е. отвод имеет не плоскую траекторию).
		/// </para>
		/// </remarks>
		public static Geometry.EntityGeometry GetFEVGeometry(McObjectId idFEV)
		{
			// Shorthand for the exact-geometry query mode; other modes need the two-argument
			// overload.
			return GetFEVGeometry(idFEV, FEVGeometryQueryMode.ExactGeometry);
		}

		/// <summary>
		/// Выбирает список(или возвращает пустой список) идентификаторов объектов, которые
		/// привязаны к граням или к ребрам тела(ид которого передан в качестве параметра либо к телу,
		/// ид которого принадлежит параметру).
		/// </summary>
		/// <param name="idSolidOrFEV">Ид объекта или Ид привязанного к объекту объекта.</param>
		/// <param name="filter">Тип(ы) геометрии для фильтрации.
		/// Если тип геометрии равен <see cref="EntityGeomType.Edge"/>, функция будет возвращать
		/// объекты, привязанные к ребру или к одной из его вершин(как ребра, так и вершины имеют
		/// тип геометрии <see cref="EntityGeomType.Edge"/>).
		/// Если тип геометрии равен <see cref="EntityGeomType.Surface"/>, функция будет
		/// возвращать объекты, привязанные к грани(грань представлена объектом типа
		/// <see cref="EntityGeomType.Surface"/>). Возвращаются только привязанные объекты.</param>
		public static List<McObjectId> GetLinkedFEVsToObject(McObjectId idSolidOrFEV, EntityGeomType filter)
		{
			// Passes false as the third argument; the remaining behaviour is decided by the
			// three-argument overload.
			return GetLinkedFEVsToObject(idSolidOrFEV, filter, false);
		}

		/// <summary>
		/// Возвращает эскиз, который находится в режиме редактирования
		/// </summary>
		/// <returns>Объект типа PlanarSketch, если редактируемый эскиз установлен, в противном случае - null</returns>
		/// <remarks>Не не гарантируется что тип элемента откроется в режиме на запись</remarks>
		public static PlanarSketch GetActiveEditSketch()
		{
			// A null document is passed to the overload, which then resolves the document itself.
			return GetActiveEditSketch(null);
		}
		
		/// <summary>
		/// Возвращает эскиз, который находится в режиме редактирования
		/// </summary>
		/// <returns>Идентификатор объекта типа PlanarSketch, если редактируемый эскиз установлен, в противном случае - McObjectId.Null</returns>
		public static McObjectId GetActiveEditSketchID()
		{
			// Same null-document form as GetActiveEditSketch, but returns the identifier instead
			// of the sketch object.
			return GetActiveEditSketchID(null);
		}
	}
}
