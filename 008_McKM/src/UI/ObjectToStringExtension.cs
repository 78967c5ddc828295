/*
 * Lets XAML turn any object into its ToString text where a string is expected, and returns null
 * when Object is not set.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace McKM.UI
{
  [MarkupExtensionReturnType(typeof(string))]
  public class ObjectToStringExtension : MarkupExtension
  {
    public ObjectToStringExtension() : base() { }

    public Object Object
    {
      get;
      set;
    }

    public override Object ProvideValue(IServiceProvider serviceProvider)
    {
      if (Object != null)
      {
        return Object.ToString();
      }
      return null;
    }
  }
}
