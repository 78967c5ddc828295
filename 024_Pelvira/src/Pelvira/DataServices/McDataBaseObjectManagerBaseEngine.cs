using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The managed half of the object container manager: its container in the data service, and the
  // template and placing handlers that derived managers override.
  public partial class McDataBaseObjectManagerBase
  {
    public unsafe McDataBaseObjectManagerBase()
    {
      m_pPtr = (IMcObject*)NativeObjects.New<IDBObjectContainer>(new ObjectContainer());
    }

    /// <summary>
    /// The base edits no template and fails, as CreateTemplate does; derived managers override it.
    /// </summary>
    public virtual hresult EditTemplate(Element element, ICollection<Document> documents, ICollection<Document> changedList, IWin32Window parentForm)
    {
      return unchecked((hresult)0x80004005);
    }

    /// <summary>The base places nothing and fails; derived managers override it.</summary>
    public virtual hresult Place(Element element)
    {
      return unchecked((hresult)0x80004005);
    }
  }
}
