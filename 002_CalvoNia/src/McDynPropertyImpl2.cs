/*
 * Holds one named, categorized value that an owning McDynPropObject2 exposes through the
 * McDynamicProperty contract, with optional bounds, rounding, a list of standard values and a
 * dependency kind. The constructors store the raw state, and CreateFinalize then adjusts the
 * fixed-list and dependency flags for names starting with SystemComboBox_. SetValue is the write
 * path: it asks the owner for permission, converts the input to the stored value's type, clamps
 * and rounds it, remembers it in the sub-value list, and notifies the owner. GetValue reads
 * through the owner instead of the field when the property is volatile. Several members switch
 * behavior on fixed system names such as CustomLT, TemplateCmd and ConnectType.
 */
using System;
using Pelvira;
using Units = Pelvira.Units;
using Pelvira.DatabaseServices.StandardObjects;    // McFileManager
using Pelvira.AplicationServices;                  // McContext
using Pelvira.Geometry;
using Renlelia.Gate;
using System.ComponentModel;


namespace CalvoNia
{
  public class McDynPropertyImpl2 : McDynamicProperty
  {
    /// <summary>
    /// Maps a dependency kind to a fixed image index. Single, and any value outside the enum, get
    /// -1. The cases are the exact reverse of GetDepend4ImageIndex for the five listed kinds.
    /// </summary>
    public static int GetImageIndex4Depend(DependTypes depend)
    {
        switch (depend)
        {
            case DependTypes.Internal:  // 17, 18, 23, 25, 28, 30 и тд - это вообще присвоено конкретным Visual элементам, для жестко привязанного определения
                return 17;              // "<Internal>"
            case DependTypes.None:
                return 18;
            case DependTypes.Double:
                return 14;
            case DependTypes.Taker:
                return 112;
            case DependTypes.SyncColumn:
                return 661;
        }   // select depend
        return -1;
    }   // GetImageIndex4Depend
    /// <summary>
    /// Reverse of GetImageIndex4Depend. Any index not in the table, including -1, falls back to
    /// Internal, so Single does not survive a round trip: Single -&gt; -1 -&gt; Internal.
    /// </summary>
    public static DependTypes GetDepend4ImageIndex(Int32 index)
    {
        switch (index)
        {
            case 17:                    // 17, 18, 23, 25, 28, 30 и тд - это вообще присвоено конкретным Visual элементам, для жестко привязанного определения
                return DependTypes.Internal;              // "<Internal>"
            case 18:
                return DependTypes.None;
            case 14:
                return DependTypes.Double;
            case 112:
                return DependTypes.Taker;
            case 661:
                return DependTypes.SyncColumn;
        }   // select depend
        return DependTypes.Internal;    // default
    }   // GetDepend4ImageIndex
    public enum DependTypes {
    Internal = 0, None = 1, Single = 2, Double = 3, Taker = 4, SyncColumn = 5
    }  // Depend
    protected string m_sSystemName;
    protected string m_sDisplayName;
    protected object m_Value;
    protected bool   m_bIsReadOnly;
    /* доп. аттрибуты: */
    protected bool m_bIsFixedList;
    /// <summary>
    /// Null means the property offers no list of standard values. When it is non-null and not a
    /// fixed list, SetValue appends each new distinct value to it.
    /// </summary>
    protected System.Collections.Generic.List<object> m_arrSubValues;
    /// <summary>
    /// Null means unbounded. SetValue unboxes these with (Int32) or (double) to match the stored
    /// value, so a non-null bound must be boxed as exactly that type.
    /// </summary>
    protected object m_optionalMinValue, m_optionalMaxValue;    // для double и int
    /// <summary>
    /// Null or a negative number disables rounding. Otherwise SetValue passes it to Math.Round as
    /// the digit count for double values, and it must be a boxed Int32.
    /// </summary>
    protected object m_optionalDecDigitCount;   // для double
    /// <summary>
    /// Cap on the number of remembered sub-values. When an addition exceeds it, the oldest entry at
    /// index 0 is dropped.
    /// </summary>
    protected object m_optionalSubValuesMaxCount;   // для "макс. цветов" например там...
    protected DependTypes m_Depend;
    protected string m_sCategoryName;
    protected Pelvira.Units.MeasureCategory  m_MeasureCategory;            // доп.аттрибут измерения свойства: указывает: тип измер.свойства
    protected Pelvira.Units.Name m_MeasureType;
    protected McDynPropObject2 m_Owner;
    protected System.ComponentModel.TypeConverter m_Converter;
    protected Pelvira.IMcDynamicPropertyEditor m_Editor;
    protected Int64 m_Tag;
    /// <summary>
    /// When true and an owner is set, GetValue asks the owner for the value instead of returning
    /// m_Value.
    /// </summary>
    protected bool m_bVolatile; // proprty must be synchronized with this object
    protected string m_sOptionalTableName;
    protected int m_nOptionalTableSyncIndex;    // индекс в таблице W_SSQLT, по ссылке которого обновляется результат

