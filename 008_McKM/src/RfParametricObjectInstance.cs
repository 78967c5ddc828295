/*
 * Wraps a parametric object for the generic instance interface. The host group comes from the meta
 * object bound to the entity's project node. The view is whatever SetTmpView last stored, and view
 * changes are always refused.
 */
using Pelvira.DatabaseServices;
using Pelvira.Objects;

namespace McKM
{
  public class RfParametricObjectInstance :
    IRfGenericObjInst
  {
    private McParametricObject m_hostObject;
    public KmGroup HostGroup
    {
      get
      {
        var mo = GetRfMetaObj();
        if (mo is null)
          return null;
        return mo.HostGroup;
      }
    }

    public KmViewInstance HostViewInst { get => m_tmpView; }
    public RfParametricObjectInstance(McParametricObject obj)
    {
      m_hostObject = obj;
    }
    public bool ChangeView(KmViewInstance viewInst)
    {
      return false;
    }
    public McDbEntity GetDbEntity()
    {
      return m_hostObject.DbEntity;
    }
    public RfMetaObject GetRfMetaObj()
    {
      // The "as" cast yields null when the bound meta object is of another kind, so HostGroup also
      // returns null in that case.
      return RfMetaObject.GetBoundMetaObject(m_hostObject.DbEntity.ProjectNode) as RfMetaParametric;
    }

    KmViewInstance m_tmpView;
    public void SetTmpView(KmViewInstance newKvi)
    {
      m_tmpView = newKvi;
    }
    public bool GetUseInSpecification()
    {
      if (null == m_hostObject)
        return false;
      return m_hostObject.RfGetUseInSpecification();
    }
    public bool SetUseInSpecification(bool bValue)
    {
      if (null == m_hostObject)
        return false;
      return m_hostObject.RfSetUseInSpecification(bValue);
    }
  }
}
