using Pelvira;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.Runtime;
using Multicad.Customization;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Multicad.AppServices;


namespace McKM.Facade
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    public class FcGenericObjects
    {
    }
}