    public DependTypes Depend
    {
        get
        {
            return m_Depend;
        }
        set
        {
            m_Depend = value;
        }
    }
    public bool IsFixedList
    {
        get
        {
            return m_bIsFixedList;
        }
        set
        {
            m_bIsFixedList = value;
        }
    }
    public System.Collections.Generic.List<object> SubValuesList
    {
        get
        {
            return m_arrSubValues;
        }
        set
        {
            m_arrSubValues = value;
        }
    }
    public object MinValue
    {
        get
        {
            return m_optionalMinValue;
        }
        set
        {
            m_optionalMinValue = value;
        }
    }
    public object MaxValue
    {
        get
        {
            return m_optionalMaxValue;
        }
        set
        {
            m_optionalMaxValue = value;
        }
    }
    public object SubValuesMaxCount
    {
        get
        {
            return m_optionalSubValuesMaxCount;
        }
        set
        {
            m_optionalSubValuesMaxCount = value;
        }
    }
    public object DecDigitCount
    {
        get
        {
            return m_optionalDecDigitCount;
        }
        set
        {
            m_optionalDecDigitCount = value;
        }
    }
    /// <summary>
    /// Reads and writes the raw field directly. It skips the owner check, conversion, clamping,
    /// sub-value tracking and notifications that SetValue applies, and it ignores the volatile
    /// redirection used by GetValue.
    /// </summary>
    internal object Value
    {
        get
        {
            return m_Value;
        }
        set
        {
            m_Value = value;
        }
    }	// m_Value
    internal McDynPropObject2 Owner
    {
        get
        {
            return m_Owner;
        }
        set
        {
            m_Owner = value;
        }
    }
    internal Int64 Tag
    {
        get
        {
            return m_Tag;
        }
        set
        {
            m_Tag = value;
        }
    }
    // IT IS TABLE ACCESS ONLY
    internal bool Volatile
    {
        get
        {
            return m_bVolatile;
        }
        set
        {
            m_bVolatile = value;
        }
    }
    internal string TableName
    {
        get
        {
            return m_sOptionalTableName;
        }
        set
        {
            m_sOptionalTableName = value;
        }
    }
    internal int TableSyncIndex
    {
        get
        {
            return m_nOptionalTableSyncIndex;
        }
        set
        {
            m_nOptionalTableSyncIndex = value;
        }
    }
    public void SetSystemName( string value ) 
    {
      m_sSystemName = value;
    }	// SetSystemName
    public void SetDisplayName( string value ) 
    {
      m_sDisplayName = value;
    }	// SetDisplayName
    public void SetReadOnly( bool value ) {
      m_bIsReadOnly = value;
    }	// SetReadOnly
    public void SetConverter( TypeConverter converter ) 
    {
      m_Converter = converter;
    }	// SetConverter
    public void SetEditor( IMcDynamicPropertyEditor editor ) 
    {
      m_Editor = editor;
    }	// SetEditor
    public void SetUnitCategory( Units.MeasureCategory value ) 
    {
      m_MeasureCategory = value;
    }	// SetUnitCategory
    public void SetUnitName( Units.Name value ) 
    {
      m_MeasureType = value;
    }	// SetUnitName
    /// <summary>
    /// Свойство, которое не привязано к объекту, возвращает значение и может быть отображено в интерфейсе пользователя
    /// </summary>
    /// <param name="owner">интегрированное свойство</param>
    /// <param name="CategoryName">имя категории</param>
    /// <param name="SystemName">имя </param>
    /// <param name="DisplayName">свойство может быть отображено в окне свойств</param>
    /// <param name="Value">value меняется</param>

