using System.Collections.Generic;

namespace Pelvira.Bim
{
    /// <summary>
    /// Architectural data attached to an exported element, grouped into four property bags plus a
    /// material list.
    /// </summary>
    public class ArchData
    {
        Dictionary<string, object> _ProjectProperties;
        Dictionary<string, object> _ObjectProperties;
        Dictionary<string, object> _PositionProperties;
        Dictionary<string, object> _StyleProperties;
        List<ArchMaterial> _Materials;

        /// <summary>
        /// All collections are created here and have no setters, so callers always get non-null
        /// containers that they fill in place.
        /// </summary>
        public ArchData()
        {
            _ProjectProperties = new Dictionary<string, object>();
            _ObjectProperties = new Dictionary<string, object>();
            _PositionProperties = new Dictionary<string, object>();
            _StyleProperties = new Dictionary<string, object>();
            _Materials = new List<ArchMaterial>();
        }

        public IDictionary<string, object> ProjectProperties { get { return _ProjectProperties; } }
        public IDictionary<string, object> ObjectProperties { get { return _ObjectProperties; } }
        public IDictionary<string, object> PositionProperties { get { return _PositionProperties; } }
        public IDictionary<string, object> StyleProperties { get { return _StyleProperties; } }
        public ICollection<ArchMaterial> Materials { get { return _Materials; } }
    }
}
