using System.Collections.Generic;

namespace Pelvira.Architecture.Materials
{
    /// <summary>
    /// Represents collection of Material elements
    /// </summary>
    internal interface IMaterialCollection : ICollection<Material>
    {
        /// <summary>
        /// Adds collection of materials into instance
        /// </summary>
        /// <param name="items">Materials to be added</param>
        void AddRange(IEnumerable<Material> items, bool bAddPostfix);
    }
}
