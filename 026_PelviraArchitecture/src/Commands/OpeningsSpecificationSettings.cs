/*
 * Holds the settings for an openings specification: whether to fill the mass column, grouping by
 * floor or by front, and lists of opening types and group names. The settings round-trip through a
 * base64 string of BinaryFormatter output. FromBase64String accepts only a short whitelist of
 * types and returns defaults on any failure. ToBase64String returns an empty string on failure.
 * Group names are excluded from serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Pelvira.Architecture.Commands
{
    [Serializable]
    public class OpeningsSpecificationSettings
    {
        public bool FillMassColumn
        {
            get { return _fillMassColumn; }
            set { _fillMassColumn = value; }
        }

        private bool _fillMassColumn = false;

        public GroupingStyle Grouping
        {
            get { return _grouping; }
            set { _grouping = value; }
        }

        private GroupingStyle _grouping = GroupingStyle.ByFloor;

        public enum GroupingStyle
        {
            ByFloor,
            ByFront
        }

        /// <summary>
        /// BinaryFormatter does not run field initializers when it rebuilds an object. The null
        /// check recreates an empty list if a stream left this field unset.
        /// </summary>
        public List<string> OpeningTypes
        {
            get
            {
                return _openingTypes ?? (_openingTypes = new List<string>());
            }
        }

        private List<string> _openingTypes = new List<string>();

        /// <summary>
        /// After FromBase64String this field is always null, because it is never serialized. The
        /// getter then supplies a new empty list.
        /// </summary>
        public List<string> GroupNames
        {
            get
            {
                return _groupNames ?? (_groupNames = new List<string>());
            }
        }

        [NonSerialized]
        private List<string> _groupNames = new List<string>();

        /// <summary>
        /// Bad base64, a rejected type or a corrupt stream all fall back to defaults: no mass
        /// column, ByFloor grouping and empty lists.
        /// </summary>
        public static OpeningsSpecificationSettings FromBase64String(string base64String)
        {
            try
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(base64String)))
                {
                    var formatter = new BinaryFormatter();
                    // The binder must be set before Deserialize, so that every type name in the
                    // stream is checked against the whitelist.
                    formatter.Binder = new SettingsBinder();
                    return (OpeningsSpecificationSettings)formatter.Deserialize(stream);
                }
            }
            catch
            {
                return new OpeningsSpecificationSettings();
            }
        }

        public string ToBase64String()
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, this);
                    return Convert.ToBase64String(stream.GetBuffer());
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Limits deserialization to the settings class, its enum, string lists and string arrays.
        /// </summary>
        private sealed class SettingsBinder : SerializationBinder
        {
            private static readonly Type[] AllowedTypes =
            {
                typeof(OpeningsSpecificationSettings),
                typeof(GroupingStyle),
                typeof(List<string>),
                typeof(string[])
            };

            /// <summary>
            /// The binder first resolves the assembly-qualified name, then looks up the bare name
            /// in this assembly. Any type that cannot be resolved, or is not listed, throws
            /// SerializationException. For example, a stream naming List&lt;int&gt; would resolve
            /// but be rejected.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = null;
                try
                {
                    type = Type.GetType(typeName + ", " + assemblyName, false);
                }
                catch
                {
                    type = null;
                }

                if (type == null)
                    type = typeof(OpeningsSpecificationSettings).Assembly.GetType(typeName, false);

                if (type == null || !AllowedTypes.Contains(type))
                    throw new SerializationException();

                return type;
            }
        }
    }
}
