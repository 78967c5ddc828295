namespace McKM
{
    /// <summary>
    /// The class of a component of a 3D joint, in the high 16 bits of its KmJoint3dComponentType:
    /// the frame's profiles, the joint's own profiles and plates, the cuttings; and the classes of
    /// the components of joint templates (profiles, plates, cuttings).
    /// </summary>
    public enum KmJoint3dComponentClass
    {
        Unknown = 0,
        FrameProfile = 0x10000,
        JointProfile = 0x20000,
        JointPlate = 0x30000,
        IntegratedCutting = 0x40000,
        KmObject = 0x50000,
        Plate = 0x60000,
        Cutting = 0x70000,
    }
}
