/*
 * Declares a public facade utility class that has no members.
 */
using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;

using McKM.Facade;

using Pelvira.Symbols.Tables;
using Pelvira.Geometry;

namespace McKM.Facade
{
    public class FcUtils
    {
    }
}
