using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	/// <summary>
	/// Представляет основной класс для пользовательских 3D-элементов.
	/// Для создания собственного элемента в 3D необходимо унаследовать данный класс и
	/// оснастить его методами PelviraProject.McImplementationAttribute, а также
	/// добавить его в экземпляр класса <see cref="Pelvira.Runtime.McProjInfo">Pelvira.Runtime.McProjInfo</see>.
	/// </summary>
	/// <seealso cref="Pelvira.Mc3D.FeatureEntity"/>
	/// <seealso cref="Pelvira.IMcStreamSerializable"/>
	public abstract class McCustom3dFeature : FeatureEntity, IMcStreamSerializable
	{
		#region SmTypeNames
		/// <summary>
		/// Fixed type names for sheet-metal features; changing a value changes the string callers
		/// compare against.
		/// </summary>
		public const string SmBead = "SmBead";
		public const string SmBend = "SmBend";
		public const string SmBendOverSegment = "SmBendOverSegment";
		public const string SmCorner = "SmCorner";
		public const string SmEdge = "SmEdge";
		public const string SmHole = "SmHole";
		public const string SmJalousie = "SmJalousie";
		public const string SmJog = "SmJog";
		public const string SmJointBend = "SmJointBend";
		public const string SmPlate = "SmPlate";
		public const string SmReamer = "SmReamer";
		public const string SmRib = "SmRib";
		public const string SmRuledSolid = "SmRuledSolid";
		public const string SmRuledLine = "SmRuledLine";
		public const string SmSheetSolid = "SmSheetSolid";
		public const string SmStamp = "SmStamp";
		public const string SmUnbend = "SmUnbend";
		#endregion

		/// <summary>
		/// Представляет указатель на объект API ядра. Использовать <see cref="GetImpObj()">GetImpObj()</see>
		/// для получения прямого доступа к API объекта.
		/// </summary>
		internal unsafe IMcNet3dFeatureEntity *m_pClass;
		/// <summary>
		/// Resolves the custom-feature interface once and caches it; unlike the other wrappers,
		/// this class has no mcs_reset override here that clears the cache.
		/// </summary>
		internal unsafe IMcNet3dFeatureEntity* GetImpObj()
		{
			if (m_pClass == null)
			{
				using (NetFeatureEntityHandle handle = new NetFeatureEntityHandle((IUnknown*)GetIntPtr()))
				{
					m_pClass = handle;
				}
			}
			return m_pClass;
		}

		public abstract string _SystemName
		{
			get;
		}

		/// <summary>
		/// Возвращает идентификатор реализации данного элемента.
		/// </summary>
		/// <param name="type">Тип элемента.</param>
		/// <returns>Идентификатор реализации.</returns>
		public static Guid GetTypeID(Type type)
		{
			// Attributes are read from the given type only (inherit is false), so a subclass
			// without its own attribute gets the fallback value.
			object[] attrs = type.GetCustomAttributes(typeof(Pelvira.Runtime.McImplementationAttribute), false);
			// Zero attributes fall through to the null ID; more than one is impossible unless the
			// attribute allows multiple, and that case also falls back.
			if (attrs.Length == 1)
			{
				return ((Pelvira.Runtime.McImplementationAttribute)attrs[0]).ClassID;
			}
			else
			{
				// Casts McObjectId.Null to Guid to produce the "no implementation" value.
				return (Guid)McObjectId.Null;
			}
		}

		/// <summary>
		/// Возвращает идентификатор реализации данного элемента.
		/// </summary>
		public override Guid ClassID
		{
			// Uses the runtime type, so each derived feature reports the ID from its own
			// attribute.
			get { return GetTypeID(this.GetType()); }
		}

		/// <summary>
		/// Вызывается ядром для определения поддержки сериализации с помощью методов
		/// <see cref="Pelvira.IMcStreamSerializable">IMcStreamSerializable</see>.
		/// Для пользовательских элементов данный метод перегружается на всегда возвращающий True.
		/// </summary>
		/// <returns>True - поддерживает, False - нет.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SupportMcStreamSerialization()
		{
			return true;
		}

		/// <summary>
		/// Пересчитывает твердотельное представление элемента.
		/// </summary>
		public abstract IntPtr BuildFeature3dModel(IntPtr TargetModel3d_lcs);

		/// <summary>
		/// Вызывается ядром для инвалидации сохраненных образов геометрии. При этом, новые образы
		/// геометрии будут формироваться при следующем запросе геометрии.
		/// </summary>
		public virtual void Invalidate()
		{
		}

		/// <summary>
		/// Событие вызывается ядром при изменении объекта.
		/// </summary>
		/// <param name="pnt">Позиция курсора, определенная ядром при перегенерировании 
		/// страницы графической базе данных в режиме просмотра. Координаты указываются в 
		/// МСК текущего связанного элемента.</param>
		/// <param name="lFlag">Тип изменения, относится к перечню Pelvira.DatabaseServices.McDbEntity.EditFlags.</param>
		/// <returns>Возвращает значение, определяющее, принял ли объект изменения (S_OK) или не принял (S_FALSE)</returns>
		public override Pelvira.hresult OnEdit(Point3d pnt, Pelvira.DatabaseServices.McEntity.EditFlags lFlag)
		{
			// While the entity carries the Editing flag, edits are refused with E_NOTIMPL instead
			// of being passed to the base handler.
			if ((base.DbEntity.StatusFlags & DatabaseServices.McDbObjectStateFlags.Editing) != 0)
				return hresult.E_NOTIMPL;
			else
				return base.OnEdit(pnt, lFlag); 
		}

		/// <summary>
		/// Does nothing by default; override it to react to events from objects this feature
		/// depends on.
		/// </summary>
		public virtual void OnReactor(Pelvira.DatabaseServices.McDbObject ObjFrom, McCustom3dFeature.ReactorType EventType)
		{
		}

		/// <summary>
		/// Указывает, что профильный объект неактуален. Метод вызывается ядром, если процедура
		/// обновления твердотельного представления элемента явно не указала, что профиль актуальный.
		/// Если метод возвращает ошибку, то данный элемент больше не может быть обновлен.
		/// </summary>
		/// <returns>Если метод обновления был реализован, то возвращает S_OK, в противном случае - E_FAIL.</returns>
		/// <remarks>Чтобы установить профиль только для чтения используйте метод <see cref="OnSetProfileID(McObjectId)"/></remarks>.
		public virtual Pelvira.hresult OnSetProfileID(Pelvira.McObjectId idProfile)
		{
			// The default E_NOTIMPL marks profile updating as unsupported, so subclasses that
			// accept profiles must override it.
			return Pelvira.hresult.E_NOTIMPL;
		}

		/// <summary>
		/// Возвращает текущий профильный объект элемента.
		/// </summary>
		/// <returns>Идентификатор профильного объекта.</returns>
		public virtual Pelvira.McObjectId OnGetProfileID()
		{
			return Pelvira.McObjectId.Null;
		}

		/// <summary>
		/// The default false reports that no reactors were added to idsFrom.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool OnGetReactorsToThis(System.Collections.Generic.List<Pelvira.McObjectId> idsFrom)
		{
			return false;
		}

		/// <summary>
		/// Returns an empty list, never null, when there are no dependencies or none of them is a
		/// sketch profile.
		/// </summary>
		public virtual List<McObjectId> GetProfiles()
		{
			List<McObjectId> profilesID = new List<McObjectId>();
			// Only dependencies that identify a SketchProfile type are kept, in the order
			// GetDependsOn returns them.
			List<McObjectId> depends = GetDependsOn(true);
			if(depends==null)
				return profilesID;
			for (int i = 0; i < depends.Count; i++)
			{
				if (depends[i].IdentifiesObjectOfTypeID(SketchProfile.TypeID))
					profilesID.Add(depends[i]);
			}
			return profilesID;
		}

		/// <summary>
		/// Возвращает признак, указывающий на то, произошло ли событийное изменение генератора
		/// идентификаторов элементов по сравнению с ситуацией, когда был перестроен элемент.
		/// Свойство используется при формировании идентификаторов граней в пользовательском элементе.
		/// </summary>
		public virtual bool _IsRefKeyGeneratorChanged
		{
			// The default false means subclasses that regenerate face keys have to override this
			// to report a change.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Виды событий
		/// </summary>
		public enum ReactorType
		{
			/// <summary>
			/// Какой-либо объект, на который реагирует элемент, изменился в соответствии
			/// с описанием его графики. Состояние пользовательского объекта не изменилось.
			/// </summary>
			NativeObjChanged = 7,

			/// <summary>
			/// Был перестроен допустимо связанный с элементом Pelvira.Mc3D.solid.
			/// </summary>
			PartModelChanged = 6,

			/// <summary>
			/// Был перестроен эскиз или сам элемент. Может генерировать эту встречу
			/// достаточно большому числу пользовательских элементов.
			/// </summary>
			ObjModelChanged = 5,

			/// <summary>
			/// Объект, от которого зависит элемент, в настоящее время больше не
			/// является частью чертежа и не является постоянным объектом.
			/// </summary>
			ObjRemoved = 4,

			/// <summary>
			/// Объект был добавлен через операцию Отмена на чертеж. 
			/// Данное событие обычно возникает после получения объектом кода ошибки eOk сообщения,
			/// возникающего в ответ на попытку произвести изменение, которая при отсутствии
			/// блокировок вызвала бы ошибку eOnLockedLayer. 
			/// </summary>
			ObjAdded= 3,

			/// <summary>
			/// Объекта, от которого зависит элемент, стер.
			/// В этом случае элемент, возможно, следует удалить как неиспользуемый.
			/// События такого типа могут быть сгенерированы множеством элементов
			/// с большим числом пользователей.
			/// </summary>
			ObjErased= 2,

			/// <summary>
			/// Объект стал временно недоступен ЗП DWG. 
			/// Каждый объект, навпример, примитив, имеет свойство isDBRO.
			/// Исключение - объект добавлен в чертеж операцией Отменить.
			/// Он больше не будет DBRO до фиксации изменений. Каждое изменение объекта,
			/// независимо от значения DBRO перед этим, вызовет событие objectChanged с
			/// кодом removed. Сразу после события removed несущее объект свойство isErased
			/// становится истинным, а последующие изменения сопровождаются событием
			/// objErased, однажды объект вновь становитяс доступным ЗП. Если событие
			/// objectChanged возникает при значении isDBRO, равном ЗП, и значении isErased
			/// false, то это означает, что происходит редактирование объекта, которое может
			/// быть по усмотрению не производиться (например, в случае если исходная программа 
			/// изменения имеет статус DBRO), если значение isErased при этом истино, то ЗП ведется удаление объкта.
			/// AcDbObject::erase(false или true) является частным применением этого механизма 
			/// данных, что обычно вызывает события removed и erased.
			/// </summary>
			ObjChanged = 1,

			/// <summary>
			/// Неизвестная причина реакции.
			/// </summary>
			Unk = 0,
		}
	}
}