    public McDynPropertyImpl2(McDynPropObject2 owner, string CategoryName, string SystemName, string DisplayName, object Value) : this(owner, CategoryName, SystemName, DisplayName, Value, false, null) {}
    public McDynPropertyImpl2( McDynPropObject2 owner, string CategoryName, string SystemName, string DisplayName, object Value, bool ReadOnly ) : this(owner, CategoryName, SystemName, DisplayName, Value, ReadOnly, null) {}
    /// <summary>
    /// Copies the sub-values into a new list, so additions made later by SetValue never reach the
    /// caller's array. A null array leaves the list null, which GetStandardValueType reports as
    /// None. All optional attributes start as null, the dependency starts as None and the table
    /// sync index starts at -1.
    /// </summary>
    public McDynPropertyImpl2( McDynPropObject2 owner, string CategoryName, string SystemName, string DisplayName, object Value, bool ReadOnly, object[] arrSubValues ) 
    {
      m_sSystemName = SystemName;
      m_sDisplayName = DisplayName;
      m_Value = Value;
      m_bIsReadOnly = ReadOnly;
      m_bIsFixedList = false;
      m_arrSubValues = null;
      if (arrSubValues != null)
      {
          m_arrSubValues = new System.Collections.Generic.List<object>();
          for (int ii = 0; ii < arrSubValues.Length; ii++)
          {
              m_arrSubValues.Add(arrSubValues[ii]);
          }
      }	// if (arrSubValues != null)
      m_optionalMinValue = null;
      m_optionalMaxValue = null;
      m_optionalDecDigitCount = null;
      m_optionalSubValuesMaxCount = null;
      m_Depend = DependTypes.None;

      m_sCategoryName = CategoryName; 
      m_Converter = null;
      m_Editor = null;
      m_MeasureCategory = (Units.MeasureCategory) (-1);
      m_MeasureType = (Units.Name)(255);        // это означает, что конвертация не требуется, т.е. - используется свойством только как мультипликатор)
      m_Owner = owner;
      m_Tag = 0;
      m_bVolatile = false;
      m_sOptionalTableName = null;
      m_nOptionalTableSyncIndex = -1;
    }	// конструктор McDynamicPropertyImpl(McDynPropObject2 owner, string CategoryName, string SystemName, string DisplayName, object Value)

