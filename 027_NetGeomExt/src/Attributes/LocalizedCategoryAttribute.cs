/*
 * Gives a category whose text is looked up by resource name through ResourceManagerHelper.
 */
using System.ComponentModel;

namespace NetGeomExt.Attributes
{
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceName)
            : base(ResourceManagerHelper.GetString(resourceName))
        {
            
        }
    }
}
