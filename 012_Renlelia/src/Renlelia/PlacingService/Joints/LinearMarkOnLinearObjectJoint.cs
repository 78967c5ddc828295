/*
 * Pairs a mark with a host as a joint that always reports itself valid and solvable, never ends
 * the search, and carries weight 2147483646, one below int.MaxValue.
 */
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Renlelia.PlacingService.Wrappers;

namespace Renlelia.PlacingService.Joints
{
    internal sealed class LinearMarkOnLinearObjectJoint  : IJoint
    {
        public int Weight
        {
            get { return 2147483646; }
        }

        public bool IsValid
        {
            get { return true; }
        }

        public bool IsHasSolution
        {
            get { return true; }
        }

        public bool IsEnd
        {
            get { return false; }
        }

        /// <summary>
        /// Mark and Host are set once by the constructor and are never reassigned.
        /// </summary>
        public PObject Mark { get; private set; }
        public PObject Host { get; private set; }



        public LinearMarkOnLinearObjectJoint(PObject mark, PObject entity)
        {
            this.Mark = mark;
            this.Host = entity;
        }
        public void Solve(double power)
        { 
            Point3d markPoint = Mark.BoundBlock.Center;
            PObject h = Host;  
        }
    }
}
