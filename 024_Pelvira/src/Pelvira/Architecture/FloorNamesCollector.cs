using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Architecture;

namespace Pelvira.Architecture
{
    /// <summary>
    /// No state and nothing but a constructor in this part.
    /// </summary>
    public sealed class FloorNamesCollector
    {

        
        public FloorNamesCollector() { }

    }

}
