// Stand-in for the host's default options of level marks, which the architecture's level names
// read through McParamManager: a parameter that was never set reads as the host's default for it.
// Compiled into the core.
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public static partial class Database
	{
		/// <summary>
		/// The host's defaults by parameter id: the digits of a level mark (12230), its decimal
		/// separator (12231) and whether a level above zero carries its plus sign (12234).
		/// </summary>
		public static readonly Dictionary<int, object> ParameterDefaults = new Dictionary<int, object>
		{
			{ 12230, 3 },
			{ 12231, "," },
			{ 12234, true },
		};
	}
}
