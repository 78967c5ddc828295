/*
 * Represents a graph edge that is a curve between two GraphNode vertices. It checks that the
 * curve's endpoints match the nodes and then registers itself with both nodes. It also gives the
 * edge's outgoing angle seen from either end, and the node at the other end.
 */
using System;
using Pelvira.Geometry;

namespace LorreVan.Tools
{
    /// <summary>
    /// Представлява ребро в някакъв граф. Неговите върхове са <see cref="GraphNode"/> инстанции.
    /// </summary>
    internal class NodeEdge
    {
        public readonly Curve3d Curve;
        private readonly GraphNode _startNode;
        private readonly GraphNode _endNode;

        /// <summary>
        /// The checks run before any state changes, so a rejected edge leaves both nodes untouched.
        /// </summary>
        public NodeEdge(Curve3d curve, GraphNode startNode, GraphNode endNode, Tolerance tol)
        {
            Point3d startPoint = new Point3d();
            if (!curve.HasStartPoint(ref startPoint))
                throw new ArgumentException("Edge curve should have a start point.", "curve");

            Point3d endPoint = new Point3d();
            if (!curve.HasEndPoint(ref endPoint))
                throw new ArgumentException("Edge curve should have an end point.", "curve");

            // Endpoints need to match only within tol, not exactly.
            if (!startPoint.IsEqualTo(startNode.Point, tol)) 
                throw new ArgumentException("StartNode coordinate does not match edge curve's StartPoint.", "startNode");

            if (!endPoint.IsEqualTo(endNode.Point, tol))
                throw new ArgumentException("EndNode coordinate does not match edge curve's EndPoint.", "endNode");

            Curve = curve;
            _startNode = startNode;
            // Each node learns about the edge only here, so edges built any other way are not seen
            // by the nodes.
            _startNode.AddEdge(this);
            _endNode = endNode;
            _endNode.AddEdge(this);
        }

        /// <summary>
        /// Връща посоката на инцидентната на този връх крива, обърната в посоката, изхождаща от върха.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public double GetDirectionFrom(GraphNode node)
        {
            double? angle = null;
            Polyline3d nonLine = new Polyline3d(Curve);

            // The direction is the first derivative at the node's point, reduced to an angle in
            // the XY plane.
            if (node == _startNode)
            {
                Vector3d vector = new Vector3d();
                if (!nonLine.GetFirstDeriv(node.Point, ref vector))
                    throw new InvalidOperationException("Failed to get edge direction.");

                angle = Math.Atan2(vector.Y, vector.X);
            }
            else if (node == _endNode)
            {
                Vector3d vector = new Vector3d();
                if (!nonLine.GetFirstDeriv(node.Point, ref vector))
                    throw new InvalidOperationException("Failed to get edge direction.");

                // At the end node the tangent is flipped so that it points away from the node,
                // along the edge.
                vector = vector.Negate();
                angle = Math.Atan2(vector.Y, vector.X);
            }

            if (!angle.HasValue) throw new ArgumentException("Only nodes of this edge are allowed.", "node");

            // Atan2 returns an angle in the range (-π, π]. Negative results are moved into [0,
            // 2π). For example, (0, -1) gives -π/2, which becomes 3π/2.
            const double pi2 = Math.PI * 2;
            while (angle < 0) angle += pi2;

            return angle.Value;
        }

        /// <summary>
        /// Throws if the node is neither endpoint of this edge.
        /// </summary>
        public GraphNode GetOtherNode(GraphNode node)
        {
            if (_startNode == node) return _endNode;
            if (_endNode == node) return _startNode;
            throw new ArgumentException("Edge is not owned by this node.", "node");
        }

        public override string ToString()
        {
            return string.Format("({0}; {1})", _startNode, _endNode);
        }
    }
}
