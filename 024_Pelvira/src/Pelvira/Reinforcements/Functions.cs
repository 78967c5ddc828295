/*
 * Functions has only an empty public constructor and no other members, so creating one has no
 * effect.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Geometry;
using Multicad.McAdInteropServices;
using Pelvira.Runtime;

namespace Pelvira.Reinforcements
{
    public class Functions
    {
        public Functions()
        {
        }
    }
}
