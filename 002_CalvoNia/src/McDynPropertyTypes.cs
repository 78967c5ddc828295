using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using System.Globalization;
using McUnits;

namespace CalvoNia
{
    //////////////////////////////////////////////////////////////////////////
    // Простейший упаковщик простых типов Multicad
    // в том числе и может упаковывать пользовательские enum - при сериализации
    // переводятся в underlying type enum-класса
    public class McSimpleTypeBox
    {
        //////////////////////////////////////////////////////////////
        // Конструкторы
        public McSimpleTypeBox()
        {
            // A default-constructed box holds null, so GetBoxValue throws on m_value.GetType()
            // until SetBoxValue succeeds.
            m_value = null;
        }
        public McSimpleTypeBox(object value)
        {
            // A null or unsupported value is silently rejected here and leaves m_value null,
            // because the constructor ignores the bool result.
            SetBoxValue(value);
        }

        ////////////////////////////////////////////////////////////////
        // Является ли тип поддерживаемым
        public static bool IsSupportedType(Type t)
        {
            // Only exact type matches count; derived types and enums are not accepted here, so
            // this list must stay in step with the branches in SetBoxValue and GetBoxValue.
            if (t == typeof(string) ||
                t == typeof(double) ||
                t == typeof(int) ||
                t == typeof(bool)
                )
                return true;
            else
                return false;
        }

        ///////////////////////////////////////////////////////////////
        // Задание значения
        public bool SetBoxValue(object value)
        {
            //  Реализация для простых типов Multicad
            if (value == null)
                return false;

            // The exact runtime type is compared, so a boxed enum or a long falls to the else
            // branch and returns false with m_value unchanged.
            Type t = value.GetType();
            if (t == typeof(string))
                m_value = (string)value;
            else if (t == typeof(double))
                m_value = (double)value;
            else if (t == typeof(int))
                m_value = (int)value;
            else if (t == typeof(bool))
                m_value = (bool)value;
            else
                return false;

            // On a false return the previously stored value is kept, so a failed set never clears
            // the box.
            return true;
        }
        /////////////////////////////////////////////////////////////////
        // Запрос значения
        public object GetBoxValue()
        {
            //  Реализация для простых типов Multicad
            Type t = m_value.GetType();
            // m_value can only hold one of these four types through SetBoxValue, so the final null
            // is reached only if that invariant is broken.
            if (t == typeof(string))
                return (string)m_value;
            else if (t == typeof(double))
                return (double)m_value;
            else if (t == typeof(int))
                return (int)m_value;
            else if (t == typeof(bool))
                return (bool)m_value;

            return null;
        }

        ////////////////////////////////////////////////////////////////
        // Данные
        private object m_value;
    }

    //////////////////////////////////////////////////////////////////////////
    // Данные для синхронизации равенства простых типов Multicad:
    // - имя свойства источника, значение которого необходимо скопировать 
    // в свойство клиента
    // - имя свойства клиента, куда надо скопировать
    // - хранимое значение (простой тип)
    public class McTakeSourceData : McSimpleTypeBox
    {
        ///////////////////////////////////////////////////
        // Свойства
        public string NameSource
        {
            get
            {
                return m_sNameSource;
            }
            set
            {
                m_sNameSource = value;
            }
        }
        public string NameClient
        {
            get
            {
                return m_sNameClient;
            }
            set
            {
                m_sNameClient = value;
            }
        }

        ////////////////////////////////////////////////////////////////////
        // Конструктор
        public McTakeSourceData(string nameSource, string nameClient, object valueSource)
        {
            // The names are stored as given; null or empty names are not checked here.
            m_sNameSource = nameSource;
            m_sNameClient = nameClient;
            // If valueSource is null or not a supported type, the box stays empty and later
            // GetBoxValue calls throw.
            SetBoxValue(valueSource);
        }

        ///////////////////////////////////////////////////////////////////
        // Данные
        private string m_sNameSource;
        private string m_sNameClient;
    }
    //////////////////////////////////////////////////////////////////////////
    // Данные для "получения" равенства простых типов Multicad 
    // (свойство явлается источником равенства):
    // - хранимое значение (простой тип)
    // - объекты, запросившие копирование этого равенства
    // (за счет множества имен через ";" можно передавать несколько свойств)
    public class McTakeClientData : McSimpleTypeBox
    {
        ///////////////////////////////////////////////////
        // Свойства
        public HashSet<string> ClientNames
        {
            get
            {
                return m_hsetClientNames;
            }
            set
            {
                m_hsetClientNames = value;
            }
        }
        ////////////////////////////////////////////////////////////////////
        // Конструктор
        public McTakeClientData(object valueFrom)
        {
            // The stored value may be rejected, but the client set is always created, so
            // ClientNames is never null after construction unless reassigned through the setter.
            SetBoxValue(valueFrom);
            m_hsetClientNames = new HashSet<string>();
        }

