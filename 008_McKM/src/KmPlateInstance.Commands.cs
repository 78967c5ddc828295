namespace McKM
{
    public partial class KmPlateInstance
    {
        /// <summary>
        /// The drawing modes of a curved plate's outline, as OnCommand keeps them in m_commandID
        /// (the keywords of UpdateJigCommand): the next segment is a line to the point, an arc
        /// tangent to the last segment, or an arc through three points.
        /// </summary>
        private enum CrvPlateCommands
        {
            kMouseMove = 1,
            kOneMorePoint = 2,
            kThreePointArc = 10
        }

        /// <summary>
        /// The steps of a plate made from a closed primitive: its outline on the primitive, along
        /// its inner or outer edge (the keywords of OnCommand), then the choice of the break point.
        /// </summary>
        private enum CommandTypes
        {
            kOnBase = 4,
            kOnIntenalSide = 5,
            kOnExternalSide = 6,
            kSplitPlate = 7
        }

        /// <summary>The answers to whether the source object of the plate is erased.</summary>
        private enum SourceObjectCommands
        {
            Yes = 1,
            No = 2
        }
    }
}
