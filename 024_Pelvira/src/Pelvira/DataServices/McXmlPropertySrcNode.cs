using System.Xml;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The XML node of a property source: its object properties are the node's prop children (the
  // finishing items and floor layers of the room forms are kept so, in the rooms' XML).
  public partial class McXmlPropertySrc
  {
    /// <summary>The node whose prop children are the object properties; null before init.</summary>
    public XmlNode Node
    {
      get
      {
        PropertySet set = Set;
        return set == null ? null : set.Element;
      }
    }

    /// <summary>Binds the source to a node: its props are read, and values set are written to it.</summary>
    public void init(XmlNode node)
    {
      PropertySet set = Set;
      if (set != null)
        set.Bind(node as XmlElement, (int)McProperties.PropertyType.Object);
    }

    /// <summary>Whether the source's properties are only shown, not changed (the grids that show it ask).</summary>
    public bool IsReadOnly { get; private set; }

    public void setReadOnly(bool readOnly)
    {
      IsReadOnly = readOnly;
    }

    private unsafe PropertySet Set
    {
      get { return EngineObject.FromNative(GetIntPtr()) as PropertySet; }
    }
  }
}
