/*
 * Represents a vertex of an undirected graph at a fixed point. It collects its incident edges,
 * which NodeEdge registers when it is constructed.
 */
using System.Collections.Generic;
using Pelvira.Geometry;

namespace LorreVan.Tools
{
    internal class GraphNode
    {
        private readonly List<NodeEdge> _edges = new List<NodeEdge>();

        public GraphNode(Point3d point)
        {
            Point = point;
        }

        public IEnumerable<NodeEdge> Edges { get { return _edges; } }
        public readonly Point3d Point;

        /// <summary>
        /// Duplicates are not checked for.
        /// </summary>
        public void AddEdge(NodeEdge edge)
        {
            _edges.Add(edge);
        }

        public override string ToString()
        {
            return Point.ToString();
        }
    }
}
