/*
 * Declares a public facade class that has no members.
 */
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;


namespace McKM.Facade
{
    public class FcGenericObjects
    {
    }
}
