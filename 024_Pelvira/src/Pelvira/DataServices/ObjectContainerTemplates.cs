using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // Templates of entities kept by the data service: the container of an entity class, an entity
  // saved as a template of its class's container, and a template read back.
  public partial class ObjectContainerManager
  {
    /// <summary>Registers the container of an entity class: its object manager and the folder of its templates.</summary>
    public static void RegisterEntityContainer(Guid entityClassId, Guid managerClassId, string folderPath, string name)
    {
      EntityContainers.ByClass[entityClassId] = new EntityContainer { ManagerClassId = managerClassId, FolderPath = folderPath, Name = name };
    }

    /// <summary>
    /// Saves a copy of the entity as a new template of its class's container, made by the
    /// container's object manager; null when its class has no container.
    /// </summary>
    public static Element SaveAsTemplate(McEntity entity, string templateName)
    {
      EntityContainer container;
      if (entity == null || !EntityContainers.ByClass.TryGetValue(entity.ClassID, out container))
        return null;
      Element element = new Connection().GetRoot(container.FolderPath, true).CreateElement(templateName);
      McDataBaseObjectManagerBase manager = McObject.Create(container.ManagerClassId) as McDataBaseObjectManagerBase;
      if (manager != null)
        manager.CreateTemplate(element, null);
      element.Native.Object = Module1.CopyEntity(entity);
      return element;
    }
  }

  public partial class McDataBaseObjectManagerBase
  {
    /// <summary>A copy of the entity that a template element holds (in no document); null when it holds none.</summary>
    public McDbEntity LoadObject(Element element)
    {
      McEntity template = element == null ? null : element.Native.Object as McEntity;
      McEntity copy = template == null ? null : Module1.CopyEntity(template);
      return copy == null ? null : copy.DbEntity;
    }
  }
}
