using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace LorreVan.Tools
{
    /// <summary>
    /// Представя граф от свързани криви.
    /// </summary>
    internal class UnorientedGraph
    {
        private readonly Tolerance _tol;
        private readonly List<GraphNode> _nodes = new List<GraphNode>();
        private readonly List<NodeEdge> _edges = new List<NodeEdge>();

        /// <summary>
        /// Създава нея инстанция, което представя графа от криви. 
        /// За да изгради графа, извикващият код трябва да използва методите <see cref="AddEdge"/> или <see cref="AddEdges"/>.
        /// </summary>
        /// <param name="tol"></param>
        public UnorientedGraph(Tolerance tol)
        {
            _tol = tol;
        }

        /// <summary>
        /// Добавя криви в графа. Те трябва да имат начало и край. 
        /// Не се допуска добавянето на криви, чията дължина е под геометрическата толерантност на графа-
        /// Кривите, които се сеименстват един с друг с геометрическа точност, само първата се добавя в графа.
        /// </summary>
        /// <param name="edges"></param>
        public void AddEdges(IEnumerable<Curve3d> edges) {
            foreach (var edge in edges) {
                AddEdge(edge);
            }
        }

        /// <summary>
        /// Добавя крива в графа. Тя трябва да има начало и край. 
        /// Не се допуска добавянето на криви, чията дължина е под геометрическата точност на графа.
        /// Ако тази крива съвпадне геометрично с някоя друга (която вече е била добавена), новата се пренебрегва.
        /// </summary>
        /// <param name="edge"></param>
        public void AddEdge(Curve3d edge)
        {
            // Does edge already have a similar edge in the graph?
            Point3d edgeStartPoint = new Point3d(), edgeEndPoint = new Point3d();
            // Duplicate check compares whole curves within tolerance, so two different curves
            // joining the same two points are both kept.
            var isEdgeNew = true;
            for (int i = 0, n = _edges.Count; i < n; i++)
            {
                var twin = _edges[i].Curve;
                if (twin.IsEqualTo(edge, _tol))
                {
                    isEdgeNew = false;
                    break;
                }
            }

            // If new add it
            if (isEdgeNew)
            {
                // Curves that are open-ended, closed or shorter than the tolerance are silently
                // dropped, because an edge needs two distinct nodes.
                if (!edge.HasStartPoint(ref edgeStartPoint)) return;
                if (!edge.HasEndPoint(ref edgeEndPoint)) return;
                if (_tol.EqualPoints(edgeStartPoint, edgeEndPoint)) return;

                // Endpoints within tolerance of an existing node reuse it, which is what connects
                // separate curves into one graph.
                var edgeStartNode = _nodes.FirstOrDefault(n => edgeStartPoint.IsEqualTo(n.Point, _tol));
                if (edgeStartNode == null)
                {
                    edgeStartNode = new GraphNode(edgeStartPoint);
                    _nodes.Add(edgeStartNode);
                }

                var edgeEndNode = _nodes.FirstOrDefault(n => edgeEndPoint.IsEqualTo(n.Point, _tol));
                if (edgeEndNode == null)
                {
                    edgeEndNode = new GraphNode(edgeEndPoint);
                    _nodes.Add(edgeEndNode);
                }

                // The graph stores a clone, so later changes to the caller's curve do not affect
                // the graph.
                var graphEdge = new NodeEdge((Curve3d) edge.Clone(), edgeStartNode, edgeEndNode, _tol);
                _edges.Add(graphEdge);
            }
        }

        /// <summary>
        /// Изгражда външния контур от графа. За целта извиква <see cref="Extensions.Concatenate"/> върху всички, закрепени към графа, криви.
        /// </summary>
        /// 
        /// <returns>Връща външния контур на графа като затворена полилиния. 
        /// Ако не може да определи външен контур - резултатът е null.</returns>
        public Polyline3d GetOuterContour()
        {
            // The walk starts at the node with the smallest X, which must lie on the outer
            // contour. When X values tie, the first node added wins.
            if (!_nodes.Any()) return null;

            GraphNode firstToTheLeftNode = _nodes.OrderBy(p => p.Point.X).First();
            List<NodeEdge> evaluatedEdges = new List<NodeEdge>();
            GraphNode currentNode = firstToTheLeftNode;

            // Each step takes the extreme turn at the current node and never reuses an edge. If it
            // reaches a dead end before returning to the start, the whole result is null.
            do
            {
                var leftmostEdge = GetLeftmostEdge(currentNode, evaluatedEdges);
                if (leftmostEdge == null) return null;

                evaluatedEdges.Add(leftmostEdge);

                currentNode = leftmostEdge.GetOtherNode(currentNode);
            } while (currentNode != firstToTheLeftNode);

            // Only the first concatenated piece is returned. This is the whole loop when the
            // walked edges join into one chain.
            return evaluatedEdges.Select(e => e.Curve).Concatenate(_tol).First();
        }

        private NodeEdge GetLeftmostEdge(GraphNode node, IEnumerable<NodeEdge> excludedEdges)
        {
            // At the start node the reference direction is straight down, at -π/2. After that it
            // is the direction back along the edge just walked.
            var angleBase = excludedEdges.Any()
                            ? excludedEdges.Last().GetDirectionFrom(node)
                            : -Math.PI / 2;

            var unevaluatedEdges = node.Edges.Where(e => !excludedEdges.Contains(e));
            if (!unevaluatedEdges.Any()) return null;

            // The angle is measured counter-clockwise from the reference and kept in [0, 2π). The
            // largest value wins. Example: with the reference at 0, an edge at π/2 scores π/2 and
            // an edge at -π/2 scores 3π/2, so the second edge is taken.
            return unevaluatedEdges
                .OrderByDescending(e => (e.GetDirectionFrom(node) - angleBase + Math.PI * 2) % (Math.PI * 2))
                .First();
        }
    }
}
