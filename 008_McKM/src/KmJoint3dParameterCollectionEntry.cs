/*
 * Stores one named joint parameter, whose value is a double, a string, a Point3d or a Vector3d,
 * and reads or writes it on an McStream. Setting the name or the value first calls TryModify with
 * the Parameters flag on the owning collection's parent and then changes the field. A rename also
 * tells the collection the previous name. write and read use a version 1.0 block that holds the
 * name, a value-type tag and then the value encoded for that tag.
 */
using System;

using McKM;
using Pelvira;
using Pelvira.Geometry;

namespace McKM
{
    //Параметр соединения и его значение.
    public class KmJoint3dParameterCollectionEntry : IMcStreamSerializable
    {
        /// <summary>
        /// May be null; the setters then skip all notifications, and a rename skips the duplicate
        /// check.
        /// </summary>
        private readonly KmJoint3dParameterCollection _parent;
        private string _parameterName;
        private object _parameterValue;

        public KmJoint3dParameterCollectionEntry(KmJoint3dParameterCollection parent)
        {
            _parent = parent;
        }

        public KmJoint3dParameterCollectionEntry(KmJoint3dParameterCollection parent, string parameterName, object parameterValue)
        {
            _parent = parent;
            _parameterName = parameterName;
            _parameterValue = parameterValue;
        }

        public string ParameterName
        {
            get
            {
                return _parameterName;
            }

            set
            {
                // A null or empty name is ignored silently and the current name is kept.
                if (String.IsNullOrEmpty(value))
                    return;

                // A name the collection already reports through Contains is rejected without an
                // error, so the entry keeps its old name.
                if (_parent == null || (_parent != null && !_parent.Contains(value)))
                {
                    if (_parent != null && _parent.Parent != null) {
                        // The result of TryModify is not checked, so the field is changed either
                        // way.
                        _parent.Parent.TryModify(KmJoint3dUpdateFlags.Parameters);
                    }
                    string oldValue = _parameterName;
                    _parameterName = value;
                    // The collection gets the previous name, and by then the field already holds
                    // the new one.
                    if (_parent != null) _parent.OnParameterNameChanged(oldValue);
                }
            }
        }

        public object ParameterValue
        {
            get
            {
                return _parameterValue;
            }
            set
            {
                // There is no type check here: any object is stored, but an unsupported type
                // reports Unknown and writes no value payload.
                if(_parent!=null && _parent.Parent!=null){
                    _parent.Parent.TryModify(KmJoint3dUpdateFlags.Parameters);
                }
                _parameterValue = value;
            }
        }

        public KmJoint3dParameterValueType ParameterValueType
        {
            get
            {
                return ValueTypeToEnum(ParameterValue);
            }
        }

        public KmJoint3dParameterCollection Parent { get { return _parent; } }

        /// <summary>
        /// Only exact boxed types match; for example, a boxed int 5 gives Unknown while 5.0 gives
        /// Double, and null gives Unknown.
        /// </summary>
        public static KmJoint3dParameterValueType ValueTypeToEnum(object value)
        {
            if (value is double) return KmJoint3dParameterValueType.Double;
            if (value is string) return KmJoint3dParameterValueType.String;
            if (value is Point3d) return KmJoint3dParameterValueType.Point;
            if (value is Vector3d) return KmJoint3dParameterValueType.Vector;
            return KmJoint3dParameterValueType.Unknown;
        }

        //Serialization
        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public hresult write(McStream stream)
        {
            if (stream == null) return hresult.e_InvalidArg;
            stream.WriteVersionBlockStart(1, 0);
            stream.PutString(ParameterName);
            KmJoint3dParameterValueType vt = ParameterValueType;
            stream.PutEnumerable(vt);
            // For Unknown, only the tag is written; read then sets the value to null, so such a
            // value comes back as null.
            switch (vt)
            {
                case KmJoint3dParameterValueType.Double:
                    stream.PutDouble((Double)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.String:
                    stream.PutString((String)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.Point:
                    stream.PutPoint((Point3d)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.Vector:
                    stream.PutVector((Vector3d)ParameterValue);
                    break;
            }
            stream.WriteVersionBlockEnd();
            return 0;
        }

        public hresult read(McStream stream)
        {
            if (stream == null) return hresult.e_InvalidArg;
            Int16 major = 0, minor = 0;
            if (!stream.ReadVersionBlockStart(out major, out minor)) return hresult.e_Fail;
            // Any major version other than 1 is refused with e_AccessDenied, and the minor version
            // is not checked.
            if (major != 1) return hresult.e_AccessDenied;
            // The name is read straight into the field, bypassing the setter, so a read sends no
            // TryModify and no rename notification.
            if (!stream.GetString(out _parameterName)) return hresult.e_Fail;
            KmJoint3dParameterValueType vt = KmJoint3dParameterValueType.Unknown;
            if (!stream.GetEnumerable(out vt)) return hresult.e_Fail;
            switch (vt)
            {
                case KmJoint3dParameterValueType.Double:
                    {
                        Double v = 0.0;
                        // If reading the value fails, the previous value is kept and no error is
                        // returned at this point; the result then depends on ReadVersionBlockEnd.
                        if (stream.GetDouble(out v)) _parameterValue = v;
                        break;
                    }
                case KmJoint3dParameterValueType.String:
                    {
                        String v = null;
                        if (stream.GetString(out v)) _parameterValue = v;
                        break;
                    }
                case KmJoint3dParameterValueType.Point:
                    {
                        Point3d v = Point3d.Origin;
                        if (stream.GetPoint(ref v)) _parameterValue = v;
                        break;
                    }
                case KmJoint3dParameterValueType.Vector:
                    {
                        Vector3d v = Vector3d.Identity;
                        if (stream.GetVector(ref v)) _parameterValue = v;
                        break;
                    }
                default:
                    // An unrecognised tag clears the value to null.
                    _parameterValue = null;
                    break;
            }
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }
    }
}
