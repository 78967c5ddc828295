/*
 * A read-only property that shows the name of the floor plan a product sits on. It reads the name
 * inside a read transaction on the owning node.
 */
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Persistance;

using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.Models
{
    /// <summary>
    /// Оригинал плана, на котором расположен объект
    /// </summary>
    internal class OriginalFloorPlanProperty : ArchNodeMcDynamicProperty<ProductNodeBase>
    {
        private const string PropertyName = "OriginalPlan";

        public OriginalFloorPlanProperty(ProductNodeBase product)
            : base(product, PropertyName, Resources.FloorPlan, typeof(string))
        {
        }
        /// <inheritdoc />
        public override bool IsReadOnly
        {
            // The property cannot be edited from a property view.
            get { return true; }
        }

        /// <inheritdoc />
        public override object GetValue()
        {
            // The floor plan is read only inside a read transaction on the owner. If no
            // transaction could be started, the result is null.
            using (var trans = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read))
            {
                // The result is also null when the owner has no floor plan.
                if (trans != null)
                    return Owner.FloorPlan?.Name;
            }

            return null;
        }
    }
}
