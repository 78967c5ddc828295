namespace McKM
{
    /// <summary>An element of a reinforcement product as the parts database lists it (RfDbProduct): one row of its table.</summary>
    public class RfDbElementData
    {
        public long m_lngUID;
        public string m_sMark;
        /// <summary>The type of the element.</summary>
        public string m_sType;
        public string m_sPosition;
        /// <summary>The designation shown in specifications.</summary>
        public string m_sDesignation;
        /// <summary>The designation in the specifications of foundations and foundation beams.</summary>
        public string m_sDesignation_RC;
        /// <summary>Bearing structures, parts ...</summary>
        public string m_sCategory;
        /// <summary>The size: a diameter, a channel's web height or a tray's width.</summary>
        public string m_sStandardSize;
        public string m_sLength;
        public string m_sStandard;
        /// <summary>The steel grade.</summary>
        public string m_sMaterial;
        /// <summary>The standard of the steel grade.</summary>
        public string m_sStandardMaterial;
        public double m_rAmount;
        /// <summary>The mass of one element.</summary>
        public double m_rItemMass;
        /// <summary>The mass of all such elements of all such models.</summary>
        public double m_rMass;
    }
}
