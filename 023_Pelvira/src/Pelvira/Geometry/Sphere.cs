/*
 * Wraps a native sphere held as a raw pointer in m_pUmObj, passing stream reads and writes, the
 * radius and the containment queries on to native functions. The internal constructor creates
 * instances, and the implicit conversion lets one Sphere's pointer be passed as another's
 * argument.
 */
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Geometry{
  [Serializable()]
  public class Sphere : GeEntity3d, ICloneable, IMcStreamSerializable{
    /// <summary>
    /// A null pointer throws while exit is still false, so the finally block disposes the partly
    /// built object before the exception propagates.
    /// </summary>
    unsafe internal Sphere (mcsSphere *inSph, GeEntityDelFlag needDelete):base(needDelete) {
        bool exit = false;
        try {
            if(inSph==null)
                throw new NullReferenceException("Исключение в конструкторе объекта типа "+this.GetType().ToString());
            this.m_pUmObj = inSph;
            exit = true;
        } finally {
            if( exit == false )
                this.Dispose(true);
        }
    }
    unsafe public virtual hresult write(McStream stream ){
       return umcsSphere1375668666Write((mcsSphere*)this.m_pUmObj, stream.m_pS);
    }
    unsafe public virtual hresult read(McStream stream ){
       return umcsSphere666578994Read((mcsSphere*)this.m_pUmObj, stream.m_pS);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public virtual bool SupportMcStreamSerialization() {
       return true;
    }
  /// <summary>
  /// A null Sphere converts to a null native pointer instead of throwing.
  /// </summary>
  unsafe internal static implicit operator mcsSphere *(Sphere inObj){ 
          if( inObj == null ) 
             return (mcsSphere *)IntPtr.Zero;
          return (mcsSphere *)inObj.m_pUmObj; 
       } 

    unsafe public double Radius{
      get{ return (double)umcsSphere768620273Rad((mcsSphere*)m_pUmObj); }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool IsArgInside(Sphere inSph) {
       // Casting to object makes this a plain reference test, and a null argument gives false
       // without any native call.
       if( (object)inSph == null )
          return false;
       mcsSphere * sp = inSph;
       return (bool)umcsSphere1351606955In((mcsSphere*)m_pUmObj, sp);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool IsArgOutside(Sphere inSph) {
       if( (object)inSph == null )
          return false;
       mcsSphere * sp = inSph;
       return (bool)umcsSphere2105093900Out((mcsSphere*)m_pUmObj, sp);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    override unsafe public bool IsKindOf(GeEntityId entType) {
      // Gives true for its own kind and for the 3D entity base kind, and false for every other
      // kind.
      switch( entType ) {
        case GeEntityId.geMcsSphere:
        case GeEntityId.geEntity3d:
          return true; }
      return false;
    }
    override unsafe public GeEntityId Type{
      get{ return GeEntityId.geMcsSphere; }
    }
  }
}
