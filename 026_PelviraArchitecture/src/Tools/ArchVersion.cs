namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Version object that provides Major/Minor version.
    /// </summary>
    internal struct ArchVersion
    {
        #region member variables

        /// <summary>
        /// The _major.
        /// </summary>
        private readonly int _major;

        /// <summary>
        /// The _minor.
        /// </summary>
        private readonly int _minor;

        #endregion

        #region constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchVersion" /> struct.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        public ArchVersion(int major, int minor)
        {
            this._major = major;
            this._minor = minor;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the major.
        /// </summary>
        /// <value>The major.</value>
        public int Major
        {
            get
            {
                return this._major;
            }
        }

        /// <summary>
        /// Gets the minor.
        /// </summary>
        /// <value>The minor.</value>
        public int Minor
        {
            get
            {
                return this._minor;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Implements the &lt; operator.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator <(ArchVersion left, ArchVersion right)
        {
            // Major decides first; minor breaks ties only when major is equal, so 2.0 < 2.1 and
            // 1.9 < 2.0.
            if (left.Major < right.Major)
            {
                return true;
            }
            return left.Major == right.Major && left.Minor < right.Minor;
        }

        /// <summary>
        /// Implements the &gt; operator.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator >(ArchVersion left, ArchVersion right)
        {
            // Mirrors operator <, so for equal versions both operators return false.
            if (left.Major > right.Major)
            {
                return true;
            }
            return left.Major == right.Major && left.Minor > right.Minor;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The version as "major.minor".</returns>
        public override string ToString()
        {
            // Minor is not padded, so 1.5 and 1.10 give "1.5" and "1.10".
            return string.Format("{0}.{1}", this._major, this._minor);
        }

        #endregion
    }
}
