/*
 * Wraps a smart grip over an McObject and hands out the external grip data pointer it keeps.
 */
using Pelvira.CustomObjectBase;

internal class McExtGripWrapper : McSmartGrip<Pelvira.McObject>
{
    protected unsafe McGripData* m_pExtGripData;

    public unsafe McGripData* externalGripData()
    {
        return m_pExtGripData;
    }
}
