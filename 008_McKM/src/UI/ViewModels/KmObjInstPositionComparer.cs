/*
 * Orders position entries exactly as KmPositionComparer does and adds no rules of its own.
 */
namespace McKM.UI.ViewModels
{
    public class KmObjInstPositionComparer : KmPositionComparer
    {
        public override int Compare(object x, object y)
        {
            return base.Compare(x, y);
        }
    }
}
