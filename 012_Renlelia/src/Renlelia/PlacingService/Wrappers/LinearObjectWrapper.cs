/*
 * Wraps a path entity that serves as a host and never moves: Fixed always reads true, its setter
 * is ignored and Move does nothing. It also tracks how much length is still free on each path
 * segment for marks placed along it.
 */
using System;
using Pelvira;
using Pelvira.Geometry;
using Renlelia.PlacingService.Wrappers;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Renlelia.PlacingService.Wrappers
{
    internal sealed class LinearObjectWrapper : PObject
    {
        Pelvira.Geometry.BoundBlock bBlock;
        public override BoundBlock BoundBlock
        {
            get
            {
                return bBlock ?? (bBlock = avatar.BoundingBox);
            }
        }
        public override bool Fixed
        {
            get
            {
                return true;
            }
            set
            { }
        }
        /// <summary>
        /// Holds one entry per path segment, in Segments order, each starting at the segment's full
        /// length. LinearMarkOnLinearObjectPlace subtracts from these entries, and they can drop
        /// below zero.
        /// </summary>
        internal double[] FreeSegmentsSpace { get; private set; }

        public LinearObjectWrapper(McDbEntity node) : base(node)
        {
            if (!node.IsKindOf(typeof(IPathEntity)))
                throw new ArgumentException("Invalid node type");

            Polyline3d.SegmentDataOfPolyline sophp = (node.ID.GetObject() as IPathEntity).GetEntityPath().Segments;
            FreeSegmentsSpace = new double[sophp.Count];
            for (int i = 0; i < FreeSegmentsSpace.Length; i++)
                FreeSegmentsSpace[i] = sophp[i].GetLength();

        }



        internal override void Move(Vector3d v)
        {
        }
        internal override void update()
        {
            avatar.Update();
        }
    }
}
