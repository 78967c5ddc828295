using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The object container of an element (a template, a marker): the object it holds.
  public partial class ObjectContainerManager
  {
    /// <summary>
    /// A copy of the object that the element holds, put into the engine's container (in no drawing
    /// until it is added to one); null when the element holds none or it cannot be copied.
    /// </summary>
    public static McObject GetObject(Element element)
    {
      McEntity template = element == null ? null : element.Native.Object as McEntity;
      McEntity entity = template == null ? null : Module1.CopyEntity(template);
      if (entity == null || !McObjectManager.Add2Container(entity.DbEntity))
        return null;
      return entity;
    }
  }
}
