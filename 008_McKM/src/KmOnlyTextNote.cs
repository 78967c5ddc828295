using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;

using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using McUnits;
using McKM.Resources;

namespace McKM
{
	/// <summary>
	/// 绘制只带文字的标注
	/// </summary>
	[CustomEntity("{147BEAAB-3628-4d36-AC80-ED9821D3A79D}", "KmOnlyTextNote",
		"McKM.Resources.Strings.resources/PileNoteOnlyText")]
	public class KmOnlyTextNote : McCustomBase, IMcDynamicProperties, IMcStreamSerializable
	{

		internal enum ScaleType
		{
			Symbols = 0,
			Measure = 1,
		}

		// Отметки и примечания
		internal enum MarkPosType
		{
			Position = 0, // Отметка - позиция элемента
			Type_Position = 1, // Марка - тип + позиция элемента
			Mark = 2, // Отметка - позиция детали
			Type_Mark = 3, // Марка - тип + позиция детали
		}

		/// <summary>
		/// Positive means the global system settings are used; it starts as 1.
		/// </summary>
		private int m_iSysParams = 1;

		// ID строкой
		private string m__strID = null;

		// матрица
		protected Matrix3d m_tfm;

		// базовая точка
		private Point3d m_basePoint;

		// Размер текста выноски
		private double m_sizeUpperText;
		// Размер текста сноски
		private double m_sizeLowerText;

		// Признак "Показывать Позиция"
		private bool m_bPosition;

		// Признак "Показывать Масштаб"
		private bool m_bScale;

		// Признак "Показывать Типоразмер"
		private bool m_bDimType;

		// Признак "Показывать Материал"
		private bool m_bMaterial;


		// Позиция изделия
		private string m_strPosition;

		// Масштаб
		private double m_dScale;

		// Типоразмер
		private string m_strDimType;

		// Материал
		private string m_strMaterial;

		// Текстовый стиль
		private string m_strTextStyle;

		// ID объекта-владельца
		private McObjectId m_ParrentObjectId;

		// Использовать масштаб в примечании
		private ScaleType m_scaleType;

		// Текст выноски (согласно параметрам)
		private string m_strUpperText;

		// Текст сноски (согласно параметрам)
		private string m_strLowerText;

		// Как отображать элемент в примечании:
		//	- номер позиции
		//	- в виде марки (тип + позиция) элемента
		//	- номер позиции детали
		//	- в виде марки (тип + позиция) детали
		private MarkPosType m_markPosType;
		private bool m_bShowDivid;

		private bool m_bUpdateText = false;

		#region Public members
		/// <summary>
		/// уникальное свойство класса (guid код)
		/// </summary>
		public static Guid TypeID
		{
			get
			{
				return GetTypeID(typeof(KmOnlyTextNote));
			}
		}

		// Базовая точка
		public Pelvira.Geometry.Point3d BasePoint
		{
			set
			{
				if (KmUtil.Equ(m_basePoint, value))
				{
					return;
				}
				TryModify();
				m_basePoint = value;
				m_tfm = Matrix3d.Displacement(value.GetAsVector());
			}
			get { return m_basePoint; }
		}

		// Размер текста выноски
		public double SizeUpperText
		{
			set
			{
				if (KmUtil.Equ(m_sizeUpperText, value))
				{
					return;
				}
				TryModify(false);
				m_sizeUpperText = value;
			}
			get { return m_sizeUpperText; }
		}

		// Размер текста сноски
		public double SizeLowerText
		{
			set
			{
				if (KmUtil.Equ(m_sizeLowerText, value))
				{
					return;
				}
				TryModify(false);
				m_sizeLowerText = value;
			}
			get { return m_sizeLowerText; }
		}

		// Отображать позицию объекта
		public bool ShowObjPosition
		{
			set
			{
				// While system parameters are in use, the display flags cannot be set one by one;
				// the call is ignored without an error.
				if (SysParams)
				{
					return;
				}
				TryModify();
				m_bPosition = value;
			}
			get { return m_bPosition; }
		}

		// Отображать масштаб
		public bool ShowScale
		{
			set
			{
				if (SysParams)
				{
					return;
				}
				TryModify();
				m_bScale = value;
			}
			get { return m_bScale; }
		}

		// Отображать типоразмер
		public bool ShowDimType
		{
			set
			{
				if (SysParams)
				{
					return;
				}
				TryModify();
				m_bDimType = value;
			}
			get { return m_bDimType; }
		}

		// Отображать марку стали
		public bool ShowMaterial
		{
			set
			{
				if (SysParams)
				{
					return;
				}
				TryModify();
				m_bMaterial = value;
			}
			get { return m_bMaterial; }
		}

