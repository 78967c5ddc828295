/*
 * The filter choices take the values 0, 1 and 2 in declaration order, so reordering them changes
 * their numbers.
 */
using Pelvira.Geometry;
using Pelvira.Runtime;
using System.Security;
using System.Security.Permissions;

namespace Pelvira.DatabaseServices
{
    public enum ChildrenSysFilterType
    {
        ChildrenSysFilter_All,
        ChildrenSysFilter_ChildSolids,
        ChildrenSysFilter_AlienSolidData
    }
}
