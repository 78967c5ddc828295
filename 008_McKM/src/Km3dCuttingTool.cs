using Pelvira;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
	/// <summary>
	/// Base type of one cutting; subclasses do the cut itself, editing and their own properties and
	/// saving.
	/// </summary>
	public abstract class Km3dCuttingTool : IMcSerializable, IMcStreamSerializable
	{
		protected Km3dCuttingService m_Parent = null;

		public enum CutType
		{
			Test = -1,//для тестов
			Undefined = 0,
			ByPlane = 1,
			BySketch = 2,
			ByPart = 3,
			ByCylindersArray = 4,
		};

		public abstract CutType CuttingType { get; }
		public abstract bool Cut(SolidBody solidBody, SolidBody cuttedFragment);

		public abstract bool Edit();

		protected McObjectId m_ID = McObjectId.Null;
		protected string m_Name = "";
		protected McObjectId m_IdJoint3d = McObjectId.Null; // сквозные вырезания


		/// <summary>
		/// Every new tool gets a new GUID ID, which the service uses to find it and to block
		/// duplicates.
		/// </summary>
		public Km3dCuttingTool()
		{
			m_ID = new McObjectId(Guid.NewGuid());
			m_ID.IsGuid = true;
		}

		public string Name
		{
			get
			{
				// An empty name shows a localized default for plane, sketch and part types only;
				// other types show the empty string.
				if (string.IsNullOrEmpty(m_Name))
				{
					switch (CuttingType)
					{
						case CutType.ByPlane:
							return Resources.Cutting3dStrings.Cut_Name_CuttingByPlane;
						case CutType.BySketch:
							return Resources.Cutting3dStrings.Cut_Name_CuttingBySketch;
						case CutType.ByPart:
							return Resources.Cutting3dStrings.Cut_Name_CuttingByPart;
					}
				}
				return m_Name;
			}
			set
			{
				// Setting null throws here, because CompareTo treats null as different and the
				// value would then be stored.
				if (m_Name.CompareTo(value) == 0)
					return;

				TryModify(false);
				m_Name = value;
			}
		}

		public McObjectId IdJoint3d
		{
			get { return m_IdJoint3d; }
			set
			{
				if (m_IdJoint3d == value) return;

				TryModify(false);
				m_IdJoint3d = value;
			}
		}

		public void SetParent(Km3dCuttingService Parent)
		{
			m_Parent = Parent;
		}

		public Km3dCuttingService Parent
		{
			get
			{
				return m_Parent;
			}
			set
			{
				if (m_Parent != value)
				{
					OnParentChanging(value);
					m_Parent = value;
					OnParentChanged();
				}
			}
		}

		public object ObjectToCut
		{
			get
			{
				if (m_Parent == null)
					return null;

				return m_Parent.Owner;
			}
		}

		public McObjectId ObjectToCutId
		{
			get
			{
				if (m_Parent == null)
					return McObjectId.Null;

				return m_Parent.OwnerId;
			}
		}

		public McObjectId ID
		{
			get { return m_ID; }
		}

		/// <summary>
		/// The owner ID is written, but read skips it with SeekSkipTag, because the owner is known
		/// from the service that reads the tool.
		/// </summary>
		public virtual hresult write(McStream S)
		{
			S.PutVersion(2, 0);

			S.PutId(m_ID, McObjectId.TypeModifier.Guid);
			S.PutString(m_Name);
			S.PutId(m_IdJoint3d);
			S.PutId(ObjectToCutId);

			S.WriteVersionBlockEnd();

			return hresult.s_Ok;
		}
		public virtual hresult read(McStream S)
		{
			short ver, subver;
			if (!S.GetVersion(out ver, out subver))
				return hresult.e_Fail;
			if (ver != 2)
				return hresult.e_Fail;

			S.GetId(ref m_ID);

			S.GetString(out m_Name);
			S.GetId(ref m_IdJoint3d);
			S.SeekSkipTag();

			S.ReadVersionBlockEnd();
			return hresult.s_Ok;
		}
		public bool SupportMcStreamSerialization()
		{
			return true;
		}

		public virtual void TryModify(bool bAffectGeometry)
		{
			Km3dCuttingService parent = Parent;
			parent?.TryModify(bAffectGeometry);
		}

		public virtual void GetDependsOn(ref List<McObjectId> dependsOnList)
		{
		}

		#region методы работы с абстрактными свойствами

		//задача получает свойство комплекта, имя системного свойства которого совпадают 
		//с propertySystemName.

		//propertySystemName системное имя свойства без префикса
		//propertySystemNamePrefix префикс имени системного свойства
		//propertyCategory категория, содержащая данное свойство
		public virtual McDynamicProperty GetProperty(string propertySystemName, string propertySystemNamePrefix, string proptyCategory)
		{
			return null;
		}
		//задача получает группу свойств и добавляет
		//их в список propertyList.
		//список свойств объекта всегда дополняется, а не заменяется !
		//функция возвращает полное число фактически добавленных свойств
		//имена свойствам создаются путем простого добавления prefix к соответствующему имени свойства.

		//propertySystemNamePrefix префикс имени системного свойства
		//propertyCategory категория, содержащая данное свойство
		//propertyList Список свойств
		public virtual int GetProperties(string propertySystemNamePrefix, string proptyCategory, List<McDynamicProperty> propertyList)
		{
			return 0;
		}

		//задача задает значение свойства, принадлежащего комплекту. 
		//функция возвращает true, если значение свойства успешно заменено, false - если нет.
		//если функция возвращает true, по выходу из нее, storedValue должен содержать значение свойства до его изменения.

		//propertySystemName системное имя свойства, значение которого необходимо изменить
		//value 			  новое значение свойства
		//storedValue 	  старое значение свойства
		public virtual bool SetPropertyValue(string propertySystemName, object value, ref object storedValue)
		{
			return false;
		}

		#endregion

		#region методы работы с реакторами


		//задача вызывается из объекта, в котором сервис размещен как член класса. 
		//вызывается при обнаружения произошедших с объектом изменений
		//dbObject    ссылка на объект, в котором произошли изменения
		//erased true - объект был сделан невидимым посредством функции McCxRedrawManager::EraseEntities
		//false - объект был отображен вновь ранее скрытого объекта, посредством функции McCxRedrawManager::ShowEntities
		public virtual void OnReactor(McDbObject dbObject, bool erased) { }

		#endregion

		protected virtual void OnParentChanged() { }

		protected virtual void OnParentChanging(object newValue) { }

		public static Km3dCuttingTool CreateByType(CutType type)
		{
			switch (type)
			{
				case CutType.Test:
					return new Km3dCuttingTest();
				case CutType.ByPlane:
					return new Km3dCuttingByPlane();
				case CutType.BySketch:
					return new Km3dCuttingBySketch();
				case CutType.ByPart:
					return new Km3dCuttingByPart();
				case CutType.ByCylindersArray:
					return new Km3dCuttingByCylindersArray();
				default:
					return null;
			}
		}

		public virtual bool AddToObject(object objectToCut)
		{
			Km3dCuttingService service = Km3dCuttingService.GetFromObject(objectToCut);
			if (service == null)
				return false;

			return service.AddCuttingTool(this);
		}

		public virtual bool AddToObject(McObjectId objectToCutId)
		{
			return AddToObject(objectToCutId.GetObject());
		}

		public virtual bool GetObjectToCutId(IEnumerable<Guid> allowedObjectTypeIds, out McObjectId objectToCutId)
		{			
			objectToCutId = McObjectId.Null;
			if (allowedObjectTypeIds == null)
				return false;

			Km3dCuttingService service = this.Parent;
			if (service != null)
			{
				objectToCutId = service.OwnerId;
				return true;
			}

			// With no parent the user picks an object in 3D, limited to the allowed type IDs;
			// cancel returns false and other results ask again.
			using (InputJig jig = new InputJig())
			{
				jig.For3d = true;
				jig.SelectionAddFilter = delegate(object s, SelectionChangedEventArgs e)
				{
					e.Result = false;
					McObjectId objId = e.ObjectId;
					foreach (Guid objTypeId in allowedObjectTypeIds)
					{
						e.Result = objId.IdentifiesObjectOfTypeID(objTypeId);
						if (e.Result)
							break;
					}
				};

				string prompt;

				//объект для вырезания
				InputResult inputResult;
				do
				{
					// Plane cuttings use another prompt because a plane can also extend the
					// object, not just cut it.
					prompt = this.CuttingType == CutType.ByPlane ? Resources.Cutting3dStrings.Cut_SelectObjectToCutOrExt_Prompt : Resources.Cutting3dStrings.Cut_SelectObject_Prompt;
					inputResult = jig.SelectObject(prompt);
					if (inputResult.Result == InputResult.ResultCode.Cancel)
						return false;
				} while (inputResult.Result != InputResult.ResultCode.Normal);
				objectToCutId = inputResult.ObjectId;

				jig.SelectionAddFilter = null;
			} 
			return true;
		}

		/// <summary>
		/// Uses the joint already linked, else the joint being edited, else the joints found for
		/// the object; more than one makes the user pick. With none found, createJoint true creates
		/// one, null asks the user, and false creates none.
		/// </summary>
		public virtual bool IncludeInJoint(bool? createJoint, McObjectId cuttingObjectId, bool bCutFromEnd,
			out KmJoint3dInstance joint)
		{
			McObjectId id = IdJoint3d;
			joint = id.GetObjectOfType<KmJoint3dInstance>();
			if (joint != null)
				return true;

			McObjectId objToCutId = ObjectToCutId;
			id = KmJoint3dInstance.JointIdInEdit;
			if (id.IsNull)
			{
				List<McObjectId> jointIds = null;
				if (cuttingObjectId.IsNull)
					jointIds = KmJoint3dInstance.GetJointIds(objToCutId, bCutFromEnd);
				else
					jointIds = KmJoint3dInstance.GetJointIds(objToCutId, cuttingObjectId);

				// jointIds is used without a null check, so GetJointIds must return a list.
				int idCount = jointIds.Count;
				if (idCount == 1)
					id = jointIds[0];
				else if (idCount > 1)
				{
					if (!KmJoint3dInstance.SelectJointId(jointIds, out id))
						return false;
				}

				if (id.IsNull && createJoint != false)
				{
					bool bCreate = createJoint == true;

					if (!bCreate)
					{
						InputJig jig = new InputJig();
						jig.BuildCommand(2, -1).
							Add(1, Resources.Strings.Yes, "Yes").
							Add(2, Resources.Strings.No, "No").
							Complete();
						jig.SelectKeyword(Resources.Strings.CreateJoint_Prompt);
						int result = jig.GetCommand().CommandID == 1 ? 1 : 2;
						bCreate = result == 1;
					}

					if (bCreate)
					{
						joint = new KmJoint3dInstance();
						// Without a cutting object the joint sits at the cut end: head point when
						// cutting from the end, else start point.
						if (cuttingObjectId.IsNull)
							joint.Location = bCutFromEnd ? KmJoint3dLocation.HeadPoint : KmJoint3dLocation.StartPoint;
						else
							joint.Location = KmJoint3dLocation.AxisIntersection;

						if (joint.PlaceObject(McEntity.PlaceFlags.Undo | McEntity.PlaceFlags.Append).IsFailure())
							return false;

						id = joint.ID;
					}
				}
			}

			if (!id.IsNull)
			{
				if (joint == null)
					joint = id.GetObjectOfType<KmJoint3dInstance>();
				if (joint != null)
				{
					if (!joint.IncludeKmObject(objToCutId))
						return false;

					if (!cuttingObjectId.IsNull && !joint.IncludeObject(cuttingObjectId))
						return false;

					joint.IncludeCutting(this);
				}
			}
			return true;
		}

		hresult IMcSerializable.OnMcSerialization(McSerializationInfo info)
		{
			return hresult.e_NotImplemented;
		}

		/// <summary>
		/// The older dictionary form, version 1 only, holding ID, Name and JointID; the parent is
		/// cleared and must be set by the service.
		/// </summary>
		public virtual hresult OnMcDeserialization(McSerializationInfo info)
		{
			if (info == null)
			{
				return hresult.e_InvalidArg;
			}
			if (!info.GetValue("Major", out int major))
			{
				return hresult.e_Fail;
			}

			// версия обновления
			if (!info.GetValue("Minor", out int minor))
			{
				return hresult.e_Fail;
			}

			if (major != 1)
			{
				return hresult.e_Fail;
			}

			// идентификатор вырезания
			if (!info.GetValue("ID", out m_ID))
			{
				return hresult.e_Unexpected;
			}
			// имя вырезания
			if (!info.GetValue("Name", out m_Name))
			{
				return hresult.e_Unexpected;
			}
			// идентификатор объединения по которому создано вырезание
			if (!info.GetValue("JointID", out m_IdJoint3d))
			{
				return hresult.e_Unexpected;
			}
			m_Parent = null;

			return hresult.s_Ok;
		}
	}
}