      // на случай, если мы решим делать список "фиксированиым"
    public void CreateFinalize()
    {
        // Applies only to SystemComboBox_ names. The layer combo is forced to an open, editable
        // list; every other combo is forced to a fixed list; all of them get the Internal
        // dependency. Other names are untouched. Because it overwrites IsFixedList and Depend,
        // call it after those setters.
        if (m_sSystemName.StartsWith("SystemComboBox_"))      // m_bSystemComboBox==true
        {
            if (m_sSystemName == "SystemComboBox_layer")
            {
                m_bIsFixedList = false;
            }
            else
            {
                if (!m_bIsFixedList)        // если установлено что неопределенный список, то можно и ввести значения с клавиатуры
                {
                    m_bIsFixedList = true;  // здесь устанавливаем фиксированный или нет
                }
            }
            if (m_Depend != DependTypes.Internal)
            {
                m_Depend = DependTypes.Internal;    // "<Internal>"
            }
        }   // if по  SystemComboBox
    }   // CreateFinalize
    public override object GetValue()
    {
        if (m_bVolatile && m_Owner != null)
        {
            return m_Owner.GetVolatileValue(this);      // this = Property
        }
        return m_Value;
    }	// GetValue
    /// <summary>
    /// Returns false and changes nothing when there is no owner, when the current or the new value
    /// is null, or when the owner refuses modification. As a result, a property created with a null
    /// value cannot be assigned through this method. Otherwise the incoming value is brought to the
    /// type of the value already held.
    /// </summary>
    public override bool SetValue( object value ) 
    {
        if (m_Owner == null || m_Value == null || value == null)
        {
            return false;
        }
        if (!m_Owner.TryModify())
        {
            return false;
        }
        Type typeIn = m_Value.GetType();
        Type typeSetVal = value.GetType();

        TypeCode typeCodeIn = Type.GetTypeCode(typeIn);
        TypeCode typeCodeSetVal = Type.GetTypeCode(typeSetVal);
        if (typeCodeIn != typeCodeSetVal)
        {
            // Numeric-to-numeric changes go through Convert.ChangeType. For example, an int 5 set
            // on a double property becomes 5.0, and a double 2.7 set on an Int32 property becomes
            // 3. A value outside the target range throws OverflowException.
            if (Main.IsNumeric(typeCodeIn) && Main.IsNumeric(typeCodeSetVal))
            {
                m_Value = Convert.ChangeType(value, typeIn);
            }
            else if (m_sSystemName == "SystemComboBox_color" && Main.IsNumeric(typeCodeSetVal))
            {
                // A numeric value for the color combo box is read as ARGB. Any numeric type is
                // accepted; its low 32 bits give the color.
                m_Value = System.Drawing.Color.FromArgb(unchecked((int)Convert.ToInt64(value)));
            }
            else
            {
                // Otherwise the converter is tried, first converting from the incoming type and
                // then, for a string property given a non-string, converting the value to the
                // string type. If there is no converter, or neither route applies, the call
                // returns false and m_Value keeps its old value.
                bool bChanged = false;
                if (m_Converter != null)
                {
                    if (m_Converter.CanConvertFrom(typeSetVal))
                    {
                        bChanged = true;
                        m_Value = m_Converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value);
                    }
                    else if (TypeCode.String == typeCodeIn
                     && TypeCode.String != typeCodeSetVal
                     && m_Converter.CanConvertTo(typeIn))
                    {
                        bChanged = true;
                        m_Value = m_Converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, typeIn);
                    }
                }
                if (!bChanged)
                {
                    return false;
                }
            }
        }   // if typeOfIn != typeOfSetVal
        else
        {
            // Equal type codes are enough to take this branch. For TypeCode.Object, any class or
            // non-primitive struct qualifies, and the incoming value is stored as is.
            m_Value = value;
        }

        // Clamping uses the type code of the value held before the call. For example, with min 0
        // and max 100 on an Int32 property, setting 150 stores the max object, 100.
        if (TypeCode.Int32 == typeCodeIn)
        {
            if (m_optionalMinValue != null && (Int32)m_Value < (Int32)m_optionalMinValue)
            {
                m_Value = m_optionalMinValue;
            }
            if (m_optionalMaxValue != null && (Int32)m_Value > (Int32)m_optionalMaxValue)
            {
                m_Value = m_optionalMaxValue;
            }
        }
        else if (TypeCode.Double == typeCodeIn)
        {
            // Double bounds are compared with Util.FLT and Util.FGT, and rounding follows if a
            // digit count of 0 or more is set. For example, with max 10.0 and 2 digits, 12.345 is
            // clamped to 10.0, while 3.14159 becomes 3.14.
            if (MinValue != null && Util.FLT((double)m_Value, (double)m_optionalMinValue))
            {
                m_Value = m_optionalMinValue;
            }
            if (m_optionalMaxValue != null && Util.FGT((double)m_Value, (double)m_optionalMaxValue))
            {
                m_Value = m_optionalMaxValue;
            }
            if (m_optionalDecDigitCount != null && (Int32)m_optionalDecDigitCount > -1)
            {
                m_Value = Math.Round((double)m_Value, (Int32)m_optionalDecDigitCount);
            }
        }