        ///////////////////////////////////////////////////////////////////
        // Данные
        private HashSet<string> m_hsetClientNames;
    }

    /////////////////////////////////////////////////////////////////////////
    // Данные для синхронизации режима Display всех колонок заланных 
    // схемных таблиц в проекте. Синхронизация выполняется перед запуском 
    // каждой команды Multicad (в мастере сетей специально обрабатываются 
    // лишь некоторые из них)
    [Serializable()]
    public class McTableColumnSyncData
    {
        //////////////////////////////////////////////////////////////////
        // Акцессоры
        public string NameTable
        {
            get { return m_sNameTable; }
            set { m_sNameTable = value; }
        }
        public int SyncIndex
        {
            get { return m_nSyncIndex; }
            set { m_nSyncIndex = value; }
        }
        public List<string> ColumnNames
        {
            get { return m_listColumnNames; }
            set { m_listColumnNames = value; }
        }

        //////////////////////////////////////////////////////////////////
        // Конструктор
        public McTableColumnSyncData()
        {
            // Defaults give an empty table name, sync code 0 and an empty column list rather than
            // nulls, so serialized instances never carry null members from construction.
            m_sNameTable = string.Empty;
            m_nSyncIndex = 0;
            m_listColumnNames = new List<string>();
        }

        //////////////////////////////////////////////////////////////////
        // Данные
        private string              m_sNameTable;       // Имя схемной таблицы
        private int                 m_nSyncIndex;       // Код синхронизации
        private List<string>        m_listColumnNames;  // Имена колонок этой таблицы 
    }

    ///////////////////////////////////////////////////////////////////
    // Конвертер типов для работы с динамическими свойствами,
    // описанными классом McDynPropertyImpl2
    public class McDynPoint3dTypeConverter : System.ComponentModel.TypeConverter
    {               
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Both separators are trimmed so the cleanup works whichever decimal separator the
                // current culture uses.
                char[] chars = { '.', ',' };
                if (value is Point3d)
                {
                    Point3d pt = (Point3d)value;

                    // N4 rounds to four decimals and inserts group separators, e.g. 1234.5 becomes
                    // "1,234.5000" in an invariant-like culture and then "1,234.5" after trimming.
                    string sX = pt.X.ToString("N4", McContext.GetCulture());
                    // Trailing zeros go first, then a bare separator, so 2.0000 becomes "2" and
                    // 0.0000 becomes an empty string, not "0".
                    sX = sX.TrimEnd('0').TrimEnd(chars);
                    string sY = pt.Y.ToString("N4", McContext.GetCulture());
                    sY = sY.TrimEnd('0').TrimEnd(chars);
                    string sZ = pt.Z.ToString("N4", McContext.GetCulture());
                    sZ = sZ.TrimEnd('0').TrimEnd(chars);

                    // Components are joined with ';' so a comma used as the decimal separator
                    // cannot be confused with the component delimiter; ConvertFrom relies on this
                    // format.
                    return string.Format(McContext.GetCulture(), "{0};{1};{2}", sX, sY, sZ);
                }
                else
                {
                    // Non-point values are still turned into text so the panel can show something
                    // instead of failing.
                    return Util.ObjectToString(value);
                }
            }

            // For any other destination type the value is passed back unchanged rather than
            // throwing as the base class would.
            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    Point3d pt = new Point3d();

                    string s = (string)value;
                    // Optional surrounding parentheses are stripped so both "(x;y;z)" and "x;y;z"
                    // are accepted.
                    if (s.StartsWith("("))
                        s = s.Remove(0, 1);
                    if (s.EndsWith(")"))
                        s = s.Remove(s.Length - 1, 1);
                    // With no ';' IndexOf returns -1 and Substring throws; the catch below turns
                    // that into a zero point.
                    int nPos = s.IndexOf(';');
                    string sX = s.Substring(0, nPos);
                    pt.X = Util.ToDoubleEx(sX);
                    // Removing through the separator leaves "y;z" for the next step, so the order
                    // of the three reads matters.
                    s = s.Remove(0, nPos + 1);

                    int nPos2 = s.IndexOf(';');
                    string sY = s.Substring(0, nPos2);
                    pt.Y = Util.ToDoubleEx(sY);
                    s = s.Remove(0, nPos2 + 1);

