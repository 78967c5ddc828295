/*
 * Base for products that carry a template. TemplateId is a storey-synced long that defaults to 0,
 * and TemplateName is read-only from the Template property. ColumnNode and DoorNode compare
 * TemplateId against fixed ids.
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal abstract class TemplatedProductNodeBase : ProductNodeBase
    {
        protected TemplatedProductNodeBase(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        protected TemplatedProductNodeBase(FloorPlanNodeBase floorPlan) : base(floorPlan)
        {
        }

        public long TemplateId
        {
            get { return GetStoreySyncedProperty<long>("template_id", 0L); }
            set { SetStoreySyncedProperty("template_id", value); }
        }

        public string TemplateName
        {
            get { return GetStoreySyncedProperty<string>("Template", string.Empty); }
        }
    }
}
