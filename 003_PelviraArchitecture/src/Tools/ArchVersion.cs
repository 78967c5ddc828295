/*
 * Holds a two-part major.minor version and orders versions by major number first, then by minor,
 * so 2.9 < 3.0 and 3.1 < 3.2; ToString prints one as "3.1".
 */
namespace Pelvira.Architecture.Tools
{
	internal struct ArchVersion
	{
		public ArchVersion(int major, int minor)
		{
			_major = major;
			_minor = minor;
		}

		private int _major;
		public int Major => _major;

		private int _minor;
		public int Minor => _minor;

		/// <summary>
		/// Both operators are strict, so two equal versions give false for &lt; and for &gt;.
		/// </summary>
		public static bool operator <(ArchVersion left, ArchVersion right)
		{
			if (left.Major < right.Major) return true;
			if (left.Major == right.Major && left.Minor < right.Minor) return true;
			return false;
		}

		public static bool operator >(ArchVersion left, ArchVersion right)
		{
			if (left.Major > right.Major) return true;
			if (left.Major == right.Major && left.Minor > right.Minor) return true;
			return false;
		}

		public override string ToString()
		{
			return $"{_major}.{_minor}";
		}
	}
}
