namespace McKM
{
    /// <summary>The type of a component of a 3D joint: its class (KmJoint3dComponentClass) in the high 16 bits.</summary>
    public enum KmJoint3dComponentType
    {
        Column = (int)KmJoint3dComponentClass.FrameProfile | 1,
        Beam = (int)KmJoint3dComponentClass.FrameProfile | 2,
        JointProfile = (int)KmJoint3dComponentClass.JointProfile | 1,
        JointPlate = (int)KmJoint3dComponentClass.JointPlate | 1,
        CutByPlane = (int)KmJoint3dComponentClass.IntegratedCutting | 1,
        CutByPart = (int)KmJoint3dComponentClass.IntegratedCutting | 2,
        CutBySketch = (int)KmJoint3dComponentClass.IntegratedCutting | 3,
    }
}
