/*
 * Defines a custom drawing entity that marks a joint instance on a view: a rhomb, square or circle
 * with the joint's designation text in its centre, plus an optional note leader that it owns. The
 * joint's data lives in a project node found by a stored GUID; KmJ wraps that node on every
 * access, so designation and index edits go to the shared joint, not to the marker. A marker is
 * placed either interactively by PlaceObject, whose jig moves it and re-picks its host view on
 * each mouse move, or directly by PlaceJointMarker. Persistent reactors link it with its joint
 * instance and its note, and OnPersistentReactor keeps designation and note text in step and
 * re-targets or erases the marker when instances go away. State is saved two ways: a keyed
 * property record and a versioned binary stream whose write and read field orders must match, with
 * the Transfered event re-linking copies afterwards.
 */
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Symbols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using McKM.Resources;

namespace McKM
{
    /// <summary>
    /// The class is a custom entity (McCustomBase) that exposes editable properties through
    /// IMcDynamicProperties (GetProperties, GetProperty, SetPropertyValue) and stores itself
    /// through IMcStreamSerializable (write, read).
    /// </summary>
    [CustomEntity("{147BEAAB-3628-4d36-AC80-ED9821D3A79C}",
                      "KmJointMark",
                      "McKM.Resources.Strings.resources/JointMarkerClsName")]
    public class KmJointMark
    : McCustomBase
    , IMcDynamicProperties
    , IMcStreamSerializable
    {
		/// <summary>
		/// Text form of this object's ID: cached in OnUpdate and at command end, written to the
		/// stream, replaced on read during move/copy, and parsed back in the Transfered handler to
		/// reach the marker whose joint instance this one should re-link to.
		/// </summary>
		string m__strID;
		/// <summary>
		/// Joint instance this marker annotates; its reactor notifications are matched against this
		/// ID in OnPersistentReactor.
		/// </summary>
		private McObjectId m_jointInsID;
		/// <summary>
		/// Object coordinate system; moves accumulate in it, GetECS returns it, and OnDraw maps the
		/// base point through its inverse so the shape is drawn in object coordinates.
		/// </summary>
		protected Matrix3d m_tfm;
		/// <summary>
		/// World position of the marker and centre of its note; transformed together with m_tfm so
		/// the two stay in step.
		/// </summary>
		private Point3d m_basePoint;
		/// <summary>
		/// Half-size of the marker shape before multiplying by the entity scale; onCreate sets it
		/// to 3.
		/// </summary>
		private double m_sizeMarker;
		/// <summary>
		/// Shape to draw; stays Rhomb (the enum's first value) unless a stream of version 2.3 or
		/// later supplies another.
		/// </summary>
		private JointMarkerType m_currentMarkType;
		/// <summary>
		/// Note leader owned by this marker; RebuildNoteKnot creates it and OnErase erases it.
		/// </summary>
		private McObjectId m_noteID = McObjectId.Null;
		/// <summary>
		/// Whether the marker should have a note leader; the IsNoteKnote setter creates or removes
		/// the note to match.
		/// </summary>
		private bool m_isJointNote;
        private double m_textSize;
		private McObjectId m_hostViewID = McObjectId.Null;
		/// <summary>
		/// Views a placed marker may be hosted in; filled in PlaceObject and handed to
		/// GetOrCreateWorkingViewInstance on each mouse move. It is not saved.
		/// </summary>
		private List<KmViewInstance> m__targetViewInstancesCandidates;

		/// <summary>
		/// Key of the project node holding the joint's data; both setters refuse to overwrite it
		/// once it is non-empty, and KmJ resolves through it.
		/// </summary>
		private Guid m_JointNodeGuid = Guid.Empty;
		/// <summary>
		/// Тип маркера - ромб квадрат круг
		/// </summary>
		public enum JointMarkerType
		{
			/// <summary>
			/// The enum's integer value is what write stores and read casts back, so reordering
			/// members changes how saved markers are drawn.
			/// </summary>
			Rhomb,//ромб
			Square,//квадрат
			Circle,//круг
		}
		/// <summary>
		/// Тип маркера в строку
		/// </summary>
		/// <param name="markType"></param>
		/// <param name="strType"></param>
		/// <returns></returns>
		private bool MarkerTypeConvertToString(JointMarkerType markType, out string strType)
		{
			// Defaults to the rhomb text, so for a value outside the enum (for example 5 cast from
			// a stream) it returns false while strType still holds the rhomb text.
			strType = Resources.Strings.JMRhomb;
			if (markType == JointMarkerType.Rhomb)
			{
				return true;
			}
			else if (markType == JointMarkerType.Circle)
			{
				strType = Resources.Strings.JMCircle;
				return true;
			}
			else if (markType == JointMarkerType.Square)
			{
				strType = Resources.Strings.JMSquare;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Тип маркера из строки
		/// </summary>
		/// <param name="strType"></param>
		/// <param name="markType"></param>
		/// <returns></returns>
		private bool MarkerTypeConvertToEnum(string strType, out JointMarkerType markType)
		{
			// Compares against the localized resource texts, so it only recognises the exact
			// strings offered in the markType value list; null or any other text returns false
			// with markType left as Rhomb.
			markType = JointMarkerType.Rhomb;

			if (strType == Resources.Strings.JMRhomb)
			{
				return true;
			}
			else if (strType == Resources.Strings.JMCircle)
			{
				markType = JointMarkerType.Circle;
				return true;
			}
			else if (strType == Resources.Strings.JMSquare)
			{
				markType = JointMarkerType.Square;
				return true;
			}
			return false;
		}


		/// <summary>
		/// When true, OnDraw clears the geometry and draws nothing; saved only in stream versions
		/// above 2.1.
		/// </summary>
		bool m_bHideMark = false;
		public bool HideMarker
		{
			get { return m_bHideMark; }
			set
			{
				// Like the other setters here, TryModify is called before the field is changed.
				TryModify();
				m_bHideMark = value;
			}
		}

		/// <summary>
		/// Присоединенный объект KmJointInstance
		/// </summary>
		public McObjectId JointInsID
		{
			get { return m_jointInsID; }
			set
			{
				TryModify();
				m_jointInsID = value;
				// The node GUID is derived only the first time a joint instance is set; later
				// reassignments, such as the switch to another instance in OnPersistentReactor,
				// keep the existing GUID.
				if (m_JointNodeGuid == System.Guid.Empty)
				{
					SetJointNodeGuid();
				}
			}
		}

		/// <summary>
		/// Reads and writes Index on a fresh KmJoint wrapper; returns 0 and ignores writes when the
		/// joint node cannot be resolved.
		/// </summary>
		public int NumJoint
		{
			get
			{
				var kmJ = KmJ;
				if (kmJ == null) return 0;
				return kmJ.Index;
			}
			set
			{
				var kmJ = KmJ;
				if (kmJ != null)
				{
					kmJ.Index = value;
				}
			}
		}

		/// <summary>
		/// Returns "0" when the joint node cannot be resolved; this text is what OnDraw shows and
		/// what the note carries.
		/// </summary>
		public string DesignationJoint
		{
			get
			{
				var kmJ = KmJ;
				if (kmJ == null) return "0";
				return kmJ.DesignationJointIns;
			}
			set
			{
				var kmJ = KmJ;
				if (kmJ != null)
				{
					kmJ.DesignationJointIns = value;
				}
			}
		}

		/// <summary>
		/// Null when no joint instance ID is set or the ID does not resolve to a KmJointInstance.
		/// </summary>
		public KmJointInstance SrcJointIns
		{
			get
			{
				if (m_jointInsID.IsNull) return null;
				return m_jointInsID.GetObjectOfType<KmJointInstance>();
			}
		}

		/// <summary>
		/// One-time setter for callers that already know the node GUID; it has no effect once a
		/// GUID is stored.
		/// </summary>
		public void __SetJointNodeGuid(System.Guid newGuid)
		{
			if (m_JointNodeGuid != System.Guid.Empty) return;
			TryModify();
			m_JointNodeGuid = newGuid;
		}

		/// <summary>
		/// Follows marker to joint instance to its KmJoint to that joint's project node and stores
		/// the node ID as a GUID; if any link is missing the GUID stays empty, so it is tried again
		/// after read and when JointInsID is assigned.
		/// </summary>
		private void SetJointNodeGuid()
		{
			if (m_JointNodeGuid != System.Guid.Empty) return;

			var srcIns = SrcJointIns;
			if (srcIns == null) return;

			var kmJoint = srcIns.KmJ;
			if (kmJoint != null)
			{
				TryModify();
				var coJoint = kmJoint.PrjNode;
				if (coJoint != null)
				{
					m_JointNodeGuid = coJoint.ID.ToGuid();
				}
			}
		}

		/// <summary>
		/// Looks the GUID up in the current project rather than in this entity's own project; any
		/// exception from GetNode is swallowed and gives null.
		/// </summary>
		private McPrjNode JointNode
		{
			get
			{
				if (m_JointNodeGuid == System.Guid.Empty) return null;
				var prj = KmProject.GetCurrent();
				try
				{
					var jId = prj.Project.GetNode(m_JointNodeGuid);
					return jId as McPrjNode;
				}
				catch { }
				return null;
			}
		}

		/// <summary>
		/// Builds a new wrapper on every access, so each property read resolves the node again and
		/// sees the latest shared joint data.
		/// </summary>
		private KmJoint KmJ
		{
			get
			{
				var jOpt = JointNode;
				if (jOpt == null) return null;
				return new KmJoint(jOpt);
			}
		}

		public KmViewInstance HostViewInst
		{
			get
			{
				//если объект ещё не сохранили - то id будет null - тогда возвращаем null
				if (m_hostViewID.IsNull) return null;
				return m_hostViewID.GetObjectOfType<KmViewInstance>();
			}
		}

		/// <summary>
		/// Marks the object modified only when the ID actually changes.
		/// </summary>
		public McObjectId HostViewID
		{
			get { return m_hostViewID; }
			set
			{
				if (m_hostViewID != value)
				{
					TryModify();
					m_hostViewID = value;
				}
			}
		}

		public McObjectId NoteKnotID
		{
			get { return m_noteID; }
			set
			{
				if (m_noteID == value) return;
				TryModify();
				m_noteID = value;
			}
		}

		/// <summary>
		/// On a real change the setter rebuilds the leader: any existing note is erased and a new
		/// one is created only when the value is true. Assigning the current value does nothing.
		/// </summary>
		public bool IsNoteKnote
		{
			get { return m_isJointNote; }
			set
			{
				if (value == m_isJointNote) return;
				TryModify();
				m_isJointNote = value;
				RebuildNoteKnot();
			}
		}

		/// <summary>
		/// Sets the flag without creating or erasing the note, unlike the IsNoteKnote setter.
		/// </summary>
		public void __SetNoteKnote(bool bVal)
		{
			TryModify();
			m_isJointNote = bVal;
		}

		/// <summary>
		/// Hides the base class's TypeID with the ID registered for this class.
		/// </summary>
		new public static Guid TypeID { get { return GetTypeID(typeof(KmJointMark)); } }



		/// <summary>
		/// Проверка что объект в проекте
		/// Если в проете - true
		/// если не в проекте - false
		/// </summary>
		public bool IsProjectOk
		{
			// False only when the entity is saved, has a project node, and KmProject cannot map
			// that node to a project; unsaved entities and those without a node pass. Transform,
			// erase and the property methods all return early when it is false.
			get
			{
				if (!base.ID.IsNull)
				{
					//maybe empty before save
					var node = DbEntity.ProjectNode;
					if (node != null)
					{
						var prj = KmProject.ProjectFromNode(DbEntity.ProjectNode);
						if (prj == null)
						{
							return false;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// КТОР: Конструктор класса
		/// </summary>
		public KmJointMark() : base()
		{
			onCreate(CreateObjectFlags.None);
		}
		/// <summary>
		/// КТОР: Конструктор класса
		/// </summary>
		public KmJointMark(CreateObjectFlags flags) : base()
		{
			onCreate(flags);
		}

		/// <summary>
		/// КТОР: Обработка отказа после создания объекта
		/// </summary>
		/// <param name="flags"></param>
		void onCreate(CreateObjectFlags flags)
		{
			// Defaults in drawing units before scaling: marker half-size 3 and text height 2, at
			// the origin with an identity coordinate system.
			m_sizeMarker = 3;
			m_textSize = 2;
			m_basePoint = Point3d.Origin;
			m_tfm = Matrix3d.Identity;
		}

		/// <summary>
		/// Трансформация объекта
		/// </summary>
		/// <param name="tfm_arg"></param>
		/// <returns></returns>
		public override void OnTransform(Matrix3d tfm_arg)
		{
			if (!IsProjectOk) return;
			if (!TryModify()) return;

			var tfm = tfm_arg;
			// PreMultiplyBy applies the new transform after the existing one: moves by (1,0,0) and
			// then (0,2,0) send the object origin to (1,2,0), and the base point is moved by the
			// same matrix.
			m_tfm = m_tfm.PreMultiplyBy(tfm);
			m_basePoint = m_basePoint.TransformBy(tfm);

			//для выноски проще точку переставить - добавлять датчики было слишком неудобно
			if (!ID.IsNull && !McObjectManager.IsInGroupOperation(m_hostViewID)
				&& !m_noteID.IsNull && m_isJointNote)
			{
				if (!McObjectManager.IsInGroupOperation(m_noteID))
				{
					var noteKnot = m_noteID.GetObjectOfType<McNoteKnot>();
					if (noteKnot != null)
					{
						noteKnot.Center = m_basePoint;
					}
				}
			}
        }

		/// <summary>
		/// Возвращает матрицу преобразования системы координат объекта в MCS
		/// </summary>
		/// <param name="tfm"></param>
		/// <returns></returns>
		public override bool GetECS(out Matrix3d tfm)
		{
			// Always succeeds and hands out the stored matrix.
			tfm = m_tfm;
			return true;
		}

		/// <summary>
		/// Обработка MC_EVENTEX_UPDATE (завершение апдейта или перегенерации
		/// объекта)
		/// 
		/// Возвращаемые значения:
		/// S_OK - успешное завершение операции (значение по умолчанию)
		/// E_MC_UPDATE_IS_TOTALLY_DONE - апдейт завершился успешно (как
		/// S_OK), все дополнительные вызовы функции прекращаются независимо от
		/// количества апдейтов, выполнявшихся во время последовательного
		/// вызова других апдейтов
		/// E_MC_UPDATE_SUBENTITIES_COMPLETED - позволяет управлять
		/// последовательностью апдейтов (см. соответствующую ф-ю)
		/// S_MC_NO_FURTHER_ACTIONS - аналог E_MC_UPDATE_IS_TOTALLY_DONE, но
		/// может игнорироваться функциями, которые вызывают OnUpdate() для
		/// выполнения специальных действий
		/// E_FAIL - завершение апдейта с ошибкой
		/// </summary>
		/// <returns></returns>
		public override hresult OnUpdate()
		{
			// Caches the ID text once the object has an ID, then refreshes only the existing
			// note's text from the designation.
			if (ID.IsNull == false && m__strID == null)
			{
				m__strID = ID.ToString();
			}
			UpdateNoteKnotParams(null);
			return hresult.s_Ok;
		}

		/// <summary>
		/// Обработка MC_EVENTEX_BEFORE_ERASE
		/// Удаление маркера, если создан выноска - её удаляем
		/// сообщение послыается на событие Erase до того, как сам объект будет
		/// фактически удален
		/// </summary>
		public override void OnErase()
		{
			// In block operations the marker is left attached to nothing, and its note and view
			// reference are not touched.
			if (!IsProjectOk) return;
			//удалить только маркер отметки - если удаляем всю группу или выноску отдельно - не нужно подвязывать маркер - все равно бы тогда видны они не были
			if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.BlockOp) != 0)
			{
				return;
			}

			// Removes this marker from its host view's referenced objects and redraws that view.
			var viewInst = HostViewInst;
			if (null != viewInst)
			{
				viewInst.DereferenceDesignObject(ID);
				viewInst.Redraw(false);
			}

			// The note is erased unless it is part of a group operation; its ID is cleared in
			// either case.
			if (m_noteID.IsNull == false)
			{
				if (McObjectManager.IsInGroupOperation(m_noteID) == false)
				{
					var noteEnt = m_noteID.GetObjectOfType<McEntity>();
					if (noteEnt != null)
					{
						noteEnt.DbEntity.Erase();
					}
				}
				m_noteID = McObjectId.Null;
			}
		}

		//данные из событий
		const int MC_EVENT_DONE_COMMAND = 32768;   /* MC_EVENTEX_DONE_COMMEND sent*/

		/// <summary>
		/// Перехват событий. По умолчанию вызывает OnEvent 
		/// </summary>
		/// <param name="ev"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public override hresult OnEvent(McEntity.Events ev, object param)
		{
			// At the end of a command the ID text is refreshed and the event is not passed on to
			// the base handler.
			if ((int)ev == MC_EVENT_DONE_COMMAND)
			{
				m__strID = ID.ToString();

				return hresult.s_Ok;
			}

			return base.OnEvent(ev, param);
		}

		/// <summary>
		/// Обработка событий
		/// </summary>
		/// <param name="evEx"></param>
		/// <param name="param1"></param>
		/// <param name="param2"></param>
		/// <returns></returns>
		public override hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2)
		{
			// Only Transfered is handled; every other extended event returns S_OK without calling
			// the base handler.
			if (evEx == McEntity.EventsEx.Transfered)
			{
				if (m__strID != null)
				{
					// The stored ID text names the marker whose joint instance is used; if it no
					// longer resolves, nothing else is done.
					var currentId = McObjectId.Parse(m__strID);
					var newOne = currentId.GetObjectOfType<KmJointMark>();
					if (newOne == null) return hresult.s_Ok;


					//привязать к новому вхождению - то id старый уже не правильный - то отдельно переделывать id
					var srcJointIns = newOne.SrcJointIns;
					if (srcJointIns != null)
					{
						// If that joint instance belongs to another document this marker is
						// erased; otherwise it registers with the instance, sets reactors both
						// ways, and is re-hosted in the working view at its base point.
						if (srcJointIns.DbEntity.DocumentID != DbEntity.DocumentID)
						{
							DbEntity.Erase();
							//ничего не делать если очистили маркер и прицепили к другой проекции
						}
						else
						{
							srcJointIns.AddJointMarker(ID);

							srcJointIns.DbEntity.AddReactor(ID, true);
							DbEntity.AddReactor(srcJointIns.ID, true);

							var kmPrj = srcJointIns.KmProj;
							if (kmPrj != null)
							{
								var expectedViewInst = kmPrj.GetOrCreateWorkingViewInstance(null, m_basePoint, false,
									true, null, kmPrj.CorrectProjType(KmProject.PrjType.KM));
								if (expectedViewInst != null)
								{
									m_hostViewID = expectedViewInst.ID;
									expectedViewInst.ReferenceDesignObject(ID);
									if (IsNoteKnote) RebuildNoteKnot();
								}

								//////ДЕЛАЕМ ВДОГОНКУ
								m_jointInsID = newOne.m_jointInsID;
								SetJointNodeGuid();
							}
						}
					}
				}

				return hresult.s_Ok;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Размещение маркера стыка
		/// </summary>
		/// <param name="lInsertType"></param>
		/// <returns></returns>
		public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			// Fails at once without a joint instance; later failures erase the marker before
			// returning E_FAIL.
			var srcJointIns = SrcJointIns;
			if (null == srcJointIns)
				return hresult.e_Fail;

			// Base point at the origin with an identity coordinate system lets OnMoveMarker's
			// displacement from the object origin move both onto the cursor.
			m_basePoint = Point3d.Origin;

			//если маркер не в документе - добавляем в текущий - если уже в документе - то трогать не нужно
			if (DbEntity.DocumentID.IsNull)
			{
				DbEntity.AddToCurrentDocument();
			}

			// Uses a candidate list set in advance; otherwise it takes all view instances of the
			// joint's group. No group, or no views, erases the marker.
			if (m__targetViewInstancesCandidates == null || m__targetViewInstancesCandidates.Count == 0)
			{
				var group = srcJointIns.HostKmGroup;
				if (group == null)
				{
					DbEntity.Erase();
					return hresult.e_Fail;
				}

				m__targetViewInstancesCandidates = group.GetViewsInstancesByDoc(null, false);
			}

			if (m__targetViewInstancesCandidates.Count < 1)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			// The first candidate is the initial host and is highlighted while the user picks a
			// point.
			m_hostViewID = m__targetViewInstancesCandidates[0].ID;

			var currentView = HostViewInst;
			if (currentView != null) currentView.DbEntity.Highlight(true);


			m_tfm = Matrix3d.Identity;
			// Copies the joint instance's scale so marker size and text height scale with it.
			DbEntity.Scale = srcJointIns.DbEntity.Scale;

			DbEntity.Update();

			// С указанием характеристической точки
			InputJig jig = new InputJig();
			jig.ExcludeObject(ID);    // исключить данный объект из объектов касания
			jig.SetInputOptions(InputJig.InputReturnMode.Other);
			jig.MouseMove += OnMoveMarker;
			InputResult iResult = jig.GetPoint(Resources.Strings.JMSpecifyLocationMarker);
			if (iResult.Result != InputResult.ResultCode.Normal)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			//устанавливаем связываение реактором
			{
				// After the point is accepted the joint instance gets a reactor to this marker,
				// and the final host view references it.
				srcJointIns.DbEntity.AddReactor(ID, true);
				TryModify();

				var hostView = m_hostViewID.GetObjectOfType<KmViewInstance>();
				if (hostView != null)
					hostView.ReferenceDesignObject(ID);
			}

            {
				// The layer comes from a numbered program parameter, empty when it is not set.
				DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30007, "");
			}

            DbEntity.Update();

			return hresult.s_Ok;
		}

		//данные файлового потока	
		const short curMajor = 2;
		const short curMinor = 3;

		//данные потока свойств
		const int infoMajor = 1;
		const int infoMinor = 1;

		/// <summary>
		/// Запись объекта в поток базы
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			if (info == null)
			{
				return hresult.e_InvalidArg;
			}

			info.Add("Major", infoMajor);
			info.Add("Minor", infoMinor);

			info.Add("m_tfm", m_tfm);
			info.Add("point", m_basePoint);
			info.Add("size_M", m_sizeMarker);
			info.Add("text_M", m_textSize);
			info.Add("noteID", m_noteID);
			info.Add("isJN", m_isJointNote);
			info.Add("view", m_hostViewID);
			var tmp = m_jointInsID;
			// The joint instance ID is flagged IsGuid before it is stored under "jointID".
			tmp.IsGuid = true;
			info.Add("jointID", tmp);

			return hresult.s_Ok;
		}

		/// <summary>
		/// Чтение объекта из потока свойств
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			if (info == null)
			{
				return hresult.e_InvalidArg;
			}

			// The minor value is read but not checked; a missing key aborts with E_FAIL, leaving
			// fields read before it already assigned.
			int nMajor;
			if (!info.GetValue("Major", out nMajor))
			{
				return hresult.e_Fail;
			}
			int nMinor;
			if (!info.GetValue("Minor", out nMinor))
			{
				return hresult.e_Fail;
			}
			if (nMajor != infoMajor)
			{
				return hresult.e_Fail;
			}

			if (!info.GetValue("m_tfm", out m_tfm))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("point", out m_basePoint))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("size_M", out m_sizeMarker))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("text_M", out m_textSize))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("noteID", out m_noteID))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("jointID", out m_jointInsID))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("isJN", out m_isJointNote))
			{
				return hresult.e_Fail;
			}
			if (!info.GetValue("view", out m_hostViewID))
			{
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Сохранение объекта
		/// </summary>
		/// <param name="S"></param>
		/// <returns></returns>
		public override hresult write(McStream S)
		{
			// Field order here must match read exactly; new fields go at the end with a higher
			// minor version.
			S.PutVersion(curMajor, curMinor);
			S.PutMatrix(m_tfm);
			S.PutPoint(m_basePoint);
			S.PutDouble(m_sizeMarker);
			S.PutDouble(m_textSize);
			S.PutId(m_noteID);
			S.PutBool(m_isJointNote);
			S.PutId(m_hostViewID);
			S.PutId(m_jointInsID);


			S.PutString(m__strID);

			S.PutGUID(m_JointNodeGuid);

			S.PutBool(m_bHideMark);

			S.PutInt((int)m_currentMarkType);

			//end 
			S.WriteVersionBlockEnd();

			return hresult.s_Ok;
		}

		/// <summary>
		/// Загрузка объекта
		/// </summary>
		/// <param name="S"></param>
		/// <returns></returns>
		public override hresult read(McStream S)
		{
			short major, minor;
			if (!S.GetVersion(out major, out minor)) return hresult.e_Fail;
			if (major != curMajor) return hresult.e_Fail;

			if (!S.GetMatrix(ref m_tfm)) return hresult.e_Fail;
			if (!S.GetPoint(ref m_basePoint)) return hresult.e_Fail;
			if (!S.GetDouble(out m_sizeMarker)) return hresult.e_Fail;
			if (!S.GetDouble(out m_textSize)) return hresult.e_Fail;
			if (!S.GetId(ref m_noteID)) return hresult.e_Fail;
			if (!S.GetBool(out m_isJointNote)) return hresult.e_Fail;
			if (!S.GetId(ref m_hostViewID)) return hresult.e_Fail;
			if (!S.GetId(ref m_jointInsID)) return hresult.e_Fail;

			// Optional fields are reset first so streams from older minor versions get defaults.
			m__strID = null;
			m_JointNodeGuid = System.Guid.Empty;
			
			if (minor >= 1)
			{
				if (!S.GetString(out m__strID)) return hresult.e_Fail;
				// When MoveCopy is the only active command mode and this object already has an ID,
				// the text from the stream is replaced by that ID.
				if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.MoveCopy)
				{//save temporary
					if (!ID.IsNull)
					{
						m__strID = ID.ToString();
					}
				}

				if (!S.GetGUID(ref m_JointNodeGuid)) return hresult.e_Fail;
			}
			// Streams at minor 1 or below leave the marker visible; streams at minor 2 or below
			// leave it a rhomb.
			m_bHideMark = false;
			if (minor > 1)
			{
				if (!S.GetBool(out m_bHideMark)) return hresult.e_Fail;
			}
			m_currentMarkType = JointMarkerType.Rhomb;
			if (minor > 2)
			{
				int markType;
				if (!S.GetInt(out markType)) return hresult.e_Fail;
				m_currentMarkType = (JointMarkerType)markType;
			}
			

			//end
			if (!S.ReadVersionBlockEnd()) return hresult.e_Fail;

			// Older streams without a node GUID derive it from the joint instance, if that
			// resolves now.
			if (m_JointNodeGuid == System.Guid.Empty)
			{
				SetJointNodeGuid();
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// Включение сериализации объекта
		/// </summary>
		/// <returns></returns>
		public override bool SupportMcStreamSerialization()
		{
			return true;
		}

		/// <summary>
		/// Обработка взаимодействующего объекта
		/// </summary>		
		/// <param name="ent">Взаимодействующий объект</param>
		/// <param name="Erased">Признак удаления объекта - выполнения
		/// операции RfPersistentReactors.Erase или проверки признака IsErased
		/// при выборке неразобранных объектов с реакторами</param>
		public override void OnPersistentReactor(McDbObject ent, bool Erased)
		{
			// Non-erase notifications: a name change on the joint instance refreshes the note
			// text, and a change on the note pushes its text into the joint designation, updating
			// all instances when that succeeds.
			if (Erased == false)
			{
				if (ent.ID == m_jointInsID)
				{
					if ((ent.ChangesMask & (uint)McDbObject.ObjChangesType.Name) != 0)
					{
						TryModify();
						UpdateNoteKnotParams(null);
					}
					return;
				}
				else if (ent.ID == m_noteID)
				{
					if (UpdateDesignationFromNote())
					{
						var kmJ = KmJ;
						if (KmJ != null)
						{
							kmJ.UpdateAllJointIns();
						}
						return;
					}
				}
			}
			else
			{
                // Applies to any erased KmJointInstance that notifies this marker; the marker
                // moves to the first remaining instance of its joint, or erases itself when the
                // joint or its instances are gone.
                if ((ent.Entity as KmJointInstance) != null)
                {
                    //удаляют, кроме вспомогательных -  удалить JointMarker
					var kmJointIns = KmJ;
					if (KmJ == null)
					{
						DbEntity.Erase();
						return;
					}

					var jIns = KmJ.GetJointInsIds();
					if (jIns.Count < 1)
					{
						DbEntity.Erase();
						return;
					}

					m_jointInsID = McObjectId.Null;
					foreach(var elem in jIns)
					{
						// Only the first ID is taken; the setter keeps the existing node GUID.
						JointInsID = elem;
						break;
                    }
					if (m_jointInsID.IsNull)
					{
						DbEntity.Erase();
						return;
					}
				}

                // Clearing the ID before resetting the flag keeps the setter's RebuildNoteKnot
                // from erasing the already erased note.
                if (ent.ID == m_noteID)
                {
                    {
                        m_noteID = McObjectId.Null;
                        IsNoteKnote = false;
                    }
                }
			}
		}

		/// <summary>
		/// Returns true only when the note holds an integer that differs from the index and the new
		/// index is kept. With no joint node and a note "12", NumJoint stays 0, so the note is
		/// reset to "0" and false is returned.
		/// </summary>
		bool UpdateIndexFromNote()
        {
			var noteKnot = m_noteID.GetObjectOfType<McNoteKnot>();
			if (noteKnot == null) return false;

			var knoteStr = noteKnot.Knot;
			int knoteVal = -1;
			if(!int.TryParse(knoteStr, out knoteVal))
            {
				return false;
            }

			if (NumJoint == knoteVal) return false;
			NumJoint = knoteVal;
			if (NumJoint != knoteVal)
            {
				noteKnot.Knot = NumJoint.ToString();
				return false;
            }

			return true;
		}

		/// <summary>
		/// Same scheme for designation text: with no joint node and a note "K5", DesignationJoint
		/// stays "0", so the note is written back to "0" and the method returns false.
		/// </summary>
		bool UpdateDesignationFromNote()
        {
			var noteKnot = m_noteID.GetObjectOfType<McNoteKnot>();
			if (noteKnot == null) return false;

			var knoteStr = noteKnot.Knot;

			if (DesignationJoint == knoteStr)
				return false;
			DesignationJoint = knoteStr;

			if (DesignationJoint != knoteStr)
			{
				noteKnot.Knot = DesignationJoint;
				return false;
			}

			return true;
        }

		/// <summary>
		/// Always returns true after calling the overload with 0, so callers' checks on its result
		/// always pass.
		/// </summary>
		public bool TryModify()
		{
			TryModify(0);
			return true;
		}

		/// <summary>
		/// Отрисовка объекта
		/// </summary>
		/// <param name="dc"></param>
		public override void OnDraw(GeometryBuilder dc)
		{
			// Cleared first so a hidden marker leaves no old geometry behind.
			dc.Clear();
			if (HideMarker) return;

			dc.Color = McEntityComboBox.ColorGreen;
			Matrix3d ecs;
			GetECS(out ecs);
			// Example: after a move by (10,5,0) both m_tfm and the base point hold that offset, so
			// basePt comes out at the object origin.
			Point3d basePt = m_basePoint.TransformBy(ecs.Inverse());
			// Scaled half-size: with size 3 and entity scale 2 the shape extends 6 units from its
			// centre.
			double dScale = m_sizeMarker * DbEntity.Scale;

			if (m_currentMarkType == JointMarkerType.Circle)
			{
				dc.DrawCircle(basePt, dScale);
			}

			// A marker type outside the enum draws an empty polyline.
			if (m_currentMarkType != JointMarkerType.Circle)
			{
				Polyline3d polyline = new Polyline3d();

				if (m_currentMarkType == JointMarkerType.Rhomb)
				{
					polyline = RhombGeom(basePt, dScale);
				}
				else if (m_currentMarkType == JointMarkerType.Square)
				{
					polyline = SquareGeom(basePt, dScale);
				}

				dc.DrawGeometry(polyline);
			}

			//area for note area
			TextGeom numberDraw = new TextGeom();
			numberDraw.Text = DesignationJoint;
			numberDraw.VertAlign = VertTextAlign.Center;
			numberDraw.Origin = basePt;
			numberDraw.Height = m_textSize * DbEntity.Scale;
			numberDraw.HorizAlign = HorizTextAlign.Center;

			dc.DrawText(numberDraw);
		}

		/// <summary>
		/// Вывод ромба
		/// </summary>
		/// <param name="stPoint"></param>
		/// <returns></returns>
		Polyline3d RhombGeom(Point3d stPoint, double dScale)
		{
			// ZAxis cross (0,d,0) is (-d,0,0), so top and bottom lie d from the centre on Y, and
			// left and right d/2 on X: with d = 3 the vertices are (0,-3), (-1.5,0), (0,3),
			// (1.5,0) relative to the centre.
			Vector3d dXOffset = Vector3d.YAxis * dScale;
			Vector3d dYOffset = Vector3d.ZAxis.CrossProduct(dXOffset);

			//bottom
			Point3d ptBottom = new Point3d();
			ptBottom = stPoint - dXOffset;
			//left
			Point3d pntLeft = new Point3d();
			pntLeft = stPoint + dYOffset / 2;//тк отступ по Y в 2 раза больше,то делим на 2
			//top
			Point3d pntTop = new Point3d();
			pntTop = stPoint + dXOffset;
			//right
			Point3d pntRight = new Point3d();
			pntRight = stPoint - dYOffset / 2;


			Polyline3d polyline = new Polyline3d();
			polyline.Vertices.AddVertex(ptBottom);
			polyline.Vertices.AddVertex(pntLeft);
			polyline.Vertices.AddVertex(pntTop);
			polyline.Vertices.AddVertex(pntRight);

			polyline.SetClosed(true);

			return polyline;
		}

		/// <summary>
		/// Вывод квадрата
		/// </summary>
		/// <returns></returns>
		Polyline3d SquareGeom(Point3d stPoint, double dScale)
		{
			// Same offsets at full length on both axes give a square of side 2d; with d = 3 the
			// corners are at (±3, ±3) from the centre.
			Vector3d dXOffset = Vector3d.YAxis * dScale;
			Vector3d dYOffset = Vector3d.ZAxis.CrossProduct(dXOffset);

			//правый нижний
			Point3d pntRightBot = new Point3d();
			pntRightBot = stPoint - dXOffset - dYOffset;
			//правый верхний
			Point3d pntRightTop = new Point3d();
			pntRightTop = stPoint + dXOffset - dYOffset; 
			//левый верхний
			Point3d pntLeftTop = new Point3d();
			pntLeftTop = stPoint + dXOffset + dYOffset; 
			//левый нижний
			Point3d ptLeftBot = new Point3d();
			ptLeftBot = stPoint - dXOffset + dYOffset;

			Polyline3d polyline = new Polyline3d();
			polyline.Vertices.AddVertex(pntRightBot);
			polyline.Vertices.AddVertex(pntRightTop);
			polyline.Vertices.AddVertex(pntLeftTop);
			polyline.Vertices.AddVertex(ptLeftBot);

			polyline.SetClosed(true);

			return polyline;
		}

		/// <summary>
		/// Грипы объекта
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			// The grip sits at the translation part of m_tfm; dragging moves the whole entity by
			// the drag offset through its database entity and updates it.
			Point3d stPoint = Point3d.Origin.TransformBy(m_tfm);
			info.AppendGrip(new McSmartGrip<KmJointMark>(stPoint, McBaseGrip.GripAppearance.Standard, 0.0, Strings.FenceDragAnObject,
				System.Drawing.Color.Cyan,
				(KmJointMark obj, McBaseGrip grip, Vector3d offset_wcs) =>
				{
					if (obj.TryModify())
					{
						grip.AlignCamera = true;
						Matrix3d tfm = Matrix3d.Displacement(offset_wcs);
						obj.DbEntity.Transform(tfm);
						obj.DbEntity.Update();
					}
				}));

			return true;
		}

		#region IMcDynamicProperties Members
		/// <summary>
		/// Returns an empty list when the project check fails; names whose _GetProperty result is
		/// null, such as JointCount without a joint instance, are left out.
		/// </summary>
		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			exclusive = true;

			List<McDynamicProperty> properties = new List<McDynamicProperty>();
			if (!IsProjectOk) return properties;

			var tmp = _GetProperty("markType");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("markTSize");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("markSize");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("JointDes");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("JointCount");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("asmViewId");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("note");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("OneJointMass");
			if (tmp != null) properties.Add(tmp);

			tmp = _GetProperty("JointMass");
			if (tmp != null) properties.Add(tmp);

			return properties;
		}

		public McDynamicProperty GetProperty(string name)
		{
			if (!IsProjectOk) return null;

			return _GetProperty(name);
		}

		/// <summary>
		/// Names here must match the cases in SetPropertyValue; that method also accepts
		/// "JointIndex", which is not offered here.
		/// </summary>
		private McDynamicProperty _GetProperty(string name)
		{
			if (name == null)
				return null;

			switch (name)
			{
				case "markTSize":
					{
						var prop = new KmProp(this, name, Resources.Strings.JMTextSize, m_textSize);
						prop.SetCategory(Resources.Strings.JointMarkerClsName);
						prop.SetReadOnly(-1);

						return prop;
					}
				case "JointDes":
					{
						var prop = new KmProp(this, name, Resources.Strings.JointDesignation, DesignationJoint);
						prop.SetCategory(Resources.Strings.JointClsLocalName);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "JointCount":
					{
						var jointIns = SrcJointIns;
						if (jointIns == null) return null;

						var prop = new KmProp(this, name, Resources.Strings.JMJointCount, jointIns.CountJointsMarkers);
						prop.SetCategory(Resources.Strings.JointClsLocalName);
						prop.SetReadOnly(1);
						return prop;
					}

				case "OneJointMass":
					{
						var kmj = KmJ;
						if (kmj == null) return null;
						var prop = new KmProp(this, name, Resources.Strings.UnitWeightKg, kmj.OneJointMass);
						prop.SetCategory(Resources.Strings.JointClsLocalName);
						prop.SetReadOnly(1);
						return prop;
					}
				case "JointMass":
					{
						var kmj = KmJ;
						if (kmj == null) return null;
						var prop = new KmProp(this, name, Resources.Strings.AsmOccTotalMass, kmj.AllJointMass);
						prop.SetCategory(Resources.Strings.JointClsLocalName);
						prop.SetReadOnly(1);
						return prop;
					}
				case "markType":
					{
						// The choices are the three localized texts, which SetPropertyValue turns
						// back into the enum through MarkerTypeConvertToEnum.
						string sType = "";
						MarkerTypeConvertToString(m_currentMarkType, out sType);

						var prop = new KmProp(this, name, Resources.Strings.JMMarkerType, sType);
						prop.SetCategory(Resources.Strings.JointMarkerClsName);
						List<String> items = new List<String>();
						items.Add(Resources.Strings.JMRhomb);
						items.Add(Resources.Strings.JMCircle);
						items.Add(Resources.Strings.JMSquare);
						prop.SetValues(items);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "markSize":
					{
						var prop = new KmProp(this, name, Resources.Strings.JMMarkerSize, m_sizeMarker);
						prop.SetCategory(Resources.Strings.JointMarkerClsName);
						prop.SetReadOnly(-1);
						return prop;
					}
				case "asmViewId":
					{
						var viewInst = HostViewInst;
						if (viewInst == null || viewInst.KmV == null) return null;
						var prop = new KmProp(this, name, Resources.Strings.JMViewName, viewInst.KmV.Name);
						prop.SetCategory(Resources.Strings.JointMarkerClsName);
						prop.SetReadOnly(1);
						return prop;
					}

				case "note":
					{
						var prop = new KmProp(this, name, Resources.Strings.JMJointLeader, m_isJointNote);
						prop.SetCategory(Resources.Strings.Marking);
						prop.SetReadOnly(-1);

						return prop;
					}
			}
			return null;
		}

		/// <summary>
		/// Returns true when the property was handled, including sizes equal to the current one,
		/// and false for unknown names, failed checks or wrong value types; extStoredVal receives
		/// the stored value.
		/// </summary>
		public bool SetPropertyValue(string sysPropName_arg, object propValue, ref object extStoredVal)
		{
			if (!IsProjectOk) return false;

			if (sysPropName_arg == null)
				return false;

           switch (sysPropName_arg)
			{
				case "markTSize":
					{
						double dSize = Convert.ToDouble(propValue);
						if (dSize == m_textSize) { return true; }

						TryModify();
						m_textSize = dSize;
						extStoredVal = propValue;
						return true;
					}
				case "JointIndex":
					{
						var kmJ = KmJ;
						if (kmJ == null) return false;
						// The unboxing cast needs a boxed int; any other type throws
						// InvalidCastException.
						kmJ.Index = (int)propValue;
						extStoredVal = kmJ.Index;
						kmJ.UpdateAllJointIns();
						return true;
					}
				case "JointDes":
					{
						var kmJ = KmJ;
						if (kmJ == null || !(propValue is string))
							return false;
						var val = (string)propValue;
						TryModify();
						// The designation is stored on the shared joint node and then pushed to
						// all its instances; this marker reads its text from that node.
						kmJ.DesignationJointIns = val;
						extStoredVal = kmJ.DesignationJointIns;
						kmJ.UpdateAllJointIns();
						return true;
					}
				case "markType":
					{
						JointMarkerType markVal;
						if (!MarkerTypeConvertToEnum(propValue as string, out markVal))
							return false;

						TryModify();
						m_currentMarkType = markVal;
						extStoredVal = propValue;
						return true;
					}
				case "markSize":
					{
						double dSize = Convert.ToDouble(propValue);
						if (dSize == m_sizeMarker) { return true; }

						TryModify();
						m_sizeMarker = dSize;
						extStoredVal = propValue;
						// With a null argument this refreshes only the existing note's text.
						UpdateNoteKnotParams(null);
						return true;
					}
				case "note":
					{
						if (!(propValue is bool))
							return false;

						// Goes through the setter so the leader is created or erased.
						IsNoteKnote = (bool)propValue;
						extStoredVal = propValue;

						return true;
					}
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Вызывается при MouseMove
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="args"></param>
		void OnMoveMarker(object obj, InputEventArgs args)
		{
			TryModify();

			Matrix3d tfm;
			GetECS(out tfm);

			Point3d curr = Point3d.Origin.TransformBy(tfm);
			// Moves the object origin onto the cursor: origin at (10,5,0) and cursor at (12,9,0)
			// give a displacement of (2,4,0).
			Matrix3d moveTranslation = Matrix3d.Displacement(args.Point - curr) ;

			DbEntity.Transform(moveTranslation);
			DbEntity.Update();

			var prevScope = HostViewInst;
			KmViewInstance currentScope = null;
			McObjectId hostScopeId = McObjectId.Null;

			var koint = SrcJointIns;
			if (koint == null) return;


			var kmPrj = koint.KmProj;
			if (kmPrj == null) return;

			// Picks the working view for the cursor among the placement candidates; when it
			// differs from the current host, the old view is unhighlighted, the host ID set
			// directly and the new view highlighted.
			currentScope = kmPrj.GetOrCreateWorkingViewInstance(null, args.Point, false
				, true, m__targetViewInstancesCandidates, kmPrj.CorrectProjType(KmProject.PrjType.KM)
				);
			if (currentScope != null)
			{
				hostScopeId = currentScope.ID;
			}

			//КТОР:временная мера
			if (!hostScopeId.IsNull)
			{
				if (prevScope == null || prevScope.ID != hostScopeId)
				{
					var view = hostScopeId.GetObject() as KmViewInstance;
					if (view != null)
					{
						if (null != prevScope)
							prevScope.DbEntity.Highlight(false);

						m_hostViewID = hostScopeId;
						var hostView = view;
						hostView.DbEntity.Highlight(true);
					}
				}
			}

			return;
		}

		/// <summary>
		/// удаление и переустановка выноски
		/// </summary>
		public void RebuildNoteKnot()
		{
			// Always erases an existing note first, then creates a new one only when the flag is
			// set and a joint instance exists.
			if (!m_noteID.IsNull)
			{
				McObjectManager.Erase(m_noteID);
				m_noteID = McObjectId.Null;
			}

			if (m_isJointNote)
			{
				if (SrcJointIns == null) return;
				
				var note = new McNoteKnot();
				UpdateNoteKnotParams(note);
				// Only a note added to the document is referenced by the host view, stored, and
				// given a reactor to this marker, so that edits to it reach OnPersistentReactor.
				if (note.DbEntity.AddToCurrentDocument())
				{
					var hostView = HostViewInst;
					if (hostView != null)
						hostView.ReferenceDesignObject(note.ID);

					TryModify();
					m_noteID = note.ID;

					//устанавливаем связываение реактором
					note.DbEntity.AddReactor(this.ID, true);
				}
			}
		}

		private void UpdateNoteKnotParams(McNoteKnot noteKnot)
		{
			// With a null argument and an existing note, only the note text is refreshed; geometry
			// is set only when a note object is passed in.
			if (!m_noteID.IsNull && noteKnot == null)
			{
				var noteObject = m_noteID.GetObjectOfType<McNoteKnot>();
				if (noteObject == null)
					return;

				noteObject.Knot = DesignationJoint;
				return;
			}			

			if (noteKnot == null)
				return;

			double dScale = DbEntity.Scale;
			Point3d ptArray = m_basePoint;
			noteKnot.Center = ptArray;
			// Default layout: with size 3 and scale 1 the rack sits (6,6) from the centre and the
			// radius is 4.5.
			noteKnot.Rack = ptArray + Vector3d.XAxis * m_sizeMarker * dScale * 2.0 + Vector3d.YAxis * m_sizeMarker * dScale * 2.0;
			double dRadKrug = m_sizeMarker * dScale * 1.5;

			var jointIns = SrcJointIns;
            if (null != jointIns)
            {
                // With a joint frame, the first segment length sets the radius; when Util.FLT(dRf,
                // dTrues) holds it is replaced by twice the scaled size, e.g. 6 giving radius 3
                // and a rack 3.75 along each axis.
                Polyline3d ptArrayK = jointIns.GetFrameWithMeasureScale( 1.0, KmJointInstance.JointTypeBreaks.Linear );
                if (ptArrayK.Points.Count > 1)
                {
                    double dRf = ptArrayK.Points[0].DistanceTo(ptArrayK.Points[1]);
                    double dTrues = m_sizeMarker * dScale * 2.0;
                    if (Util.FLT(dRf, dTrues))
                    {
                        dRf = dTrues;
                    }
                    dRadKrug = dRf / 2.0;
                    noteKnot.Rack = ptArray + Vector3d.XAxis * dRadKrug * 1.25 + Vector3d.YAxis * dRadKrug * 1.25;
                }

                noteKnot.DbEntity.Scale = jointIns.DbEntity.Scale;
            }

            // Both radii are equal, so the note outline is round.
            noteKnot.XRadius = noteKnot.YRadius = dRadKrug;
			noteKnot.Knot = DesignationJoint;
		}

        /// <summary>
        /// Returns the schematic view instance of the joint's group whose bounding box is nearest
        /// the point; joint instances are skipped, and null comes back when there is no joint
        /// instance, no group or no match.
        /// </summary>
        private KmViewInstance FindView(Point3d pnt_dcs)
        {
            double minDist = double.MaxValue;

			var jointIns = SrcJointIns;
			if (jointIns == null) return null;

			var group = jointIns.HostKmGroup;
			if (group == null) return null;

			KmViewInstance targView = null;
            foreach (var view in KmViewInstance.GetViewsInstancesByDoc(DbEntity.Document, true))
            {
                if (view is KmJointInstance) { continue; }
                if (false == view.IsSchematic) { continue; }
                if (view.HostKmGroup != group) { continue; }

                double distToView = view.DbEntity.BoundingBox.DistanceTo(pnt_dcs);
                // Strict comparison keeps the first view found when distances tie.
                if (distToView < minDist)
                {
                    minDist = distToView;
                    targView = view;
                }
            }
            return targView;
        }

		/// <summary>
		/// Запуск "Вставить марку стыка" (InsertJointMark)
		/// </summary>
		/// <param name="pnt"></param>
		/// <returns></returns>
		public bool PlaceJointMarker(Point3d pnt)
		{
			var jointIns = SrcJointIns;
            if (jointIns == null) { return false; }

			//если маркер не в документе - добавляем в текущий - если уже в документе - то трогать не нужно
			if (DbEntity.DocumentID.IsNull)
			{
				if (!DbEntity.AddToCurrentDocument()) return false;
			}

			m_tfm = Matrix3d.Identity;
			m_basePoint = Point3d.Origin;
			DbEntity.Update();
			TryModify();
		
			//устанавливаем связываение реактором
			{
				jointIns.DbEntity.AddReactor(ID, true);
			}		
			
			//привязываем к проекции
			var view = FindView(pnt);
			if (view != null)
			{
				view.ReferenceDesignObject(ID);
			}

			var scale = pnt.GetAsVector();
			// From an identity matrix this gives a pure translation to pnt, matching the base
			// point set below so OnDraw draws at the object origin.
			m_tfm = m_tfm.PreMultiplyBy(Matrix3d.Displacement(scale));
			m_hostViewID = view != null ? view.ID : McObjectId.Null;
			m_basePoint = pnt;

			// Host view and base point are set before this because the setter builds the note at
			// the base point and registers it with the host view.
			IsNoteKnote = true;

			{
				DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30007, "");
			}
			DbEntity.Scale = jointIns.DbEntity.Scale;
			DbEntity.Update();

            return true;
		}
    };
}
