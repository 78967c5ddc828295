/*
 * Holds one named parameter whose value is a double, a string, a Point3d, a Vector3d or anything
 * else, which is classed as Unknown. Setting the name or value reports a change by calling
 * TryModify on the joint instance that owns the parent collection, and a rename also asks the
 * collection to re-key the item. write stores the name, a type tag and, for the four known types,
 * the value; read restores them straight into the fields without any notification.
 */
using System;
using Pelvira;
using Pelvira.Geometry;

namespace McKM
{
    public class KmJoint3dParameterCollectionItem : IMcStreamSerializable
    {
        /// <summary>
        /// Null for a free-standing item; the setters then change the fields without notifying
        /// anything.
        /// </summary>
        private readonly KmJoint3dParameterCollection _parent;
        private string _parameterName;
        private object _parameterValue;

        public KmJoint3dParameterCollectionItem(KmJoint3dParameterCollection parent)
            : this(parent, null, null)
        { }

        public KmJoint3dParameterCollectionItem(KmJoint3dParameterCollection parent, string parameterName, object parameterValue)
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
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                // A name already present in the parent is refused silently, and that includes the
                // item's current name, so assigning the same name again changes nothing. Without a
                // parent any non-empty name is accepted.
                if (_parent is null || (_parent != null && !_parent.Contains(value)))
                {
                    _parent?.Parent?.TryModify(KmJoint3dUpdateFlags.Parameters);
                    string oldName = _parameterName;
                    // The field must change before OnParameterNameChanged runs, because the
                    // collection re-adds the item under item.ParameterName.
                    _parameterName = value;
                    _parent?.OnParameterNameChanged(oldName);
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
                // Unlike the collection indexer, this notifies even when the new value equals the
                // old one.
                _parent?.Parent?.TryModify(KmJoint3dUpdateFlags.Parameters);
                _parameterValue = value;
            }
        }

        public KmJoint3dParameterValueType ParameterValueType
        {
            get
            {
                // Recomputed from the runtime type on every call, so it follows whatever object is
                // stored.
                return ValueTypeToEnum(ParameterValue);
            }
        }

        public KmJoint3dParameterCollection Parent 
        { 
            get
            {
                return _parent;
            }
        }

        public static KmJoint3dParameterValueType ValueTypeToEnum(object value)
        {
            // Only a boxed double matches; a boxed int such as 5, a float or null all give
            // Unknown.
            if (value is double)
            {
                return KmJoint3dParameterValueType.Double;
            }
            if (value is string)
            {
                return KmJoint3dParameterValueType.String;
            }
            if (value is Point3d)
            {
                return KmJoint3dParameterValueType.Point;
            }
            if (value is Vector3d)
            {
                return KmJoint3dParameterValueType.Vector;
            }
            return KmJoint3dParameterValueType.Unknown;
        }

        #region IMcStreamSerializable

        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public hresult write(McStream stream)
        {
            if (stream is null)
            {
                return hresult.e_InvalidArg;
            }
            const short Version = 1;
            stream.WriteVersionBlockStart(Version, 0);
            stream.PutString(ParameterName);
            // store value to stream (double, string, geom-point or geom-vector)...
            KmJoint3dParameterValueType type = ParameterValueType;
            stream.PutEnumerable(type);
            // Unknown writes the tag with no payload, so a value such as an int is not stored and
            // read sets it to null.
            switch (type)
            {
                case KmJoint3dParameterValueType.Double:
                    stream.PutDouble((double)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.String:
                    stream.PutString((string)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.Point:
                    stream.PutPoint((Point3d)ParameterValue);
                    break;
                case KmJoint3dParameterValueType.Vector:
                    stream.PutVector((Vector3d)ParameterValue);
                    break;
            }
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public hresult read(McStream stream)
        {
            if (stream is null)
            {
                return hresult.e_InvalidArg;
            }
            short versionNumber = 0, optionalVersionNumber = 0;
            const short ReadVersion = 1;
            if (!stream.ReadVersionBlockStart(out versionNumber, out optionalVersionNumber))
            {
                return hresult.e_Fail;
            }
            if (versionNumber != ReadVersion)
            {
                return hresult.e_Fail;
            }
            // Reads into the fields directly, bypassing the setters, so there is no TryModify and
            // no duplicate-name check; the collection's read handles duplicates.
            if (!stream.GetString(out _parameterName))
            {
                return hresult.e_Fail;
            }
            KmJoint3dParameterValueType type = KmJoint3dParameterValueType.Unknown;
            if (!stream.GetEnumerable(out type))
            {
                return hresult.e_Fail;
            }
            switch (type)
            {
                case KmJoint3dParameterValueType.Double:
                    {
                        double value = default;
                        // If the payload cannot be read, the value keeps what it held before (null
                        // for a fresh item) and the method still goes on to check the block end.
                        if (stream.GetDouble(out value))
                        {
                            _parameterValue = value;
                        }
                        break;
                    }
                case KmJoint3dParameterValueType.String:
                    {
                        string value = null;
                        if (stream.GetString(out value))
                        {
                            _parameterValue = value;
                        }
                        break;
                    }
                case KmJoint3dParameterValueType.Point:
                    {
                        // Starting value passed by ref to GetPoint; it is stored only if the read
                        // succeeds.
                        Point3d value = Point3d.Origin;
                        if (stream.GetPoint(ref value))
                        {
                            _parameterValue = value;
                        }
                        break;
                    }
                case KmJoint3dParameterValueType.Vector:
                    {
                        Vector3d value = Vector3d.Identity;
                        if (stream.GetVector(ref value))
                        {
                            _parameterValue = value;
                        }
                        break;
                    }
                default:
                    _parameterValue = null;
                    break;
            }
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }

        #endregion
    }
}
