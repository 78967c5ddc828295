using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Collections.Generic;
using Pelvira.Runtime;
using System.Runtime.Serialization;


namespace Pelvira.Geometry
{
  #region Линии

  /// <summary>
  /// класс описывающий тип базовой трехмерной линии
  /// </summary>
  [Serializable]
  public class LineEnt3d : Curve3d, ICloneable
  {
    #region конструкторы

    /// <summary>
    /// This delegates straight to the Curve3d deserialisation constructor, which receives the
    /// entity id.
    /// </summary>
    internal LineEnt3d(SerializationInfo info, StreamingContext context, GeEntityId currId)
      : base( info, context, currId )
    {
    }

    #region Конструктор для сериализатора

    /// <summary>
    /// Защищенный конструктор для сериализатора
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected unsafe LineEnt3d(SerializationInfo info, StreamingContext context)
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
    #endregion


    internal unsafe LineEnt3d(McGeLinearEnt3d* crv, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        //создание - установка ссылки на нативный объект
        if(crv == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = crv;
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

    internal LineEnt3d(bool atDel)
      : base(atDel)
    {
    }
    #endregion
  }

  /// <summary>
  /// класс описывающий трехмерную прямую
  /// </summary>
  [Serializable]
  public partial class Line3d: LineEnt3d, ICloneable
  {
    /// <summary>
    /// Конструктор для сериализатора
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    internal Line3d(SerializationInfo info, StreamingContext context, int num) 
      : base(true) 
    {
    }

    #region конструкторы
#region Конструктор на базе нативного объекта

    /// <summary>
    /// конструктор создающий объект, ассоциированный с нативным объектом, на который
    /// указывает переданный параметр
    /// </summary>
    /// <param name="extPnt">указатель на нативный объект</param>
    /// <param name="atDel">флаг, указывающий необходимость освобождения памяти (по умолчанию - метод предка с таким же названием)</param>
    internal unsafe Line3d( McGeLine3d* extPnt, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        if(extPnt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extPnt;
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
    #endregion

    /// <summary>
    /// Each axis runs from the origin to the unit point, so its parameter span is 0 to 1 and its
    /// length is 1.
    /// </summary>
    static Line3d() 
    {
      //создание статисеских полей
      Point3d endPnt, endPnt2, endPnt3;
      Point3d stPnt, stPnt2, stPnt3;

      stPnt = new Point3d(0,0,0);
      endPnt = new Point3d(1,0,0);
      kXAxis = new Line3d(stPnt, endPnt);

      stPnt2 = new Point3d(0,0,0);
      endPnt2 = new Point3d(0,1,0);
      kYAxis = new Line3d(stPnt2,endPnt2);

      stPnt3 = new Point3d(0,0,0);
      endPnt3 = new Point3d(0,0,1);
      kZAxis = new Line3d(stPnt3,endPnt3);
    }

    #region свойства
    /// <summary>
    /// Постоянная ось X глобальной ПСК
    /// </summary>
    public static Line3d kXAxis;

    /// <summary>
    /// Постоянная ось Y глобальной ПСК
    /// </summary>
    public static Line3d kYAxis;

    /// <summary>
    /// Постоянная ось Z глобальной ПСК
    /// </summary>
    public static Line3d kZAxis;
    #endregion

    #region методы

    /// <summary>
    /// базовый метод сериализации данных
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null) 
        throw new ArgumentNullException("info");

      // An infinite line is stored as a point, a direction and the length over parameters 0 to 1.
      // For example, direction (2,0,0) gives Lenght 2.
      Point3d point = this.PointOnLine;
      info.AddValue("StartPnt", point, typeof(Point3d));

      Vector3d direct = this.Direction;
      info.AddValue("Direction", direct, typeof(Vector3d));

      // The key is spelled "Lenght". Whatever reads it must use the same spelling.
      info.AddValue("Lenght", this.Length(0,1));
    }
    #endregion
  }


  /// <summary>
  /// класс описывающий трехмерный линейный сегмент
  /// </summary>
  [Serializable]
  public class LineSeg3d : LineEnt3d, ICloneable
  {
    #region конструкторы
#region Конструктор на базе нативного объекта

    /// <summary>
    /// конструктор создающий объект, ассоциированный с нативным объектом, на который
    /// указывает переданный параметр
    /// </summary>
    /// <param name="extPnt">указатель на нативный объект</param>
    /// <param name="atDel">флаг, указывающий необходимость освобождения памяти (по умолчанию - метод предка с таким же названием)</param>
    internal unsafe LineSeg3d( McGeLineSeg3d* extPnt, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        if(extPnt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extPnt;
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
    #endregion

    #region методы

    /// <summary>
    /// базовый метод сериализации данных
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null) 
        throw new ArgumentNullException("info");

      // A segment is fully described by its two endpoints. Direction and length follow from them.
      Point3d stPnt = this.StartPoint;
      info.AddValue("StartPnt", stPnt, typeof(Point3d));

      Point3d endPnt = this.EndPoint;
      info.AddValue("EndPnt", endPnt, typeof(Point3d));
    }
    #endregion
  }
  #endregion


  /// <summary>
  /// класс описывающий трехмерную разомкнутую композитную линии
  /// </summary>
  [Serializable]
  public partial class CompositeCurve3d : Curve3d, ICloneable
  {
    #region конструкторы

    internal CompositeCurve3d(SerializationInfo info, StreamingContext context, GeEntityId currID)
      : base( info, context, currID )
    {
    }

    internal CompositeCurve3d(bool atDel)
      : base(atDel)
    {
    }

    internal unsafe CompositeCurve3d( McGeCompositeCurve3d* extPnt, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        if(extPnt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extPnt;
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

    #region методы

    /// <summary>
    /// Базовый метод сериализации данных
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null) 
        throw new ArgumentNullException("info");

      // CountCrv holds the full list size, including null entries. Null entries write no keys, so
      // a reader must allow for gaps in the index.
      int count = this.CurveList.Count;
      info.AddValue("CountCrv", count);

      // The property is read twice, once for the count and once for the list. If it builds a new
      // list each time, both reads must agree on the count.
      List<Curve3d> crv = this.CurveList;

      // A short index overflows past 32767 curves. In practice the loop is limited by the count.
      for( short i = 0; i < count; i++)
      {
        if((object)crv[i] != null)
        {
          // The Type value is written before each curve so that a reader can choose the concrete
          // class for the matching Crv entry.
          info.AddValue("Type" + i, crv[i].Type);
          info.AddValue("Crv" + i, crv[i]);
        }
      }
    }
    #endregion
  }


  /// <summary>
  /// класс описывающий трехмерную дугу окружности
  /// </summary>
  [Serializable]
  public partial class CircArc3d : Curve3d, ICloneable
  {
    #region конструкторы
#region Конструктор на базе нативного объекта

    /// <summary>
    /// конструктор создающий объект, ассоциированный с нативным объектом, на который
    /// указывает переданный параметр
    /// </summary>
    /// <param name="extPnt">указатель на нативный объект</param>
    /// <param name="atDel">флаг, указывающий необходимость освобождения памяти (по умолчанию - метод предка с таким же названием)</param>
    internal unsafe CircArc3d( McGeCircArc3d* extPnt, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        if(extPnt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extPnt;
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
    #endregion

    #region методы

    /// <summary>
    /// базовый метод сериализации данных
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null) 
        throw new ArgumentNullException("info");

      // Centre, normal, reference vector, radius and the start and end angles together are enough
      // to rebuild the arc. The angles are measured from RefVct about NrmVct.
      Point3d center = this.Center;
      info.AddValue("CntPnt", center, typeof(Point3d));

      Vector3d nrmVec = this.Normal;
      info.AddValue("NrmVct", nrmVec, typeof(Vector3d));

      Vector3d refVec = this.RefVector;
      info.AddValue("RefVct", refVec, typeof(Vector3d));

      info.AddValue("Radius", this.Radius);
      info.AddValue("StAngl", this.StartAng);
      info.AddValue("EndAngl", this.EndAng);
    }
    #endregion
  }


  /// <summary>
  /// класс описывающий трехмерную дугу эллипса
  /// </summary>
  [Serializable]
  public partial class EllipArc3d : Curve3d
  {
    #region конструкторы

    internal unsafe EllipArc3d( McGeEllipArc3d* extPnt, bool atDel)
      : base(atDel)
    {
      #region try
      try
      {
        if(extPnt == null)
          throw new NullReferenceException("Исключение в конструкторе объекта типа" + " " + this.GetType().ToString());
        pUmObj = extPnt;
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

    #region методы

    /// <summary>
    /// базовый метод сериализации данных
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null) 
        throw new ArgumentNullException("info");

      // The ellipse is stored as two axis vectors plus two radii, so the radii are saved
      // separately from the axis directions.
      Point3d center = this.Center;
      info.AddValue("CntPnt", center, typeof(Point3d));

      Vector3d majVec = this.MajorAxis;
      info.AddValue("MajAx", majVec, typeof(Vector3d));

      Vector3d minVec = this.MinorAxis;
      info.AddValue("MinAx", minVec, typeof(Vector3d));

      info.AddValue("MajRad", this.MajorRadius);
      info.AddValue("MinRad", this.MinorRadius);
      info.AddValue("Angl1", this.StartAng);
      info.AddValue("Angl2", this.EndAng);
    }
    #endregion
  }
}
