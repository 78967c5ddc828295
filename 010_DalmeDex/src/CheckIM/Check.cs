namespace DalmeDex.CheckIM
{
    /// <summary>
    /// Class for check name visualisation
    /// </summary>
    public class Check
    {
        /// <summary>
        /// IsEnabled property
        /// </summary>
        public bool isEnabled
        {
            get { return m_isEnabled; }
            // The equality check only skips a redundant store; no change notification is raised
            // either way.
            set
            {
                if (m_isEnabled != value)
                {
                    m_isEnabled = value;
                }
            }
        }
        private bool m_isEnabled;

        /// <summary>
        /// Check name
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        /// <summary>
        /// The name is set once in the constructor and has no setter.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Check result
        /// </summary>
        public string Value
        {
            get { return m_value; }
            // The extra null test changes nothing, since the != test already covers it; a null
            // value may be stored.
            set { if (m_value == null || m_value != value) { m_value = value; } }
        }
        private string m_value;

        /// <summary>
        /// Constructor
        /// <param name="name">Check name</param>
        /// </summary>
        public Check(string name)
        {
            m_name = name;
        }
    }
}
