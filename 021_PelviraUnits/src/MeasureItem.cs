/*
 * Holds one unit entry: a match string, a Name id and a multiplier, plus three flags. The
 * three-argument constructor leaves forControls true and forHeaders and isDefaultMatchString
 * false, and it stores a null match string as given. The empty constructor keeps MatchString as ""
 * and Multiplier as 1.0, and it leaves m_id unassigned. The fields are protected and exposed only
 * through getters, so after construction only this class or a subclass can change them.
 */
using Pelvira.Units;


namespace Pelvira.Units
{
    class MeasureItem
    {
        protected Name m_id;
        protected bool m_bForHeaders;
        protected bool m_bDefaultMatchString;
        protected string m_matchString = "";
        protected double m_multiplier = 1.0;

        protected bool m_bForControls = true;

        public MeasureItem(string sMatchString, Name aID, double fMultiplier)
        {
            m_matchString = sMatchString;
            m_id = aID;
            m_multiplier = fMultiplier;
        }

        public MeasureItem(
            string matchString, Name id, double multiplier, bool forControls, bool forHeaders, bool defaultMatchString) 
        {
            m_matchString = matchString;
            m_id = id;
            m_multiplier = multiplier;
            m_bForControls = forControls;
            m_bForHeaders = forHeaders;
            m_bDefaultMatchString = defaultMatchString;
        }

        public MeasureItem(){}

        public string MatchString
        {
            get { return m_matchString; }
        }
        public double Multiplier
        {
            get { return m_multiplier; }
        }
        public Name ID
        {
            get { return m_id; }
        }

        public bool forControls
        {
            get { return m_bForControls; }
        }

        public bool forHeaders
        {
            get { return m_bForHeaders; }
        }

        public bool isDefaultMatchString
        {
            get { return m_bDefaultMatchString; }
        }
    }
}
