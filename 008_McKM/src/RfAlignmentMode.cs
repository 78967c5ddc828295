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
}
