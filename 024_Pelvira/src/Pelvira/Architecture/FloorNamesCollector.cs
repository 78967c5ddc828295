using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    /// <summary>
    /// The names of the floors that the objects of the current sheet are on (their "Floor"
    /// property), as the floor property of an object offers them outside a project.
    /// </summary>
    public sealed class FloorNamesCollector
    {
        public FloorNamesCollector() { }

        /// <summary>The distinct non-empty floor names, in the order of the objects that first name them.</summary>
        public List<string> GetFloorNames()
        {
            List<string> names = new List<string>();
            foreach (McObjectId id in ObjectFilter.Create(true).GetObjects())
            {
                McDbEntity entity = id.GetObject() as McDbEntity;
                if (entity == null)
                    continue;
                object value;
                try
                {
                    value = entity.ObjectProperties["Floor"];
                }
                catch (Exception)
                {
                    continue;
                }
                string name = value as string;
                if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                    names.Add(name);
            }
            return names;
        }
    }
}
