using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Units;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Objects;

namespace McKM.Tests
{
  /// <summary>
  /// Параметрическая обертка.
  /// </summary>
  [CustomEntity("{AAAABBEE-0000-1111-2222-2F74609F0868}",
  /*имя класса в БД*/"TClassParametricWrap",
  /*отображаемое имя*/"TClassParametricWrap")]
  public class TClassParametricWrap : McCustomBase, IMcStreamSerializable
  {
    public static Guid TypeID { get { return GetTypeID(typeof(TClassParametricWrap)); } }

    #region Конструкторы
    /// <summary>
    /// Конструктор 1
    /// </summary>
    public TClassParametricWrap()
    {
      onCreate(CreateObjectFlags.None);
    }

    /// <summary>
    /// Конструктор 2
    /// </summary>
    public TClassParametricWrap(CreateObjectFlags flags)
    {
      onCreate(flags);
    }

    private void onCreate(CreateObjectFlags flags)
    {
    }
    #endregion

    #region Параметры obj
    //Объект, который оборачиваем
    private McObjectId m_idRefObj = McObjectId.Null;
    //Матрица преобразования
    private Matrix3d m_tfm = Matrix3d.Identity;
    #endregion

    #region Методы
    /// <summary>
    /// Получить ID ссылочного объекта
    /// </summary>
    public McObjectId GetRefObjID()
    { return m_idRefObj; }

    /// <summary>
    /// Установить ссылочный объект
    /// </summary>
    public bool SetRefObj(McParametricObject po)
    {
      // A parametric object that belongs to no document is rejected and the current reference is
      // left unchanged.
      if (po == null || po.DbEntity.DocumentID.IsNull)
        return false;

      // Mark the entity as modified before changing the reference.
      TryModify();
      m_idRefObj = po.ID;
      return true;
    }
    #endregion

    #region Работа с геометрией
    /// <summary>
    /// Переопределяем отрисовку
    /// </summary>
    /// <param name="dc"></param>
    public override void OnDraw(GeometryBuilder dc)
    {
      dc.Clear();

      ObjGeomRef refObj;
      //если еще не записан в БД
      if (ID.IsNull)
      {
        //берем клон - чтобы не показывалась выделенная группа
        var objClone = m_idRefObj.GetObjectOfType<McParametricObject>();
        // Draw a detached clone, not the referenced object itself, so the referenced object's
        // selection highlight is not shown while this wrapper is not yet in the database.
        objClone = objClone.DbEntity.Clone(false).Cast<McParametricObject>();
        refObj = new ObjGeomRef(objClone, m_tfm);
      }
      else
      {
        refObj = new ObjGeomRef(m_idRefObj, m_tfm);
      }
      dc.DrawGeometry(new EntityGeometry(refObj));
    }

    /// <summary>
    /// Переопределяем пересчет данных объекта
    /// </summary>
    public override hresult OnUpdate()
    {
      return hresult.s_Ok;
    }
    #endregion

    #region Чтение/запись в поток
    /// <summary>
    /// true, если поддерживается чтение/запись в McStream
    /// </summary>
    public override bool SupportMcStreamSerialization()
    {
      return true;
    }

    /// <summary>
    /// Запись в поток
    /// </summary>
    public override hresult write(McStream s)
    {
      s.WriteVersionBlockStart(1, 0);
      // Write order is version block, id, matrix; read must consume the same fields in the same
      // order.
      s.PutId(m_idRefObj, (McObjectId.TypeModifier)8);
      s.PutMatrix(m_tfm);
      s.WriteVersionBlockEnd();
      return hresult.s_Ok;
    }

    /// <summary>
    /// Чтение из потока
    /// </summary>
    public override hresult read(McStream s)
    {
      if (!s.ReadVersionBlockStart(out short mainVer, out short _))
        return hresult.e_Fail;
      //проверяем номер версии блока
      if (mainVer != 1)
        return hresult.e_Fail; //ошибка номера версии
                                          //читаем данные
      s.GetId(ref m_idRefObj);
      s.GetMatrix(ref m_tfm);

      s.ReadVersionBlockEnd();
      return hresult.s_Ok;
    }
    #endregion

    #region Преобразования
    /// <summary>
    /// Переопределяем преобразование
    /// </summary>
    /// <param name="tfm"></param>
    public override void OnTransform(Matrix3d tfm)
    {
      TryModify((uint)McDbObject.ObjChangesType.Geom);
      // Pre-multiplying applies the incoming transform after the stored one, so successive edits
      // accumulate in world space.
      m_tfm = m_tfm.PreMultiplyBy(tfm);
    }
    #endregion

    #region ручки, захваты
    /// <summary>
    /// Захваты для точек
    /// </summary>
    public override List<Point3d> OnGetGripPoints()
    {
      var res = new List<Point3d>();

      // The single grip is the image of the origin under the stored matrix, so it always marks
      // where the wrapped geometry's origin is drawn.
      var gripPt = Point3d.Origin.TransformBy(m_tfm);
      res.Add(gripPt);
      return res;
    }

    /// <summary>
    /// Переопределяем перемещение захвата
    /// </summary>
    public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool isStretch)
    {
      TryModify();

      var moveTfm = Matrix3d.Displacement(offset);
      // Every grip move, whatever the indexes or stretch flag, becomes a pure displacement of the
      // whole wrapper, since it has only one grip.
      m_tfm = m_tfm.PreMultiplyBy(moveTfm);
      // Request a redraw so the moved geometry appears immediately.
      DbEntity.Update();
    }
    #endregion
  }//TClassParametricWrap
}//McKM.Tests
