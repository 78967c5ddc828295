namespace Pelvira.Geometry
{
    /// <summary>
    /// A member of TextGeom that its callers use and that no copy holds: the box of the text as
    /// laid out now.
    /// </summary>
    public partial class TextGeom
    {
        public BoundBlock BoundBlock
        {
            get
            {
                BoundBlock bounds;
                Prepare(out bounds);
                return bounds;
            }
        }
    }
}
