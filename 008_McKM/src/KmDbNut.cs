/// <summary>
/// Holds one nut row's dimensions, mass and id, matched against other components through its thread
/// diameter.
/// </summary>
public struct KmDbNut: IKmDbBoltedConnectionComponent
{
    public int m_id;

    public double m_rThreadDiameter;
    public double m_rSize;
    public double m_rThreadPitchC;
    public double m_rHeight;
    public double m_rChamferSize;
    public double m_rMass;

    public double GetActualDiameter()
    {
        return m_rThreadDiameter;
    }
}
