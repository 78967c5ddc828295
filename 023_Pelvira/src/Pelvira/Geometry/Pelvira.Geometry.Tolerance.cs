/*
 * Holds point and vector equality tolerances as a value type, filled from arguments or read from a
 * native tolerance object. It writes them to and reads them from an McSerializationInfo under a
 * major/minor version scheme.
 */
namespace Pelvira.Geometry
{
  using System;
  using Pelvira;

  [Serializable]
  public partial struct Tolerance : IMcSerializable
  {
    internal double m_equalPoint;
    internal double m_equalVector;
    private static int _MajorVersion;
    private static int _MinorVersion;

    static Tolerance()
    {
      _MinorVersion = 1;
      _MajorVersion = 1;
    }

    public Tolerance(double equalPoint, double equalVector)
    {
      this.m_equalPoint = equalPoint;
      this.m_equalVector = equalVector;
    }

    internal unsafe Tolerance(McGeTol* unmanagedPointer)
    {
      this.m_equalVector = NativeMethods.mcgeTol_EqualVector(unmanagedPointer);
      this.m_equalPoint = NativeMethods.mcgeTol_EqualPoint(unmanagedPointer);
    }

    /// <summary>
    /// A null pointer gives both tolerances 0.0 instead of making a native call.
    /// </summary>
    internal unsafe Tolerance(IntPtr unmanagedPointer)
    {
      McGeTol* pTol = (McGeTol*) unmanagedPointer.ToPointer();
      if (pTol != null)
      {
        this.m_equalPoint = NativeMethods.mcgeTol_EqualPoint(pTol);
        this.m_equalVector = NativeMethods.mcgeTol_EqualVector(pTol);
      }
      else
      {
        this.m_equalPoint = 0.0;
        this.m_equalVector = 0.0;
      }
    }

    public hresult OnMcSerialization(McSerializationInfo info)
    {
      if (null == info)
      {
        return hresult.e_InvalidArg;
      }
      // Writes the literal version 1.1, not the static version fields.
      info.Add("Major", 1);
      info.Add("Minor", 1);
      info.Add("Point", this.m_equalPoint);
      info.Add("Vector", this.m_equalVector);
      return hresult.s_Ok;
    }

    public hresult OnMcDeserialization(McSerializationInfo info)
    {
      int majorVersion = -1;
      int minorVersion = -1;
      if (null == info)
      {
        return hresult.e_InvalidArg;
      }
      info.GetValue("Major", out majorVersion);
      info.GetValue("Minor", out minorVersion);
      // A major version above 1 asks for a proxy, major 1 reads both values, and anything else,
      // such as 0, fails. The minor version is read but plays no part in choosing the case.
      if (majorVersion > 1)
      {
        return hresult.e_MakeMeProxy;
      }
      if (1 == majorVersion)
      {
        // Because Tolerance is a struct, these writes change the instance the call runs on.
        // Through a boxed IMcSerializable reference, only the box changes.
        info.GetValue("Point", out this.m_equalPoint);
        info.GetValue("Vector", out this.m_equalVector);
        return hresult.s_Ok;
      }
      return hresult.e_Fail;
    }

    public double EqualPoint
    {
      get
      {
        return this.m_equalPoint;
      }
    }

    public double EqualVector
    {
      get
      {
        return this.m_equalVector;
      }
    }
  }
}
