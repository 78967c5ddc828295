/*
 * A base for products chosen by template. It stores a template id, and writing the id also stores
 * the matching template's name, looked up by the node's style category. Both values use the
 * storey-synced accessors.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    /// <summary>Product tha can use templates</summary>
    internal abstract class TemplatedProductNodeBase : ProductNodeBase
    {
        protected TemplatedProductNodeBase(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected TemplatedProductNodeBase(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        /// <summary>Id шаблона</summary>
        /// <value>The template id.</value>
        public long TemplateId
        {
            // An unset id reads as 0.
            get { return GetStoreySyncedProperty("template_id", 0L); }
            set
            {
                SetStoreySyncedProperty("template_id", value);
                // The template is looked up by this node's StyleCategory and the new id, with
                // false passed unchanged. When no template matches, the stored name keeps its
                // previous value.
                var template = TemplateDbAdapter.GetTemplate(StyleCategory, false, value);
                if (template != null)
                {
                    SetStoreySyncedProperty("Template", template.Name);
                }
            }
        }

        /// <summary>Имя шаблона</summary>
        /// <value>The name of the template.</value>
        public string TemplateName
        {
            // This is the name stored by the TemplateId setter. It is an empty string until a
            // matching template has been set.
            get { return GetStoreySyncedProperty("Template", string.Empty); }
        }
    }
}
