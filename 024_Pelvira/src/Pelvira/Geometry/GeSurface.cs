using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Pelvira.Runtime;
using System.Runtime.Serialization;
using System.Security;

namespace Pelvira.Geometry
{
  #region Поверхности

  /// <summary>
  /// Базовый класс для поверхностей
  /// </summary>
  [Serializable]
  public class SurfaceEnt3d : GeEntity3d, ICloneable
  {
    /// <summary>
    /// The deserialisation constructor only sets a null native pointer. Any later use relies on the
    /// native object being set afterwards.
    /// </summary>
    internal unsafe SurfaceEnt3d(SerializationInfo info, StreamingContext context) 
      : base(false) 
    {
      #region try
      try
      {
        //создание - установка нулевой ссылки на нативный объект
        pUmObj = null;
        
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        // If construction fails, the partly built object is disposed before the exception is
        // rethrown, so the base does not leave a finaliser pending on a bad object.
        Dispose(true);
        throw;
      }
#endregion
    }

    #region конструкторы

    /// <summary>
    /// atDel goes to the base class and marks whether this wrapper owns the native surface.
    /// </summary>
    internal unsafe SurfaceEnt3d(McGeSurface* extSrf, bool atDel) 
      : base(atDel) 
    {
      #region try
      try
      {
        //создание - установка ссылки на нативную поверхность
        if(extSrf == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extSrf;
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        Dispose(true);
        throw;
      }
#endregion

    }

    /// <summary>
    /// This lets subclasses set pUmObj themselves after the base has been set up.
    /// </summary>
    internal SurfaceEnt3d(bool atDel)
      : base(atDel) 
    {
    }
    #endregion
  }

  #region Планарная поверхность

  /// <summary>
  /// класс описывающий поверхности с произвольной формой
  /// </summary>
  [Serializable]
  public class PlaneEnt3d : SurfaceEnt3d, ICloneable
  {
    /// <summary>
    /// Защищенный конструктор для сериализатора
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected unsafe PlaneEnt3d(SerializationInfo info, StreamingContext context) 
      : base(false) 
    {
      #region try
      try
      {
        //создание - установка нулевой ссылки на нативный объект
        pUmObj = null;
        
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        Dispose(true);
        throw;
      }
#endregion
    }

    #region конструкторы

    /// <summary>
    /// The base constructor gets no pointer, so the native planar entity is stored here. The same
    /// pattern repeats in every derived wrapper.
    /// </summary>
    internal unsafe PlaneEnt3d( McGePlanarEnt* pExt, bool atDel) 
      : base(atDel) 
    {
      #region try
      try
      {
        //создание - установка ссылки на нативную поверхность
        if(pExt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = pExt;
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        Dispose(true);
        throw;
      }
#endregion

    }

    internal PlaneEnt3d(bool atDel)
      : base(atDel) 
    {
    }
    #endregion
  }
  #endregion


  /// <summary>
  /// Класс, описывающий двумерную плоскость
  /// </summary>
  [Serializable]
  public partial class Plane3d: PlaneEnt3d, ICloneable
  {
    /// <summary>
    /// Координатная плоскость X-Y.
    /// </summary>
    public static Plane3d XYPlane;

    /// <summary>
    /// Координатная плоскость Y-Z.
    /// </summary>
    public static Plane3d YZPlane;

    /// <summary>
    /// Координатная плоскость Z-X.
    /// </summary>
    public static Plane3d ZXPlane;

    #region Конструкторы

    /// <summary>
    /// Конструирует объект Geometry.Plane3d соответствующий указанному нативному объекту
    /// </summary>
    /// <param name="pExt">указатель на нативный объект</param>
    /// <param name="atDel">признак необходимости освобождения памяти</param>
    internal unsafe Plane3d( McGePlane* pExt, bool atDel) 
      : base(atDel) 
    {
      #region try
      try
      {
        //создание - установка ссылки на нативную поверхность
        if(pExt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = pExt;
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        Dispose(true);
        throw;
      }
#endregion
    }

    /// <summary>
    /// The three planes are built once, when Plane3d is first used. They are shared static
    /// instances, so a change made through one is seen by every caller.
    /// </summary>
    static Plane3d () 
    {
      Point3d p = new Point3d(0.0,0.0,0.0);
      Vector3d v = new Vector3d(0.0,1.0,0.0);
      Vector3d u = new Vector3d(1.0,0.0,0.0);
      // The plane is built from an origin and two vectors. X then Y gives the XY plane, with
      // (0,0,1) as the right-handed normal.
      XYPlane = new Plane3d(p,u,v);

      p = new Point3d(0.0,0.0,0.0);
      v = new Vector3d(0.0,0.0,1.0);
      u = new Vector3d(0.0,1.0,0.0);
      // Y then Z gives the YZ plane, with (1,0,0) as the right-handed normal.
      YZPlane = new Plane3d(p,u,v);

      p = new Point3d(0.0,0.0,0.0);
      v = new Vector3d(1.0,0.0,0.0);
      u = new Vector3d(0.0,0.0,1.0);
      // Z then X (not X then Z) keeps the normal as (0,1,0) in a right-handed system.
      ZXPlane = new Plane3d(p,u,v);
    }
    #endregion
  }

  /// <summary>
  /// Класс, описывающий Non Uniform Rational B-Spline поверхность (НЕ "родную" NURB поверхность для мультикада)
  /// </summary>
  [Serializable]
  public class NurbSurface: SurfaceEnt3d
  {
    #region Конструкторы

    /// <summary>
    /// Конструирует объект Geometry.NurbSurface соответствующий указанному нативному объекту
    /// </summary>
    /// <param name="pExt">указатель на нативный объект</param>
    /// <param name="atDel">признак необходимости освобождения памяти</param>
    internal unsafe NurbSurface( McGeNurbSurface* pExt, bool atDel) 
      : base(atDel) 
    {
      #region try
      try
      {
        //создание - установка ссылки на нативную поверхность
        if(pExt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = pExt;
      }
#endregion
      //Обработка исключений
#region catch
      catch
      {
        Dispose(true);
        throw;
      }
#endregion
    }

    #endregion
  }
  #endregion
}
