/*
 * Read-only string property showing the name of the storey plan its object belongs to. The value
 * is read in a repository read transaction and is null when that transaction cannot begin or the
 * object has no plan.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
    class McPrjOriginalPlanProperty : ArchNodeMcDynamicProperty<StoreyObjectNode>
    {
        const string PropertyName = "OriginalPlan";

        public McPrjOriginalPlanProperty(StoreyObjectNode storeyObject) 
            : base(storeyObject, PropertyName, Resources.StoreyPlan, typeof(string))
        {
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override object GetValue()
        {
            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
            {
                if (tr != null)
                {
                    var zone = Owner.StoreyPlan;
                    return zone != null ? zone.Name : null;
                }
            }
            return null;
        }
    }
}
