/*
 * Holds one washer row and chooses which stored diameter is used for matching.
 */
using Pelvira;

public struct KmDbWasher: IKmDbBoltedConnectionComponent
{
    public int m_id;

    public double m_rDiameter;
    public double m_rThreadDiameter;
    public double m_rOuterDiameter;
    public double m_rHeight;
    public double m_rMass;

    public string m_sClassAC;

    public double GetActualDiameter()
    {
        // Thread diameter wins; when it is zero and m_rDiameter is 17, the result is 17.
        if (!Util.FEQ(m_rThreadDiameter, 0))
            return m_rThreadDiameter;
        if (!Util.FEQ(m_rDiameter, 0))
            return m_rDiameter;

        return 0;
    }
}
