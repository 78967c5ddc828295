/*
 * Orders strings by the numeric values of their UTF-16 characters, ignoring culture, through an
 * explicit IComparer<string> implementation.
 */
namespace Pelvira.Dimensions
{
	using System.Collections.Generic;

	//Summary: Compares strings ordinally.
	internal class StringComparer : IComparer<string>
	{
		public StringComparer()
		{
		}

		int IComparer<string>.Compare(string x, string y)
		{
			return string.CompareOrdinal(x, y);
		}
	}
}
