using System.Collections.Generic;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class DrawingHighlight.
    /// Implements the <see cref="Multicad.Architecture.Tools.IHighlight" />
    /// </summary>
    /// <seealso cref="Multicad.Architecture.Tools.IHighlight" />
    internal class DrawingHighlight : IHighlight
    {
        /// <summary>
        /// Highlights the specified product collection.
        /// </summary>
        /// <param name="productCollection">The product collection.</param>
        public void Highlight(IEnumerable<ProductNodeBase> productCollection)
        {
            // Products without a drawing entity are skipped, so the list may be empty.
            var mcObjectIds = new List<McObjectId>();
            foreach (var productCollectionEx in productCollection)
            {
                var dbEntity = productCollectionEx.DbEntity;
                if (dbEntity != null)
                {
                    mcObjectIds.Add(dbEntity.ID);
                }
            }

            // The highlight call is made even when no ids were collected.
            McObjectManager.HighlightAuto(mcObjectIds);
        }
    }
}
