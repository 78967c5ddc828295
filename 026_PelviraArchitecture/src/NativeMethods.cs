using System;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Architecture
{
    /// <summary>
    /// The host's calls of the architecture: the object containers of its entity classes, and an
    /// entity saved as a template of its class's container.
    /// </summary>
    internal static class NativeMethods
    {
        internal static void RegisterEntityObjectContainer(Guid entityClassId, Guid managerClassId, string folderPath, string name)
        {
            ObjectContainerManager.RegisterEntityContainer(entityClassId, managerClassId, folderPath, name);
        }

        internal static bool McSaveObjectAsTemplate(McEntity entity, string templateName)
        {
            return ObjectContainerManager.SaveAsTemplate(entity, templateName) != null;
        }
    }
}
