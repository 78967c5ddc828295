// Stand-in for the host's dialog that makes a joint (a set of fasteners: a bolt or stud with its
// nuts and washers, chosen from the library for the thicknesses it joins) behind
// McParametricObject.CreateJointInteractive. The console host shows no dialogs, so no joint is
// made. Compiled into the core.
namespace Pelvira.Objects
{
	public partial class McParametricObject
	{
		/// <summary>The joint the user makes for the thicknesses of the joined parts, or null when none is made (the console host has no such dialog).</summary>
		public static McParametricObject CreateJointInteractive(double[] thicknesses, int componentCount = 2, bool bInDocument = true)
		{
			return null;
		}
	}
}
