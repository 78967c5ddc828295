using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Engine;

namespace Pelvira.BimAccess
{
    // The properties of IFC nodes, as McDynamicProperty objects of the property grid.
    public partial class McBimAccess
    {
        /// <summary>The attributes and property-set values of a node.</summary>
        public ICollection<McDynamicProperty> GetNodeProperties(McObjectId idDoc, string ifcFilePath, Guid idNode)
        {
            NativeBimAccess.IfcNode node = Node(idDoc, ifcFilePath, idNode);
            if (node == null)
                return new List<McDynamicProperty>();
            McIfcNodeDescriptor descriptor = new McIfcNodeDescriptor(idDoc, ifcFilePath, idNode);
            return node.Properties.Select((p, i) => (McDynamicProperty)new McBimDynPropertyImpl(descriptor, p.Item1, p.Item2, p.Item3, i)).ToList();
        }
    }
}
