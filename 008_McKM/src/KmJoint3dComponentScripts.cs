/*
 * Keeps one script string per property name for a joint component, and accepts only names the
 * component listed through ISupportScripts when this extension was built. GetScript treats an
 * empty stored script as no script, and SetScript calls TryModify on the owning joint before
 * storing a changed script. write and read persist the map as a version-1 block holding a count
 * followed by name and script pairs; read drops names that are not supported.
 */
using Pelvira;
using System.Collections.Generic;

namespace McKM
{
    public class KmJoint3dComponentScripts : KmJoint3dComponentExtension, IMcStreamSerializable
    {
        private readonly Dictionary<string, string> _scripts = new Dictionary<string, string>();
        /// <summary>
        /// Filled once in the constructor and never changed afterwards; if the component does not
        /// implement ISupportScripts or returns null, it stays empty and every script call is
        /// refused.
        /// </summary>
        private readonly HashSet<string> _supportedProperyNames = new HashSet<string>();

        public KmJoint3dComponentScripts(IKmJoint3dComponent component)
            : base(component)
        {
            if (component is ISupportScripts supportScripts)
            {
                IEnumerable<string> propertyNames = supportScripts.GetSupportedPropertyNames();
                if (propertyNames != null)
                {
                    _supportedProperyNames.UnionWith(propertyNames);
                }
            }
        }

        public bool DoesSupportScript(string propertyName)
        {
            return _supportedProperyNames.Contains(propertyName);
        }

        public Dictionary<string, string> GetAllScripts()
        {
            // Returns a copy, so callers can change the result without touching the stored
            // scripts.
            return new Dictionary<string, string>(_scripts);
        }

        public bool GetScript(string propertyName, out string script)
        {
            // A stored empty string counts as no script, so this returns false with string.Empty
            // for it, just as for an unsupported or unknown name.
            if (DoesSupportScript(propertyName) &&
                _scripts.TryGetValue(propertyName, out script) && !string.IsNullOrEmpty(script))
            {
                return true;
            }
            script = string.Empty;
            return false;
        }

        public bool SetScript(string propertyName, string script)
        {
            if (DoesSupportScript(propertyName))
            {
                bool hasScript = _scripts.TryGetValue(propertyName, out string existingScript) && !string.IsNullOrEmpty(existingScript);
                bool buildScript = !string.IsNullOrEmpty(script);
                // Clearing a property that has no non-empty script only removes a leftover empty
                // entry, and it does not notify the joint.
                if (!hasScript && !buildScript)
                {
                    if (_scripts.ContainsKey(propertyName))
                    {
                        _scripts.Remove(propertyName);   
                    }
                    return true;
                }
                // existingScript is null when the key is absent. Example: with "a" stored, passing
                // null notifies the joint first and then stores string.Empty under the key rather
                // than removing it, and GetScript then reports that as no script.
                if (existingScript != script)
                {
                    TryModify(KmJoint3dUpdateFlags.None);
                    _scripts[propertyName] = script ?? string.Empty;
                }
                return true;
            }
            return false;
        }

        public void TryModify(KmJoint3dUpdateFlags updateFlags)
        {
            // Does nothing when the component or its joint is null.
            Component?.Joint?.TryModify(updateFlags);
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
            stream.PutInt(_scripts.Count);
            foreach (var entry in _scripts)
            {
                stream.PutString(entry.Key);
                stream.PutString(entry.Value);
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
            const short ReadVersion = 1;
            if (!stream.ReadVersionBlockStart(out short versionNumber, out short _))
            {
                return hresult.e_Fail;
            }
            if (versionNumber != ReadVersion)
            {
                return hresult.e_Fail;
            }
            // Cleared before the count is read, so a failure after this point leaves only the
            // pairs read so far.
            _scripts.Clear();
            if (!stream.GetInt(out int scriptCount))
            {
                return hresult.e_Fail;
            }
            for (int i = 0; i < scriptCount; ++i)
            {
                if (!stream.GetString(out string propertyName))
                {
                    return hresult.e_Fail;
                }
                if (!stream.GetString(out string script))
                {
                    return hresult.e_Fail;
                }
                // Each pair is read even when it is dropped, so the stream stays on the next pair.
                if (DoesSupportScript(propertyName))
                {
                    _scripts.Add(propertyName, script);
                }
            }
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }

        #endregion

        /// <summary>
        /// Implemented by a component to declare which property names can carry scripts; it is
        /// asked once, in the constructor.
        /// </summary>
        public interface ISupportScripts
        {
            IEnumerable<string> GetSupportedPropertyNames();
        }
    }
}