        // типа такой способ "запоминает" их, накапливая...
        if (m_arrSubValues != null && !m_bIsFixedList && !m_arrSubValues.Contains(m_Value))
        {
            // Each value is remembered only once, checked with Contains and so with Equals, and
            // only for open lists. For example, with a cap of 3 and a list [a, b, c], setting d
            // gives [b, c, d].
            m_arrSubValues.Add(m_Value);
            // Есть ограничение по кол-ву хранимых значений; m_optionalSubValuesMaxCount
            if (m_optionalSubValuesMaxCount != null && m_arrSubValues.Count > (Int32)m_optionalSubValuesMaxCount)
            {
                m_arrSubValues.RemoveAt(0);
            }
        }   // if (m_arrSubValues != null && !m_bIsFixedList && !m_arrSubValues.Contains(m_Value))

        // Owner notifications run in this fixed order, and only after the stored value is final.
        // ObjNetState is OR-ed so that flags already set stay on.
        m_Owner.OnSetNewPropertyValue(this);		// устанавливаем для табличек, временно - здесь
		m_Owner.OnUpdatePropertyTakeSource(this);	// анализуем если ссылочное св-во
		m_Owner.OnUpdatePropertySyncColumn(this);	// анализуем если колоночное связанное св-во, можно ведь через Tag реализовать тоже, но не в этом смысле
        m_Owner.ObjNetState |= NetStates.ChangedData;    // вроде вызывать принудительно нужно там где изменения будут важны, например для свойств от св-на
        return true;
    }   // SetValue

    public override string Name
    {
      get
      {
        return m_sSystemName;
      }
    }	// Name
    public override bool IsBrowsable
    {
      get
      {
        return true;
      }
    }	// IsBrowsable
    public override bool IsReadOnly
    {
      get
      {
        return m_bIsReadOnly;
      }
    }	// IsReadOnly
    /// <summary>
    /// ctrlType and dataType are hidden. TemplateCmd and CustomLT always get the auto-draw and
    /// take-source flags. Any other name gets those flags only if the owner reports it as a take
    /// source, and an ownerless property gets None.
    /// </summary>
    public override ExAttributesProperties ExtendedAtributes
    {
        get
        {
            if ("ctrlType" == m_sSystemName || "dataType" == m_sSystemName)
            {   // скрываем
                return ExAttributesProperties.Hided;
            }
            else if ("TemplateCmd" == m_sSystemName || "CustomLT" == m_sSystemName)
            {   // Присваиваем для автобот-рисования
                return (ExAttributesProperties.AsComponentOfAutoDraw | ExAttributesProperties.IsPropertyTakeSource);
            }
            else if (m_Owner != null)
            {
                if (m_Owner.IsPropertyTakeSource(m_sSystemName))
                {
                    return (ExAttributesProperties.AsComponentOfAutoDraw | ExAttributesProperties.IsPropertyTakeSource);
                }
            }
            return ExAttributesProperties.None;
        }  // get
    }   // ExtendedAtributes
    public override Units.MeasureCategory UnitCategory
    {
      get
      {
        return m_MeasureCategory;
      }
    }	// UnitCategory
    public override Units.Name UnitName
    {
      get
      {
        return m_MeasureType;
      }
    }	// UnitName
    public override string Description
    {
      get
      {
        return string.Empty;
      }
    }	// Description
    public override string DisplayName
    {
      get
      {
        return m_sDisplayName;
      }
    }	// DisplayName
    public override string Category
    {
        get
        {
            return m_sCategoryName;
        }
    }	// Category
    public override TypeConverter Converter
    {
      get
      {
        return m_Converter;
      }
    }	// Converter
    public override IMcDynamicPropertyEditor GetEditor() 
    {
      return m_Editor;
    }	// GetEditor
    public override System.Collections.ICollection GetStandardValues() 
    {
        // Named properties take their lists from outside this property. CustomLT puts the gate's
        // line types in front of those from McTraceObj2. TemplateCmd looks up templates by the
        // owner's class filter, TemplateTrace by a fixed key, and ConnectType reads a string-list
        // record. When a lookup misses, control falls through to the generic sub-value list.
        if ("CustomLT" == m_sSystemName)
        {
            System.Collections.Generic.ICollection<string> collLineTypes = IMGate.Gate.GetLinetypes();
            System.Collections.Generic.List<string> retList = McTraceObj2.GetAllLineTypes();
            retList.InsertRange(0, collLineTypes);
            return retList;
        }
        if ("TemplateCmd" == m_sSystemName)
        {
            DbTypeTemplates dbTempl = null;
            if (Main.mapDbTemplates.TryGetValue(Owner.GetDefaultClassFilter(), out dbTempl))
            {
                return dbTempl.ListTemplateNames;
            }
        }
        if ("TemplateTrace" == m_sSystemName)
        {
            DbTypeTemplates dbTempl = null;
            if (Main.mapDbTemplates.TryGetValue(821, out dbTempl))
            {
                return dbTempl.ListTemplateNames;
            }
        }
        if ("ConnectType" == m_sSystemName)
        {   // здесь, в принципе, тоже ведь могут быть разные перечни, но сейчас - мы ВСЕГДА подключаемся к рабочим колодцам
                Object record = Main.XRecords.GetRecord(m_sSystemName);
                if (record is System.Collections.Generic.List<string>)
                {
                    return (record as System.Collections.Generic.List<string>);
                }
        }
        // The generic list is returned with an element type matching the current value's type; any
        // other value type gives null even when a list exists. The Int32 and Double conversions
        // unbox, so every stored entry must be of exactly that type.
        if (m_arrSubValues != null)
        {
            Type type = m_Value.GetType();
            if (type == typeof(string))
            {
                return m_arrSubValues.ConvertAll<string>(new Converter<Object, string>(delegate(Object x) { return (Util.ObjectToString(x)); }));
            }
            else if (type == typeof(Int32))
            {
                return m_arrSubValues.ConvertAll<Int32>(new Converter<Object, Int32>(delegate(Object x) { return ((Int32)x); }));
            }
            else if (type == typeof(Double))
            {
                return m_arrSubValues.ConvertAll<double>(new Converter<Object, double>(delegate(Object x) { return ((Double)x); }));
            }
        }   // if (m_arrSubValue != null)
        return null;
    }   // GetStandardValues

    public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType() 
    {
        // The named cases mirror GetStandardValues. SystemComboBox_layer is NonExclusive even
        // without a list, which matches CreateFinalize leaving it open. After that, no list gives
        // None, a fixed list gives Exclusive, and anything else gives NonExclusive.
        if ("CustomLT" == m_sSystemName)
        {
            return (StandardValueTypeEnum.Exclusive);
        }
        if ("TemplateCmd" == m_sSystemName || "TemplateTrace" == m_sSystemName)
        {
            return (StandardValueTypeEnum.Exclusive);
        }
        if ("ConnectType" == m_sSystemName)
        {   // Тут типа ссылочный лист (мы выбираем только уже существующие типы типов колодцев)
            return (StandardValueTypeEnum.Exclusive);
        }
        if ("SystemComboBox_layer" == m_sSystemName)
        {
            return (StandardValueTypeEnum.NonExclusive);
        }
        if (m_arrSubValues == null)       // в принципе - может быть null только в случае Layer из списка: "SystemComboBox_layer"
        {
            return (StandardValueTypeEnum.None);
        }
        else if (m_bIsFixedList)
        {
            return (StandardValueTypeEnum.Exclusive);
        }
        else    // не обязательно из списка (это значит что значения, типа "запоминает" заданные, и может добавлять новые значения
        {
            return (StandardValueTypeEnum.NonExclusive);
        }
    }   // GetStandardValueType

    public override Type PropertyType
    {
      get
      {
        // Reports the runtime type of the field, not of GetValue, so m_Value must be non-null here
        // or GetType throws.
        return m_Value.GetType();
      }
    }	// PropertyType
  }
}