		// Использовать настройки из Системных параметров
		public bool SysParams
		{
			// Turning system parameters on rebuilds the texts first and only then reloads the
			// global settings, so the text built right away uses the flags held before the reload;
			// the pending flag set by TryModify rebuilds it again with the new values on the next
			// OnUpdate. Turning them off keeps the current values, which then become editable.
			set
			{
				TryModify();
				// Stored as 1 or -1, not as a bool, because the same number goes straight to
				// SetReadOnly in GetProperty: positive locks the fields, negative unlocks them.
				m_iSysParams = value ? 1 : -1;
				if (value)
				{
					UpdateMarkText();
					InitializeParams();
					UpdateScale();
				}
			}
			get
			{
				return m_iSysParams > 0;
			}
		}


		//  Позиция изделия
		public string ObjPosition
		{
			set
			{
				if (value == m_strPosition) {
					return;
				}
				TryModify();
				m_strPosition = value;
			}
			get { return m_strPosition; }
		}

		// Масштаб
		public double Scale
		{
			set
			{
				if (KmUtil.Equ(m_dScale, value))
				{
					return;
				}
				TryModify();
				m_dScale = value;
			}
			get { return m_dScale; }
		}

		// Типоразмер
		public string DimType
		{
			set
			{
				if (value == m_strDimType) {
					return;
				}
				TryModify();
				m_strDimType = value;
			}
			get { return m_strDimType; }
		}

		// Материал
		public string Material
		{
			set
			{
				if (value == m_strMaterial) {
					return;
				}
				TryModify();
				m_strMaterial = value;
			}
			get { return m_strMaterial; }
		}

		// Используемый масштаб в примечании
		internal ScaleType CurrentScaleType
		{
			set
			{
				if (value == m_scaleType) {
					return;
				}
				TryModify();
				m_scaleType = value;
				UpdateScale();
			}
			get { return m_scaleType; }
		}

		// ID объекта-владельца
		internal McObjectId ParrentObjectId
		{
			get { return m_ParrentObjectId; }
		}

		// Текст выноски
		internal string UpperText
		{
			set
			{
				if (value == m_strUpperText) {
					return;
				}
				TryModify();
				m_strUpperText = value;
			}
			get { return m_strUpperText; }
		}

