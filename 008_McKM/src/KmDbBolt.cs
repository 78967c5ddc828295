/// <summary>
/// Holds one bolt row's dimensions, mass and id; its thread diameter is the value used when bolts
/// are matched by diameter.
/// </summary>
public struct KmDbBolt: IKmDbBoltedConnectionComponent
{
    public int m_id;

    public double m_rHeadHeight;
    public double m_rThreadDiameter;
    public double m_rHeadSize;
    public double m_rDetailLength;
    public double m_rThreadLength;
    public double m_rHeadChamfer;
    public double m_rScrewChamfer;
    public double m_rThreadPitchC;

    public double m_rMass;

    public double GetActualDiameter()
    {
        return m_rThreadDiameter;
    }
}
