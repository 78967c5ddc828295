using Pelvira.Engine;

namespace Pelvira.DataServices
{
  public partial class McXmlPropertySrc
  {
    /// <summary>A property source of its own, whose properties are kept with it.</summary>
    public unsafe McXmlPropertySrc() : this((IMcMgdXmlPropertySrc*)new PropertySet().Native)
    {
    }
  }
}