                    // Everything after the second ';' is read as Z, so extra components would end
                    // up in this parse.
                    pt.Z = Util.ToDoubleEx(s);
                    return pt;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    // Any malformed input yields the origin instead of propagating an exception
                    // into the property panel, so bad text silently resets the point.
                    return new Point3d();
                }
            }

            // Non-string input is returned unchanged instead of being rejected.
            return value;
        }
    }

    ///////////////////////////////////////////////////////////////////
    // Конвертер типов для работы с динамическими свойствами,
    // описанными классом McDynPropertyImpl2 для McGeometry.Vector3d
    /////////////////////////////////////////////////////////////////////////
    public class McDynVector3dTypeConverter : System.ComponentModel.TypeConverter
    {
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Same formatting rules as the point converter: four decimals, trailing zeros and
                // separator trimmed, ';' between components.
                char[] chars = { '.', ',' };
                if (value is Vector3d)
                {
                    Vector3d vec = (Vector3d)value;

                    string sX = vec.X.ToString("N4", McContext.GetCulture());
                    sX = sX.TrimEnd('0').TrimEnd(chars);

                    string sY = vec.Y.ToString("N4", McContext.GetCulture());
                    sY = sY.TrimEnd('0').TrimEnd(chars);

                    string sZ = vec.Z.ToString("N4", McContext.GetCulture());
                    sZ = sZ.TrimEnd('0').TrimEnd(chars);

                    return string.Format(McContext.GetCulture(), "{0};{1};{2}", sX, sY, sZ);
                }
                else
                {
                    return Util.ObjectToString(value);
                }
            }

            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    // Parsing mirrors the point converter, so both must keep the same text format.
                    Vector3d vec = new Vector3d();

                    string s = (string)value;
                    if (s.StartsWith("("))
                        s = s.Remove(0, 1);
                    if (s.EndsWith(")"))
                        s = s.Remove(s.Length - 1, 1);
                    int nPos = s.IndexOf(';');
                    string sX = s.Substring(0, nPos);
                    vec.X = Util.ToDoubleEx(sX);
                    s = s.Remove(0, nPos + 1);

                    int nPos2 = s.IndexOf(';');
                    string sY = s.Substring(0, nPos2);
                    vec.Y = Util.ToDoubleEx(sY);
                    s = s.Remove(0, nPos2 + 1);

                    vec.Z = Util.ToDoubleEx(s);
                    return vec;
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                    // Malformed text yields the zero vector rather than an exception.
                    return new Vector3d();
                }
            }

            return value;
        }
    }
    class McDynLinetypeListTypeConverter : System.ComponentModel.TypeConverter
    {
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int || value is Pelvira.NativeLineTypes.LineTypes)
                {
                    // The cast through int lets both plain ints and enum values reach the lookup;
                    // any other type is handled by the fallback below.
                    string sData = McTraceObj2.GetLinetypeName((Pelvira.NativeLineTypes.LineTypes)(int)value);
                    // An empty name means the line type is unknown, so the raw value is shown
                    // instead.
                    if (string.Empty != sData)
                        return sData;
                }

                return Util.ObjectToString(value);
            }

            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                Pelvira.NativeLineTypes.LineTypes lt = McTraceObj2.GetLinetypeByName((string)value);
                // -1 is the not-found result of the name lookup; in that case the original string
                // is returned unchanged.
                if (-1 != (int)lt)
                    return lt;
            }

            return value;
        }
    }
    class McVertTextAlignTypeConverter : System.ComponentModel.TypeConverter
    {
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int || value is Pelvira.Geometry.VertTextAlign)
                {
                    // Values are compared as int so a raw int stored in the property matches the
                    // enum constant as well.
                    if ((int)value == (int)Pelvira.Geometry.VertTextAlign.Top)
                        return Properties.Resources.IDS_TOP;
                    if ((int)Pelvira.Geometry.VertTextAlign.Center == (int)value)
                        return Properties.Resources.IDS_CENTER;
                    if ((int)Pelvira.Geometry.VertTextAlign.Bottom == (int)value)
                        return Properties.Resources.IDS_BOTTOM;
                }

                // Values outside the three known alignments fall back to their plain text form.
                return Util.ObjectToString(value);
            }

            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Matching is against the localized resource strings, so input must exactly equal
                // the text this converter produced; anything else is returned unchanged.
                if (Properties.Resources.IDS_TOP == (string)value)
                    return Pelvira.Geometry.VertTextAlign.Top;
                if (Properties.Resources.IDS_CENTER == (string)value)
                    return Pelvira.Geometry.VertTextAlign.Center;
                if (Properties.Resources.IDS_BOTTOM == (string)value)
                    return Pelvira.Geometry.VertTextAlign.Bottom;
            }

            return value;
        }
    }
    class McHorzTextAlignTypeConverter : System.ComponentModel.TypeConverter
    {
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int || value is Pelvira.Geometry.HorizTextAlign)
                {
                    // Comparison by int covers both a raw int and the enum; the resource strings
                    // double as display text and parse keys.
                    if ((int)value == (int)Pelvira.Geometry.HorizTextAlign.Left)
                        return Properties.Resources.IDS_LEFT;
                    if ((int)Pelvira.Geometry.HorizTextAlign.Center == (int)value)
                        return Properties.Resources.IDS_CENTER;
                    if ((int)Pelvira.Geometry.HorizTextAlign.Right == (int)value)
                        return Properties.Resources.IDS_RIGHT;
                }

                return Util.ObjectToString(value);
            }

            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                if (Properties.Resources.IDS_LEFT == (string)value)
                    return Pelvira.Geometry.HorizTextAlign.Left;
                // The same center resource string is used for vertical and horizontal alignment;
                // each converter returns its own enum type.
                if (Properties.Resources.IDS_CENTER == (string)value)
                    return Pelvira.Geometry.HorizTextAlign.Center;
                if (Properties.Resources.IDS_RIGHT == (string)value)
                    return Pelvira.Geometry.HorizTextAlign.Right;
            }

            return value;
        }
    }
    class McAttachToTraceTypeConverter : System.ComponentModel.TypeConverter
    {
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую возможность конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа bool
        // true - может, false - нет
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) // из строки в объект или obj to str
            {
                return true;
            }

            return false;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) // из строки в объект
            {
                return true;
            }

            return false;
        }
        /////////////////////////////////////////////////////////////////////////////
        // Перегружаем функцию описывающую процедуру конвертирования в тип 
        // System.ComponentModel.TypeConverter
        //
        // В качестве аргументов получаем:
        // culture - сведения о текущей локализации
        // destinationType - тип, в который необходимо конвертировать
        // Вернуть значение типа base::object
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int || value is AttachToTraceTypes)
                {
                    // None, Axis and Edge map to localized text; other values fall through to the
                    // generic string form.
                    if ((int)value == (int)AttachToTraceTypes.None)
                        return Properties.Resources.IDS_NO;
                    if ((int)AttachToTraceTypes.Axis == (int)value)
                        return Properties.Resources.IDS_AXIS;
                    if ((int)AttachToTraceTypes.Edge == (int)value)
                        return Properties.Resources.IDS_EDGE;
                }

                return Util.ObjectToString(value);
            }

            return value;
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Only exact matches of the localized strings convert; other text is returned as
                // is.
                if (Properties.Resources.IDS_NO == (string)value)
                    return AttachToTraceTypes.None;
                if (Properties.Resources.IDS_AXIS == (string)value)
                    return AttachToTraceTypes.Axis;
                if (Properties.Resources.IDS_EDGE == (string)value)
                    return AttachToTraceTypes.Edge;
            }

            return value;
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    // Редактор свойств, меняющий занчение свойства по нажатию кнопки ExistedLinks
    // с соответствующих объектов-связей (MeсPropObject2)
    public class McDynButtonEditor : Pelvira.IMcDynamicPropertyEditor
    {
        /// <summary>
        /// Set per EditValue call from the first selected object whose handle resolves to this
        /// form; menu handlers hide and restore it.
        /// </summary>
        private UniversalObjectTemplateForm m_formEdit;
        /// <summary>
        /// Reset by each menu handler and read after the menu closes, so it reflects only the last
        /// handler that ran.
        /// </summary>
        private bool m_bLinksCollectionChanged;
        /// <summary>
        /// Objects taking part in the current edit; shared with the menu handlers, which must run
        /// before EditValue returns.
        /// </summary>
        private List<McDynPropObject2> m_objects4Links = new List<McDynPropObject2>();

        /////////////////////////////////////////////////////////////////////////
        // Конструктор
        public McDynButtonEditor()
        {
        }

        /// <summary>
        /// Returns true only when the link data was actually changed, so the host knows whether to
        /// refresh the property.
        /// </summary>
        public bool EditValue(Pelvira.McDynamicProperty prop, List<Pelvira.McObjectId> selection, System.Windows.Forms.IWin32Window parent)
        {
            /////////////////////////////////////////////////////////
            // Проверка правильности входных данных
            if (null == prop || null == selection)
                return false;
            // Only properties of this add-in's own implementation are handled; anything else is
            // reported as not edited.
            McDynPropertyImpl2 p = prop as McDynPropertyImpl2;
            if (null == p)
                return false;

            // Получим уровень схемы для перевода номеров в имена
            McPhysLevelManager ml = Main.NetSwitcher.ActiveManager.MgrPhys;
            // Both levels are needed: the scheme level holds the link tables, the physical level
            // updates the drawing afterwards.
            McSchemeLevelManager ms = Main.NetSwitcher.ActiveManager.MgrScheme;
            if (null == ml || null == ms)
                return false;

            ///////////////////////////////////////////////////////////////////////////////
            // Если редактируем список связей
            if (prop.Name == "ExistedLinks")
            {
                // Editing stops early when the physical level is not ready or the link data is
                // invalid, so the handlers never work on stale tables.
                if (!ml.IsReady())
                    return false;

                if (!ms.adIsValidLinksData)
                    return false;

                //////////////////////////////////////////////////////////////
                // Создадим форму и набор объектов, умеющих иметь связи
                m_formEdit = null;
                // Reset per call because the same editor instance may be reused for another
                // selection.
                m_objects4Links.Clear();

                foreach (Pelvira.McObjectId objId in selection)
                {
                    McDynPropObject2 obj = objId.GetObject() as McDynPropObject2;
                    // Objects without a window handle cannot be tied to the form and are skipped.
                    if (null != obj && System.IntPtr.Zero != obj.Handle)
                    {
                        // Нужно, чтобы форма была нашей
                        if (null == m_formEdit)
                        {
                            // Until one object resolves to a form of the expected type, objects
                            // are skipped; after that the form check is not repeated.
                            m_formEdit = System.Windows.Forms.Control.FromHandle(obj.Handle) as UniversalObjectTemplateForm;
                            if (null == m_formEdit)
                                continue;
                        }

                        // Нужен поддерживаемый формой тип
                        if (obj is McConnectorObj2 ||
                            (obj is McEquipmentObj2 && 0 == obj.DbEntity.ChildrenIds.Count))
                            m_objects4Links.Add(obj);
                    }
                }

                // Nothing is edited when no suitable object or form was found.
                if (0 == m_objects4Links.Count || null == m_formEdit)
                    return false;

                /////////////////////////////////////////////////////////
                // Получим все коннекторы, присутствующие в данных,
                // чтобы оповестить о существование всех коннекторов чертежа
                // таким образом, пользователь сможет установить или снять связь
                Dictionary<uint, System.Windows.Forms.CheckState> dictConnectorsId = new Dictionary<uint, System.Windows.Forms.CheckState>();
                // The dictionary collects every connector linked to any selected object; entries
                // start as Checked.
                foreach (McDynPropObject2 edObj in m_objects4Links)
                {
                    uint id = edObj.ObjNetId;
                    List<uint> listDirLinks = null;

                    // Получим список связей
                    if (ms.adIdLinks.TryGetValue(id, out listDirLinks))
                    {
                        // Добавим схемные коннекторы, данные о которых сохранены для проекта
                        foreach (uint dirId in listDirLinks)
                        {
                            if (!dictConnectorsId.ContainsKey(dirId))
                                dictConnectorsId.Add(dirId, System.Windows.Forms.CheckState.Checked);
                        }

                        // Отобразим коннекторы, с которыми связей нет
                        List<uint> list = dictConnectorsId.Keys.ToList<uint>();
                        foreach (uint dirId in list)
                        {
                            // A connector missing from this object's links is marked
                            // Indeterminate, so a state that differs between selected objects is
                            // shown as mixed; an object with no entry in adIdLinks changes
                            // nothing.
                            if (!listDirLinks.Contains(dirId))
                            {
                                dictConnectorsId[dirId] = System.Windows.Forms.CheckState.Indeterminate;
                            }
                        }
                    }
                }

                //////////////////////////////////////////////////////////////////////
                // Выведем контекстное меню для добавления и удаления связей
                if (0 == dictConnectorsId.Count)
                {
                    // Нет коннекторов - нет меню
                    System.Windows.Forms.ToolStripMenuItem itemF = 
                        new System.Windows.Forms.ToolStripMenuItem(
                            Properties.Resources.IDS_SELECT_CONNECTORS_ON_DRAWING);
                    itemF.Tag = m_objects4Links;
                    // With no known connectors the menu is skipped and selection on the drawing
                    // starts at once; the handler reads the objects from the item Tag path only
                    // through m_objects4Links.
                    itemSelectAtDrawing_Click(itemF, null);
                }
                else
                {
                    // С выбором коннекторов из чертежа
                    System.Windows.Forms.ToolStripMenuItem itemFirst = 
                        new System.Windows.Forms.ToolStripMenuItem(
                            Properties.Resources.IDS_SELECT_CONNECTORS_ON_DRAWING);
                    itemFirst.Tag = m_objects4Links;
                    itemFirst.Click += this.itemSelectAtDrawing_Click;

                    // Вывод контекстного меню связей
                    System.Windows.Forms.ToolStripDropDownMenu menu = new System.Windows.Forms.ToolStripDropDownMenu();
                    // The handlers find the connector states through the parent menu Tag, so this
                    // must be set before the menu is shown.
                    menu.Tag = dictConnectorsId;

                    // Первым идет выбор коннекторов из чертежа
                    menu.Items.Add(itemFirst);
                    menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());

                    // Если есть несколько коннекторов, то добавим возможность быстрого изменения связей для всех коннекторов
                    if (dictConnectorsId.Count > 1)
                    {
                        System.Windows.Forms.ToolStripMenuItem itemAll =
                            new System.Windows.Forms.ToolStripMenuItem(Properties.Resources.IDS_ALL);
                        // Tag 0 is the all-connectors code; this relies on no real connector id
                        // being 0.
                        itemAll.Tag = (uint)0;  // код для изменения связей для всех коннекторов
                        itemAll.CheckOnClick = true;

                        // Выведем текущее значение для всех
                        bool bHaveChecked = dictConnectorsId.ContainsValue(System.Windows.Forms.CheckState.Checked);
                        bool bHaveUnchecked = dictConnectorsId.ContainsValue(System.Windows.Forms.CheckState.Unchecked);
                        bool bHaveIndeterminate = dictConnectorsId.ContainsValue(System.Windows.Forms.CheckState.Indeterminate);
                        // The all item is Checked only if every connector is Checked, Unchecked
                        // only if every one is Unchecked, otherwise mixed.
                        if (bHaveChecked && (!bHaveUnchecked) && (!bHaveIndeterminate))
                            itemAll.CheckState = System.Windows.Forms.CheckState.Checked;
                        else if ((!bHaveChecked) && (bHaveUnchecked) && (!bHaveIndeterminate))
                            itemAll.CheckState = System.Windows.Forms.CheckState.Unchecked;
                        else
                            itemAll.CheckState = System.Windows.Forms.CheckState.Indeterminate;
                        
                        // Добавим событие при щелчке по пункту меню
                        itemAll.Click += this.itemConnector_Click;

                        // Добавим к главному
                        menu.Items.Add(itemAll);
                        menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                    }

                    ///////////////////////////////////////////////////////////
                    // Добавим пункты связей с отдельными коннекторами
                    foreach (var pairDir in dictConnectorsId)
                    {
                        uint dirId = pairDir.Key;
                        System.Windows.Forms.CheckState state = pairDir.Value;

                        // Сохраненные данные коннекторов
                        McNetCustomInfo netInfo = null;
                        // Connectors without saved data in adConnectors get no menu item, though
                        // they still count toward the all item.
                        if (ms.adConnectors.TryGetValue(dirId, out netInfo))
                        {
                            string sConnId = netInfo.CustomId.ToString(McContext.GetCulture());
                            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(sConnId);
                            item.Tag = dirId;
                            item.CheckOnClick = true;
                            item.CheckState = state;

                            // Событие при щелчке по этому пункту
                            item.Click += this.itemConnector_Click;
                            
                            // Добавим к главному
                            menu.Items.Add(item);
                        }
                    }

                    // Вывод меню
                    System.Drawing.Point pt = System.Windows.Forms.Cursor.Position;
                    // The menu is shown non-modally, so the loop below pumps messages until it
                    // closes; that makes the click handlers run before the result is checked.
                    menu.Show(pt, System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
                    // Capturing the mouse lets a click outside the menu close it, which ends the
                    // wait loop.
                    menu.Capture = true;
                    while (menu.Visible)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        // The short sleep keeps the wait loop from spinning the CPU at full load.
                        System.Threading.Thread.Sleep(10);
                    }
                }

                ///////////////////////////////
                // Статус изменения данных
                if (m_bLinksCollectionChanged)
                {
                    // Перезапись данных связей в объекте проекта
                    ms.LinkTableWrite(ms.adIdLinks, ms.adLinksData);

                    // Обновление данных связей в объекте объекта проекта, объектов, представленных в чертеже,
                    // с учетом всех связей
                    ml.UpdateDrawingConnections(ms.adConnectors, ms.adIdLinks);

                    // Обновление данных объектов
                    foreach (McDynPropObject2 obj in m_objects4Links)
                    {
                        // Each edited object rebuilds its displayed links value from the updated
                        // tables.
                        McDynPropertyImpl2 propLinks = obj.GetProperty(prop.Name) as McDynPropertyImpl2;
                        obj.RebuildLiveLinksValue(propLinks);
                    }
                }
                // Вернем статус успешного обработки нажатия кнопки
                return m_bLinksCollectionChanged;
            }

            return false;
        }

        private void itemConnector_Click(object sender, EventArgs e)
        {
            // Cleared first, so the flag reports only whether this click changed any list.
            m_bLinksCollectionChanged = false;

            McSchemeLevelManager ms = Main.NetSwitcher.ActiveManager.MgrScheme;
            if (null == ms)
                return;

            if (!ms.adIsValidLinksData)
                return;

            System.Windows.Forms.ToolStripMenuItem menuItem = sender as System.Windows.Forms.ToolStripMenuItem;
            if (null == menuItem)
                return;

            // Код связи
            uint connectorId = (uint)menuItem.Tag;

            // Множество кодов связей
            System.Windows.Forms.ToolStripDropDownMenu menu = menuItem.GetCurrentParent() as System.Windows.Forms.ToolStripDropDownMenu;
            if (null == menu)
                return;
            Dictionary<uint, System.Windows.Forms.CheckState> dictConnectorsId = menu.Tag as Dictionary<uint, System.Windows.Forms.CheckState>;
            if (null == dictConnectorsId)
                return;

            // Новое соcтояние
            bool bChecked = false;
            // CheckOnClick has already toggled the state, so Checked here is the new, requested
            // state.
            if (System.Windows.Forms.CheckState.Checked == menuItem.CheckState)
                bChecked = true;

            // Each removed link is stored in both directions, built from the two ids, so both
            // orientations are deleted from the links object.
            List<ulong> listDelLinks = new List<ulong>();

            // По всем объектам в данных
            foreach (McDynPropObject2 edObj in m_objects4Links)
            {
                uint id = edObj.ObjNetId;
                List<uint> listDirLinks = null;

                // Получим список связей
                if (ms.adIdLinks.TryGetValue(id, out listDirLinks))
                {
                    int nOldCount = listDirLinks.Count;

                    // Для всех коннекторов
                    if (0 == connectorId)
                    {
                        foreach (uint dirId in dictConnectorsId.Keys)
                        {
                            // Отменим связь, установленную у пользователя
                            if (listDirLinks.Contains(dirId) && (!bChecked))
                            {
                                listDirLinks.Remove(dirId);
                                
                                List<uint> listDirId = null;
                                if (ms.adIdLinks.TryGetValue(dirId, out listDirId))
                                {
                                    listDirId.Remove(id);
                                }

                                listDelLinks.Add(Main.MakeUInt64(id, dirId));
                                listDelLinks.Add(Main.MakeUInt64(dirId, id));
                            }
                            else if (!listDirLinks.Contains(dirId))
                            {
                                if (bChecked)
                                {
                                    // Установим связь с этим коннектором
                                    listDirLinks.Add(dirId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Отменим связь, установленную у пользователя
                        if (listDirLinks.Contains(connectorId) && (!bChecked))
                        {
                            listDirLinks.Remove(connectorId);
                            
                            List<uint> listDirId = null;
                            if (ms.adIdLinks.TryGetValue(connectorId, out listDirId))
                            {
                                listDirId.Remove(id);
                            }

                            listDelLinks.Add(Main.MakeUInt64(id, connectorId));
                            listDelLinks.Add(Main.MakeUInt64(connectorId, id));
                        }
                        else if (!listDirLinks.Contains(connectorId))
                        {
                            if (bChecked)
                            {
                                // Установим связь с этим коннектором
                                listDirLinks.Add(connectorId);
                            }
                        }
                    }

                    // A change is detected only by the list length, so an add and a remove of the
                    // same size in one pass would not be reported.
                    int nCurrCount = listDirLinks.Count;
                    if (nCurrCount != nOldCount)
                        m_bLinksCollectionChanged = true;
                }
            }

            Pelvira.DatabaseServices.McDocument doc = Pelvira.DatabaseServices.McDocumentsManager.GetActiveDoc();

            // Removed links are deleted from the project links object immediately, even though the
            // tables are written only after the menu closes.
            McSchematicLinksObj2 linksObj = ms.TopMgr.MgrProject.GetSchematicLinksObject(doc);
            if (null != linksObj)
            {
                foreach (ulong cLink in listDelLinks)
                {
                    // Сразу же удалим данные о связи (коннекторы сохраняем принудительно)
                    linksObj.RemoveLink(cLink);
                }
                // Уведомим объект об изменении
                linksObj.DbEntity.Update();
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////
        // Создать связи путем выбора коннекторов на чертеже
        private void itemSelectAtDrawing_Click(object sender, EventArgs e)
        {
            // Cleared first, so the flag reports only links made by this selection.
            m_bLinksCollectionChanged = false;

            // Установим при щелчке в любом случае
            System.Windows.Forms.ToolStripMenuItem item = sender as System.Windows.Forms.ToolStripMenuItem;
            if (null == item)
                return;

            McSchemeLevelManager ms = Main.NetSwitcher.ActiveManager.MgrScheme;
            if (null == ms)
                return;

            // Спрячем свою форму
            if (!Main.HideModalForm(m_formEdit))
                return;

            McConnectorSelector connectorSelector = new McConnectorSelector();
            List<Pelvira.McObjectId> listIds = connectorSelector.GetObjects();
            // An empty selection changes nothing, but the form is still restored below.
            if (listIds.Count > 0)
            {
                List<McDynPropObject2> listDirObjs = new List<McDynPropObject2>();
                foreach (Pelvira.McObjectId objId in listIds)
                {
                    McDynPropObject2 dirObj = objId.GetObject() as McDynPropObject2;
                    if (null != dirObj)
                    {
                        listDirObjs.Add(dirObj);
                    }
                }

                // Выполним запись данных в схемные объекты
                if (McSchemeLevelManager.CreateCollectionLinks(listDirObjs, m_objects4Links, ms.adIdLinks) > 0)
                    m_bLinksCollectionChanged = true;
            }

            // Вернем свою форму
            CalvoNia.Main.RestoreModalForm(m_formEdit);
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    // Редактор свойств, меняющий занчение свойства по нажатию кнопки ListItems
    // с соответствующих объектов-связей (MeсPropObject2)
    public class McDynListItemsEditor : Pelvira.IMcDynamicPropertyEditor
    {
        /// <summary>
        /// Objects of the current edit; cleared and refilled by each EditValue call.
        /// </summary>
        private List<McLibPropertySource> m_objects = new List<McLibPropertySource>();

        public McDynListItemsEditor()
        {
        }

        public bool EditValue(Pelvira.McDynamicProperty prop, List<Pelvira.McObjectId> selection, System.Windows.Forms.IWin32Window parent)
        {
            /////////////////////////////////////////////////////////
            // Проверка правильности входных данных
            if (null == prop || null == selection)
                return false;
            McDynPropertyImpl2 p = prop as McDynPropertyImpl2;
            if (null == p)
                return false;

            ////////////////////////////////////////////////////////
            // Если редактируем список элементов
            if (prop.Name == "ListItems")
            {
                // Reset per call because the editor instance may be reused.
                m_objects.Clear();
                bool bIsSpec = false;
                foreach (Pelvira.McObjectId objId in selection)
                {
                    McLibPropertySource obj = objId.GetObject() as McLibPropertySource;
                    if (null != obj)
                    {
                        m_objects.Add(obj);
                        // Any object of type "column" makes the whole edit read-only, even in a
                        // mixed selection.
                        if (obj.TypeName == "column")
                            bIsSpec = true;
                    }
                }

                if (0 == m_objects.Count)
                    return false;

                ////////////////////////////////////////////////////
                // Создаем форму и заполняем ее
                DynListItemsForm dlg = new DynListItemsForm();
                // Null standard values are replaced by an empty list so the dialog always gets a
                // list.
                dlg.Items = p.GetStandardValues();
                if (bIsSpec)
                    dlg.ReadOnly = true;
                if (null == dlg.Items)
                    dlg.Items = new List<object>();
                // A cancelled dialog or a read-only column selection leaves every object
                // unchanged.
                if (System.Windows.Forms.DialogResult.OK != dlg.ShowDialog(parent) || bIsSpec)
                    return false;

                ///////////////////////////////////////////////////////
                // Общий список строк из диалога
                if (dlg.Items != null)
                {
                    foreach (McLibPropertySource propSource in m_objects)
                    {
                        McDynPropertyImpl2 prop1 = propSource.GetProperty(prop.Name) as McDynPropertyImpl2;
                        if (null != prop1)
                        {
                            // The list is cleared instead of replaced, so any other holder of the
                            // same list instance sees the new items.
                            if (null == prop1.SubValuesList)
                                prop1.SubValuesList = new List<object>();
                            else
                                prop1.SubValuesList.Clear();

                            // Обрабатываем различные варианты в списке values, если диалог выполняется из свойства Spec
                            if (dlg.Items is List<string>)
                            {
                                foreach (string sVal in (List<string>)dlg.Items)
                                    prop1.SubValuesList.Add(sVal);
                            }
                            else if (dlg.Items is List<int>)
                            {
                                foreach (int nVal in (List<int>)dlg.Items)
                                    prop1.SubValuesList.Add(nVal);
                            }
                            else if (dlg.Items is List<double>)
                            {
                                foreach (double nVal in (List<double>)dlg.Items)
                                    prop1.SubValuesList.Add(nVal);
                            }

                            // Установим дополнительные значения для редактируемого list
                            McDynPropertyImpl2 prop2 = propSource.GetProperty("value") as McDynPropertyImpl2;
                            if (null != prop2)
                            {
                                // обновить текущее значение для редактируемого list
                                if (prop1.SubValuesList.Count > 0)
                                    prop2.Value = prop1.SubValuesList[0];

                                // добавить элементы из основного свойства
                                if (null == prop2.SubValuesList)
                                    prop2.SubValuesList = new List<object>();
                                else
                                    prop2.SubValuesList.Clear();
                                // The "value" property gets the same items so its drop-down
                                // matches the edited list.
                                prop2.SubValuesList.AddRange(prop1.SubValuesList);
                            }
                        }
                    }
                }

                // возвращать всегда true, чтобы свойство размещалось отдельным списком
                string sStringValue = p.Value as string;
                if (string.Empty == sStringValue)
                    p.Value = " ";
                else
                    p.Value = string.Empty;

                return true;
            }

            return false;
        }
    }
}
