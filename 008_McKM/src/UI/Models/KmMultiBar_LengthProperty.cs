/*
 * Gives the shared "Length" value of several objects, returning an empty string instead of a
 * double zero so that the length shows blank.
 */
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI.Models
{
    public class KmMultiBar_LengthProperty : KmMultiObjectsProperty
    {
        public KmMultiBar_LengthProperty(IMcDynamicProperties[] objects)
            : base(objects, "Length")
        {
        }

        public override object GetValue()
        {
            object o = base.GetValue();
            if (o is double && ((double)o) == 0)
                return string.Empty;

            return o;
        }
    }
}
