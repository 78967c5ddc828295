using Pelvira.Geometry;

namespace Pelvira.Geometry
{
    /// <summary>
    /// Pattern type
    /// </summary>
    public enum PatternType
    {
        /// <summary>
        /// E.g. "*USER1" or "U,0,3.175,0,0.79375,-0.79375"
        /// </summary>
        UserDefined = 0,

        /// <summary>
        /// E.g. "*A0"
        /// </summary>
        PreDefined = 1,

        /// <summary>
        /// E.g. "*NET,100,25.3"
        /// </summary>
        CustomDefined = 2,

        /// <summary>
        /// E.g. "START,2.58.5,0,0.1875,1.25,0.25,-0.25,END,0.0,0.0,0.375,0.25,END,-0.25,-0.25,0.375,1.25,END,-0.5,..."
        /// </summary>
        Pattern = 3,

        /// <summary>
        /// E.g. "*PL-000,SHAPE,0,0.25,2,0.75,1.125,END"
        /// </summary>
        Shape = 4,

        /// <summary>
        /// Transparent has no example string like the other kinds, so it is not one of the pattern
        /// text formats listed above.
        /// </summary>
        Transparent = 5,
    }

    /// <summary>
    /// Fill rule for nested loops. Normal alternates fill by odd parity, Outer fills only the
    /// outermost region, Ignore fills the whole outer boundary regardless of islands.
    /// </summary>
    public enum HatchStyle
    {
        /// <summary>
        /// Hatch using odd parity area.  
        /// </summary>
        Normal        = 0,

        /// <summary>
        /// Hatch just outermost of polygon. 
        /// </summary>
        Outer         = 1,

        /// <summary>
        /// Hatch using entire area of polygon, ignoring islands.
        /// </summary>
        Ignore        = 2
    }

    /// <summary>
    /// Numbering runs from top to bottom, so Center is 1 in both alignment enums. Values are stored
    /// as integers and must stay fixed.
    /// </summary>
    public enum VertTextAlign
    {
        Top    = 0,
        Center = 1,
        Bottom = 2
    }

    public enum HorizTextAlign
    {
        Left   = 0,
        Center = 1,
        Right  = 2
    }
}
