namespace Pelvira.Geometry
{
    /// <summary>
    /// Members of TextGeom that its callers use and that no copy holds: the box of the text as
    /// laid out now, and whether the text turns to face the camera.
    /// </summary>
    public partial class TextGeom
    {
        public unsafe bool AlignedToCamera
        {
            get
            {
                bool result = Module1.TextAlignedToCamera((mcsText*)m_pUmObj);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Module1.SetTextAlignedToCamera((mcsText*)m_pUmObj, value);
                System.GC.KeepAlive(this);
            }
        }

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