		// Текст сноски
		internal string LowerText
		{
			set
			{
				if (value == m_strLowerText) {
					return;
				}
				TryModify();
				m_strLowerText = value;
			}
			get { return m_strLowerText; }
		}
		internal MarkPosType TypeMarking
		{
			get { return this.m_markPosType; }
			set
			{
				if (value == m_markPosType)
					return;
				TryModify();
				m_markPosType = value;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Конструктор для "звезд"
		/// </summary>
		public KmOnlyTextNote()
			: base()
		{
			onCreate(CreateObjectFlags.None);
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public KmOnlyTextNote(CreateObjectFlags flags)
			: base()
		{
			onCreate(flags);
		}
		#endregion

		#region Отметка-примечание

		// Текст "Отметки" согласно указанному типу для элемента, на который ссылается данный объект.
		//
		// ПАРАМЕТРЫ:
		//
		//	sb -	[out].
		//			Если передаётся объект StringBuilder, то в него будет добавлена текстовая строка для отметки.
		//			Так же строка возвращается результатом функции.
		//
		// ВОЗВРАЩАЕТ:
		//	Выбранная функцией строка отметки.
		//
		private string GetMarkPosTypeText(StringBuilder sb = null)
		{
			// sb may be given by the caller. If any link from the parent to its project is
			// missing, nothing is appended and an empty string comes back, so the upper text then
			// holds only the scale part.
			if (sb == null)
				sb = new StringBuilder();

			McEntity mcObj = m_ParrentObjectId.GetObjectOfType<McEntity>();
			if (mcObj == null)
				return string.Empty;
			IKmGenericObjInst objInst = mcObj as IKmGenericObjInst;
			if (objInst == null)
				return string.Empty;
			IKmGenericObj kmObj = objInst.KmO;
			if (kmObj == null)
				return string.Empty;
			IKmGenericMetaObj mObj = kmObj.MetaObj;
			if (mObj == null || mObj.Project == null)
				return string.Empty;
			KmProject kmProject = mObj.Project;
			switch (m_markPosType)
			{
				case MarkPosType.Position:
					{
						// Позиция
						sb.Append(Resources.Strings.KmLeaderPos);
						sb.Append(m_strPosition);
						break;
					}
				case MarkPosType.Type_Position:
					{
						// марка - тип + позиция
						string objTypeID = mObj.ObjectTypeID;
						string typeMark = kmProject.GetLocalizedObjectTypeByObjTypeID(objTypeID, false);
						sb.Append(typeMark);
						sb.Append(" ");
						sb.Append(m_strPosition);
						break;
					}
				case MarkPosType.Mark:
					{
						// Позиция детали
						sb.Append(mObj.PartPosition);
						break;
					}
				case MarkPosType.Type_Mark:
					{
						// марка детали - тип + позиция
						string objTypeID = mObj.ObjectTypeID;
						string typeMark = kmProject.GetLocalizedObjectTypeByObjTypeID(objTypeID, false);
						sb.Append(typeMark);
						sb.Append(" ");
						sb.Append(mObj.PartPosition);
						break;
					}
			}
			return sb.ToString();
		}

		// Обновить верхний текст согласно параметрам
		private void UpdateUpperText()
		{
			StringBuilder sb = new StringBuilder();

			// Тип и позиция отметок
			GetMarkPosTypeText(sb);

			// Масштаб
			if (m_bScale)
			{
				// Example: Symbols scale type with m_dScale 100 gives "<mark> (M" plus the style's
				// name for 100 plus ")"; the style decides how the name is written.
				sb.Append(" (M");
				if (m_scaleType == ScaleType.Measure)
				{
					sb.Append(McObjectManager.CurrentStyle.MeasureScaleToName(m_dScale));
				}
				else
				{
					sb.Append(McObjectManager.CurrentStyle.ScaleToName(m_dScale));
				}
				sb.Append(")");
			}
			TryModify(false); m_strUpperText = sb.ToString();
		}

		// Обновить нижний текст согласно параметрам
		private void UpdateLowerText()
		{
			StringBuilder sb = new StringBuilder();

			// Типоразмер
			if (m_bDimType)
			{
				sb.Append(m_strDimType);
			}

			// Марка стали
			if (m_bMaterial)
			{
				// The space is added even when the size is hidden, so with only material shown the
				// lower text starts with a space.
				sb.Append(" ");
				sb.Append(m_strMaterial);
			}
			TryModify(false);
			m_strLowerText = sb.ToString();
		}

		// Обновить согласно параметрам и информации, полученной от основного объекта
		public void UpdateMarkText()
		{
			// Обновить текст выноски
			UpdateUpperText();

			// Обновить текст сноски
			UpdateLowerText();
		}

		private bool SetUpperText(string strNewVal)
		{
			// An empty value does not clear the text; it only marks the text for rebuilding, so
			// the next update replaces it with text built from the flags.
			if (string.IsNullOrEmpty(strNewVal))
				return TryModify(true);

			if (strNewVal == m_strUpperText)
				return true;

			TryModify(false);
			m_strUpperText = strNewVal;
			return true;
		}

		private bool SetLowerText(string strNewVal)
		{
			if (string.IsNullOrEmpty(strNewVal))
				return TryModify(true);

			if (strNewVal == m_strLowerText)
				return true;

			TryModify(false);
			m_strLowerText = strNewVal;
			return true;
		}

		public bool SetParrentObjectId(McObjectId parrentId)
		{
			if (parrentId == m_ParrentObjectId)
				return true;

			TryModify();
			m_ParrentObjectId = parrentId;
			return true;
		}

		#endregion

		/// <summary>
		/// Проинициализировать параметры 
		/// </summary>
		private void InitializeParams()
		{
			m_bScale = McParamManager.GetBoolParam(33108);
			m_bDimType = McParamManager.GetBoolParam(33109);
			m_bMaterial = McParamManager.GetBoolParam(33110);

			m_strTextStyle = McParamManager.GetStringParam(33113);
			m_sizeUpperText = McParamManager.GetDoubleParam(33111);
			m_sizeLowerText = McParamManager.GetDoubleParam(33112);

			string scaleType = McParamManager.GetStringParam(33204);
			m_scaleType = ScaleTypeConvertToEnum(scaleType);
			string markPosType = McParamManager.GetStringParam(33205);
			m_markPosType = MarkTypeConvertToEnum(markPosType);
		}

		#region Dynamic properties

		/// <summary>
		/// exclusive is true, so only these properties appear in the panel. "showPos" is handled by
		/// GetProperty and SetPropertyValue but is not listed here.
		/// </summary>
		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			exclusive = true;
			List<McDynamicProperty> col = new List<McDynamicProperty>();
			McDynamicProperty prop;

			prop = GetProperty("sysParams");
			if (prop != null) {
				col.Add(prop);
			}

			// Текстовый стиль
			prop = GetProperty("style");
			if (prop != null) {
				col.Add(prop);
			}

			// Как отображать элемент в примечании:
			prop = GetProperty("markPosType");
			if (prop != null) {
				col.Add(prop);
			}

			// Признак "Показывать Масштаб"
			prop = GetProperty("showScale");
			if (prop != null) {
				col.Add(prop);
			}

			// Использовать масштаб в примечании
			prop = GetProperty("sType");
			if (prop != null) {
				col.Add(prop);
			}

			// Признак "Типоразмер"
			prop = GetProperty("showDimType");
			if (prop != null) {
				col.Add(prop);
			}

			// Признак "Марка стали"
			prop = GetProperty("showMaterial");
			if (prop != null) {
				col.Add(prop);
			}

			// Текст выноски (согласно параметрам)
			prop = GetProperty("UpText");
			if (prop != null) {
				col.Add(prop);
			}

			// Текст сноски (согласно параметрам)
			prop = GetProperty("lowerText");
			if (prop != null) {
				col.Add(prop);
			}

			// Размер текста выноски
			prop = GetProperty("upperSize");
			if (prop != null) {
				col.Add(prop);
			}

			// Размер текста сноски
			prop = GetProperty("lowerSize");
			if (prop != null) {
				col.Add(prop);
			}

			return col;
		}


		public McDynamicProperty GetProperty(string name)
		{
			// Returning null hides the property; GetProperties skips nulls, which is how the text
			// rows disappear while system parameters are in use.
			if (name == null)	return null;

			switch (name) {
				// Признак "Использовать значения из Системных параметров"
				case "sysParams":
					KmProp prop = new KmProp(this, name, Strings.SysParams, SysParams);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(-1);
					prop.SetExAttributes(ExAttributesProperties.McIgnoreInSearchAndReplace);
					return prop;

				// Текстовый стиль
				case "style":
					prop = new KmProp(this, name, Strings.TextStyle, m_strTextStyle);
					List<string> textStyles = McObjectManager.CurrentStyle.GetTextStyles();
					prop.SetValues(textStyles);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Признак "Показывать Позиция"
				case "showPos":
					prop = new KmProp(this, name, Strings.ShowPositionNum, m_bPosition);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Признак "Показывать Масштаб"
				case "showScale":
					prop = new KmProp(this, name, Strings.ShowScale, m_bScale);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Признак "Показывать Типоразмер"
				case "showDimType":
					prop = new KmProp(this, name, Strings.ShowDimType, m_bDimType);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Признак "Показывать Материал"
				case "showMaterial":
					prop = new KmProp(this, name, Strings.ShowSteelMaterial, m_bMaterial);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Размер текста выноски
				case "upperSize":
					prop = new KmProp(this, name, Strings.SizeUpperText, m_sizeUpperText);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Размер текста сноски
				case "lowerSize":
					prop = new KmProp(this, name, Strings.SizeLowerText, m_sizeLowerText);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Масштаб в примечании
				case "sType":
					prop = new KmProp(this, name, Strings.ScaleInNote, ScaleTypeConvertToString(m_scaleType));
					List<string> typs = new List<string>();
					typs.Add(ScaleTypeConvertToString(ScaleType.Symbols));
					typs.Add(ScaleTypeConvertToString(ScaleType.Measure));
					prop.SetValues(typs);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Текст выноски (согласно параметрам)
				case "UpText":
					// The free-text rows are hidden entirely while system parameters are in use,
					// since the text is then built from the flags.
					if (this.m_iSysParams > 0) {
						return null;
					}
					prop = new KmProp(this, name, Strings.TopLine, m_strUpperText);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Текст сноски (согласно параметрам)
				case "lowerText":
					if (this.m_iSysParams > 0) {
						return null;
					}
					prop = new KmProp(this, name, Strings.BottomLine, m_strLowerText);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(this.m_iSysParams);
					return prop;

				// Как отображать элемент в примечании
				case "markPosType":
					prop = new KmProp(this, name, Strings.Marking, MarkTypeConvertToString(m_markPosType));
					List<string> typesMark = new List<string>();
					typesMark.Add(MarkTypeConvertToString(MarkPosType.Position));
					typesMark.Add(MarkTypeConvertToString(MarkPosType.Type_Position));
					typesMark.Add(MarkTypeConvertToString(MarkPosType.Mark));
					typesMark.Add(MarkTypeConvertToString(MarkPosType.Type_Mark));
					prop.SetValues(typesMark);
					prop.SetCategory(Strings.PileNoteOnlyText);
					prop.SetReadOnly(m_iSysParams);
					prop.SetExAttributes(ExAttributesProperties.McIgnoreInSearchAndReplace);
					return prop;

				default:
					return null;
			}
		}

		public bool SetPropertyValue(string sysPropName_arg,
			object propValue, ref object extStoredVal)
		{
			if (sysPropName_arg == null)
			{
				return false;
			}

			switch (sysPropName_arg)
			{
				// Использовать значения из Системных параметров
				case "sysParams":
					SysParams = (bool)propValue;
					// extStoredVal is set only when a value was really applied; paths that find
					// nothing changed return true and leave it as it was.
					extStoredVal = propValue;
					return true;

				// Текстовый стиль
				case "style":
					string strStyle = (string)propValue;
					// An empty style name is refused, so the note always keeps some style name to
					// draw its text with.
					if (string.IsNullOrEmpty(strStyle)) {
						return false;
					}
					if (strStyle == m_strTextStyle) {
						return true;
					}
					TryModify();
					m_strTextStyle = strStyle;
					extStoredVal = propValue;
					return true;

				// Признак "Показывать Позиция"
				case "showPos":
					bool bPosition = Convert.ToBoolean(propValue);
					if (bPosition == ShowObjPosition) {
						return true;
					}
					ShowObjPosition = bPosition;
					extStoredVal = propValue;
					return true;

				// Признак "Показывать Масштаб"
				case "showScale":
					bool bShowScale = Convert.ToBoolean(propValue);
					if (bShowScale == ShowScale) {
						return true;
					}
					ShowScale = bShowScale;
					extStoredVal = propValue;
					return true;

				// Признак "Показывать Типоразмер"
				case "showDimType":
					bool bShowDimType = Convert.ToBoolean(propValue);
					if (bShowDimType == ShowDimType) {
						return true;
					}
					ShowDimType = bShowDimType;
					extStoredVal = propValue;
					return true;
				// Признак "Показывать Материал"
				case "showMaterial":
					bool bShowMaterial = Convert.ToBoolean(propValue);
					if (bShowMaterial == ShowMaterial) {
						return true;
					}
					ShowMaterial = bShowMaterial;
					extStoredVal = propValue;
					return true;

				// Размер текста выноски
				case "upperSize":
					double sizeUpper = Convert.ToDouble(propValue);
					SizeUpperText = sizeUpper;
					extStoredVal = propValue;
					return true;

				// Размер текста сноски
				case "lowerSize":
					double sizeLower = Convert.ToDouble(propValue);
					SizeLowerText = sizeLower;
					extStoredVal = propValue;
					return true;

				// Масштаб в примечании
				case "sType":
					string strType = (string)propValue;
					if (string.IsNullOrEmpty(strType)) {
						return false;
					}
					ScaleType nType = ScaleType.Symbols;
					// The enum goes through CurrentScaleType so that m_dScale is read again from
					// the parent for the new scale type.
					nType = ScaleTypeConvertToEnum(strType);
					TryModify();
					CurrentScaleType = nType;
					extStoredVal = propValue;
					return true;

				// Текст выноски (согласно параметрам)
				case "UpText":
					string topText = (string)propValue;
					if (topText == null) {
						return false;
					}
					if (!SetUpperText(topText)) {
						return false;
					}
					extStoredVal = propValue;
					return true;

				// Текст сноски (согласно параметрам)
				case "lowerText":
					string lowText = (string)propValue;
					if (lowText == null) {
						return false;
					}
					if (!SetLowerText(lowText)) {
						return false;
					}
					extStoredVal = propValue;
					return true;

				// Как отображать элемент в примечании
				case "markPosType":
					string strMarkType = (string)propValue;
					if (string.IsNullOrEmpty(strMarkType)) {
						return false;
					}
					MarkPosType nMarkType = MarkPosType.Position;
					nMarkType = MarkTypeConvertToEnum(strMarkType);
					TryModify();
					TypeMarking = nMarkType;
					extStoredVal = propValue;
					return true;

				default:
					return false;
			}
		}
		#endregion

		/// <summary>
		/// Метод "Создание объекта".
		/// Вызывается при создании объекта функциями api или из меню, а также при частичном создании объекта
		/// при чтении из файла, если для данного типа объекта неопределена методика чтения.
		/// </summary>
		private void onCreate(CreateObjectFlags flags)
		{
			InitializeParams();

			// Обязательно надо создать базовые поля
			m_basePoint = Point3d.Origin;
			m_tfm = Matrix3d.Identity;

			// Признак "Указывать схемы черчения"
			m_bShowDivid = false;
			// Right after construction the parent id is not set yet, so this call returns without
			// changing m_dScale.
			UpdateScale();
		}

		#region Обработка команд Мультикада

		/// <summary>
		/// Получить список точек граней
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			Point3d gp1 = Point3d.Origin.TransformBy(m_tfm);

			info.AppendGrip(new McSmartGrip<KmOnlyTextNote>(gp1, (McBaseGrip.GripAppearance)1, 0, Strings.PileMoving, System.Drawing.Color.Cyan,
					(me, grip, offset_wcs) =>
					{

            // If the object cannot be opened for change, the drag is dropped; the move goes
            // through DbEntity.Transform, which ends in OnTransform.
            if (me.TryModify() == false)
            {
              return;
            }

            grip.AlignCamera = true;
            Matrix3d MoveTransform = Matrix3d.Displacement(offset_wcs);
            me.DbEntity.Transform(MoveTransform);
            me.DbEntity.Update();

          }));
			return true;
		}

		public override void OnPersistentReactor(Pelvira.DatabaseServices.McDbObject ent, bool Erased)
		{
			if (ent.ID == m_ParrentObjectId)
			{
				if (Erased)
				{
					DbEntity.Erase();
				}
				else
				{
					// Bit 256 of the parent's change mask is the only change that rebuilds the
					// texts; other changes to the parent leave the note as it is. When the parent
					// is erased, the note erases itself with it.
					if ((ent.ChangesMask & 256u) != 0)
					{
						UpdateMarkText();
					}
				}
			}
		}

		
		/// <summary>
		/// Трансформировать объект данной матрицей
		/// </summary>
		public override void OnTransform(Matrix3d tfm_arg)
		{
			if (!TryModify(false))	return;

      Matrix3d tfm1 = tfm_arg;
      // The matrix and the base point are moved together so that the grip position (origin through
      // m_tfm) and BasePoint stay the same point.
      m_tfm = m_tfm.PreMultiplyBy(tfm1);
      m_basePoint = m_basePoint.TransformBy(tfm1);
    }

		/// <summary>
		/// Получить матрицу ECS
		/// </summary>
		public override bool GetECS(out Matrix3d tfm)
		{
			tfm = m_tfm;
			return true;
		}

		/// <summary>
		/// Обновление.
		/// Вызывается при обновлении объекта (а также при создании объекта)
		/// он в транзакции.
		/// Внимание!
		/// Чертеж на момент работы данной функциии находится в режиме только на чтение. В таком состоянии
		/// можно вызывать функции у источника (ent), последующее изменение объекта (ent) запрещено.
		/// Чертеж становится не только на чтение сразу по окончании транзакции.
		/// </summary>
		public override hresult OnUpdate()
		{
			// The id string is cached the first time the object has a real id; evChange_ID
			// refreshes it afterwards.
			if (!this.ID.IsNull && m__strID == null)
			{
				this.m__strID = ID.ToString();
			}
			// Texts are rebuilt here, once per update, and not in each setter, so several property
			// changes in one transaction cause only one rebuild. The flag is cleared after the
			// rebuild because the rebuild itself calls TryModify(false), which leaves the flag
			// alone.
			if (m_bUpdateText)
			{
				UpdateMarkText();
				m_bUpdateText = false;
			}
			
			return hresult.s_Ok;
		}

		public override hresult OnEvent(McEntity.Events ev, object param)
		{
			switch (ev)
			{
				case McEntity.Events.Regenerate:
				case McEntity.Events.ScaleChanged:
					UpdateScale();
					break;
				case McEntity.Events.Duplicated:
					this.m__strID = ID.ToString();
					break;

				default:
					return base.OnEvent(ev, param);
			}
			return hresult.s_Ok;
		}
		#endregion

		public bool TryModify()
		{
			TryModify(0, true);
			return true;
		}

		/// <summary>
		/// Passing false opens the object for change without marking the texts for rebuilding; the
		/// text builders use it so they do not schedule themselves again.
		/// </summary>
		public bool TryModify(bool bUpdateText)
		{
			TryModify(0, bUpdateText);
			return true;
		}

		public override void TryModify(uint changesMask)
		{
			TryModify(changesMask, true);
		}

		/// <summary>
		/// Every setter goes through here: it opens the object for change through the base class
		/// and, unless bUpdateText is false, marks the texts for rebuilding on the next OnUpdate.
		/// It always returns true, so callers that test the result never take their failure branch.
		/// </summary>
		public bool TryModify(uint changesMask, bool bUpdateText)
		{
			base.TryModify(changesMask);
			if(bUpdateText)
				m_bUpdateText = true;
			return true;
		}

		#region отрисовка
		public override void OnDraw(Pelvira.CustomObjectBase.GeometryBuilder dc)
		{
			dc.Clear();

			// Размер объекта (масштаб)
			double k = this.DbEntity.Scale;

			// Создаю текстовый примитив верхней надписи
			Point3d center1 = Point3d.Origin + (Vector3d.YAxis * (k + k * 0.2));
			Point3d center2 = Point3d.Origin - (Vector3d.YAxis * m_sizeLowerText * k);


			#region 1
			TextGeom upperText = new TextGeom();
			upperText.Text = m_strUpperText;
			upperText.Height = m_sizeUpperText * DbEntity.Scale;
			upperText.TextStyle = m_strTextStyle;

			BoundBlock boundBlock = upperText.BoundBlock;
			// Each text is moved left by half its box width so that it is centered on the base
			// point; the box is measured before Origin is set.
			center1 = center1 - Vector3d.XAxis * (boundBlock.Direction1.X / 2);
			upperText.Origin = center1;
			dc.DrawText(upperText);
			#endregion

			#region 2
			TextGeom lowerText = new TextGeom();
			lowerText.Text = m_strLowerText;
			lowerText.Height = m_sizeLowerText * DbEntity.Scale;
			lowerText.TextStyle = m_strTextStyle;

			boundBlock = lowerText.BoundBlock;
			center2 = center2 - Vector3d.XAxis * (boundBlock.Direction1.X / 2);
			lowerText.Origin = center2;
			dc.DrawText(lowerText);
			#endregion
		}
		#endregion

		#region Обновление масштаба

		#region public

		// Обновление масштаба в примечании
		public static void UpdateScale(McObjectId markId)
		{
			KmOnlyTextNote mark = markId.GetObjectOfType<KmOnlyTextNote>();
			if (mark != null)
				mark.UpdateScale();
		}

		/// <summary>
		/// The scale is read from the parent, not from this note: Scale for Symbols, DScale for
		/// Measure. With no parent, m_dScale keeps its old value and nothing is marked changed.
		/// </summary>
		public void UpdateScale()
		{
			McDbEntity dbEntity = m_ParrentObjectId.GetObjectOfType<McDbEntity>();
			if (dbEntity == null)
				return;

			TryModify();

			// This reads the field already set, so a caller that changes m_scaleType must call
			// UpdateScale after it, as CurrentScaleType does.
			if (CurrentScaleType == ScaleType.Symbols)
				m_dScale = dbEntity.Scale;
			else
				m_dScale = dbEntity.DScale;
		}
		#endregion

		#endregion

		#region Convert enums to strings
		private string ScaleTypeConvertToString(ScaleType sType)
		{
			string strResult = Resources.Strings.BySymbolsScale;
			if (sType == ScaleType.Measure)
				strResult = Resources.Strings.ByMeasurementScale;
			return strResult;
		}

		/// <summary>
		/// Any string other than the measurement-scale name, including a name from another
		/// interface language, maps to Symbols.
		/// </summary>
		private ScaleType ScaleTypeConvertToEnum(string strScaleType)
		{
			ScaleType nResult = ScaleType.Symbols;
			if (strScaleType == Resources.Strings.ByMeasurementScale)
				nResult = ScaleType.Measure;
			return nResult;
		}

		private string MarkTypeConvertToString(MarkPosType markType)
		{
			string strResult = Resources.Strings.Position;
			switch (markType)
			{
				case MarkPosType.Type_Position: strResult = Resources.Strings.TypePos;
					break;
				case MarkPosType.Mark: strResult = Resources.Strings.Mark;
					break;
				case MarkPosType.Type_Mark: strResult = Resources.Strings.TypeMark;
					break;
			}
			return strResult;
		}

		/// <summary>
		/// Unknown strings map to Position. The match is on localized resource text, so a stored
		/// global setting in another language falls back to Position.
		/// </summary>
		private KmOnlyTextNote.MarkPosType MarkTypeConvertToEnum(string strMarkType)
		{
			MarkPosType nResult = MarkPosType.Position;
			if (strMarkType == Resources.Strings.TypePos)
				nResult = MarkPosType.Type_Position;
			else if (strMarkType == Resources.Strings.Mark)
				nResult = MarkPosType.Mark;
			else if (strMarkType == Resources.Strings.TypeMark)
				nResult = MarkPosType.Type_Mark;
			return nResult;
		}

		#endregion

		#region Чтение-запись данных
		// Записать класс в поток "Multicad.McStream"
		// Метод всегда должен быть открыт, реализация по умолчанию - заглушка для класса,
		// не поддерживающего сериализации (SupportStreamSerialization()="false" )
		public override hresult write(McStream S)
		{
			// Версии данных минора и мажора расширенного сохранения
			S.PutVersion(1, 3);

			// The field order here must match read exactly, because the stream has no field names;
			// appending a field also means raising the major version above.
			S.PutMatrix(m_tfm);
			S.PutPoint(m_basePoint);
			S.PutInt(m_iSysParams);
			S.PutBool(m_bPosition);
			S.PutBool(m_bScale);
			S.PutBool(m_bDimType);
			S.PutBool(m_bMaterial);
			S.PutDouble(m_sizeUpperText);
			S.PutDouble(m_sizeLowerText);
			S.PutString(m_strTextStyle);
			S.PutString(m_strPosition);
			S.PutDouble(m_dScale);
			S.PutString(m_strDimType);
			S.PutString(m_strMaterial);
			S.PutInt((int)m_scaleType);
			// The parent is written as a non-graphic reference, so saving the note stores a link
			// to the element rather than a copy of it.
			S.PutId(m_ParrentObjectId, McObjectId.TypeModifier.NonGraphicRefType);
			S.PutString(m_strUpperText);
			S.PutString(m_strLowerText);
			S.PutInt((int)m_markPosType);
			S.PutBool(m_bShowDivid);

			// конец записи
			S.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}

		// Прочитать класс из потока "Multicad.McStream"
		public override hresult read(McStream S)
		{
			short minorVer, majorVer;
			if (!S.GetVersion(out minorVer, out majorVer))
			{
				return hresult.e_Fail;
			}
			// Only minor version 1 is accepted; the major version (written as 3) decides which
			// optional blocks follow, so fields added later must go under a new "majorVer > N"
			// check in the same order as write, or older drawings stop loading.
			if (minorVer != 1)
			{
				return hresult.e_Fail;
			}

			if (!S.GetMatrix(ref m_tfm)) return hresult.e_Fail;
			if (!S.GetPoint(ref m_basePoint)) return hresult.e_Fail;
			if (!S.GetInt(out m_iSysParams)) return hresult.e_Fail;
			if (!S.GetBool(out m_bPosition)) return hresult.e_Fail;
			if (!S.GetBool(out m_bScale)) return hresult.e_Fail;
			if (!S.GetBool(out m_bDimType)) return hresult.e_Fail;
			if (!S.GetBool(out m_bMaterial)) return hresult.e_Fail;
			if (!S.GetDouble(out m_sizeUpperText)) return hresult.e_Fail;
			if (!S.GetDouble(out m_sizeLowerText)) return hresult.e_Fail;
			if (!S.GetString(out m_strTextStyle)) return hresult.e_Fail;
			if (!S.GetString(out m_strPosition)) return hresult.e_Fail;
			if (!S.GetDouble(out m_dScale)) return hresult.e_Fail;
			if (!S.GetString(out m_strDimType)) return hresult.e_Fail;
			if (!S.GetString(out m_strMaterial)) return hresult.e_Fail;
			// Drawings saved with major version 0 carry no scale type or parent reference, so the
			// scale type falls back to Symbols and the parent id keeps its default.
			m_scaleType = ScaleType.Symbols;
			if (majorVer > 0)
			{
				int MType;
				if (!S.GetInt(out MType)) return hresult.e_Fail;
				m_scaleType = (ScaleType)MType;
				if (!S.GetId(ref m_ParrentObjectId)) return hresult.e_Fail;
			}

			// Upper and lower text are stored from major version 2 on; older data leaves them as
			// they were, and they are filled again once the next OnUpdate runs with the text flag
			// set.
			if (majorVer > 1)
			{
				if (!S.GetString(out m_strUpperText)) return hresult.e_Fail;
				if (!S.GetString(out m_strLowerText)) return hresult.e_Fail;
			}

			// Major version 3 added the marking type and m_bShowDivid; older drawings get Position
			// as the marking type.
			m_markPosType = MarkPosType.Position;
			if (majorVer > 2)
			{
				int MarkType;
				if (!S.GetInt(out MarkType)) return hresult.e_Fail;
				m_markPosType = (MarkPosType)MarkType;
				if (!S.GetBool(out m_bShowDivid)) return hresult.e_Fail;
			}

			// конец чтения
			if (!S.ReadVersionBlockEnd()) return hresult.e_Fail;
			return hresult.s_Ok;
		}

		// Признак того, что объект поддерживает сериализацию.
		// Если данная функция (виртуальная функция McCustomBase->supportMcStreamSerialization)
		// переопределена и возвращает true, то функции записи/чтения объекта вызываются
		// неявно из базового класса по нажатию кнопок сохранить/открыть.
		public override bool SupportMcStreamSerialization()
		{
			return true;	// В этом классе реализуем стандартный stream-ввод вывод
		}
		#endregion
	}
}
