namespace McKM
{
    /// <summary>Where reinforcement is aligned on its contour or line.</summary>
    public enum RfAlignmentMode
    {
        ByNone,
        LeftBottom,
        LeftMiddle,
        LeftTop,
        RightBottom,
        RightMiddle,
        RightTop,
        BottomLeft,
        BottomMiddle,
        TopMiddle,
        Middle,
        Center,
        Down,
    }

    /// <summary>The point of an alignment on the square from (-1, -1) to (1, 1) about the object's centre (the centre for the modes that name no side).</summary>
    public static class RfAlignmentModeExtensions
    {
        public static Pelvira.Geometry.Point3d GetAligmentPoint(this RfAlignmentMode mode)
        {
            switch (mode)
            {
                case RfAlignmentMode.LeftBottom:
                case RfAlignmentMode.BottomLeft: return new Pelvira.Geometry.Point3d(-1, -1, 0);
                case RfAlignmentMode.LeftMiddle: return new Pelvira.Geometry.Point3d(-1, 0, 0);
                case RfAlignmentMode.LeftTop: return new Pelvira.Geometry.Point3d(-1, 1, 0);
                case RfAlignmentMode.RightBottom: return new Pelvira.Geometry.Point3d(1, -1, 0);
                case RfAlignmentMode.RightMiddle: return new Pelvira.Geometry.Point3d(1, 0, 0);
                case RfAlignmentMode.RightTop: return new Pelvira.Geometry.Point3d(1, 1, 0);
                case RfAlignmentMode.BottomMiddle: return new Pelvira.Geometry.Point3d(0, -1, 0);
                case RfAlignmentMode.TopMiddle: return new Pelvira.Geometry.Point3d(0, 1, 0);
                default: return Pelvira.Geometry.Point3d.Origin;
            }
        }
    }
}
