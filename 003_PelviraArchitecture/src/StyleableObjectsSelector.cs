/*
 * Asks the user to pick drawing objects. It keeps those that belong to one storey object category
 * and have an activated node in the given transaction, wrapping each as a StyledObject.
 */
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal class StyleableObjectsSelector : IObjectsSelector<IStyledObject>
    {
        private readonly StoreyObjectCategory _category;

        public StyleableObjectsSelector(StoreyObjectCategory category)
        {
            _category = category;
        }

        public IEnumerable<IStyledObject> SelectObjects(RepositoryTransaction transaction)
        {
            var objects = new List<IStyledObject>();
            // Without a transaction the user is not prompted and an empty list is returned.
            if (transaction == null)
            {
                return objects;
            }

            var ids = McObjectManager.SelectObjects(Resources.StyleableObjectsSelector_UserPrompt);
            foreach (var id in ids)
            {
                if (id.IsNull)
                {
                    continue;
                }

                var entity = id.GetObjectOfType<McEntity>();
                // Null ids, objects that are not entities, objects of another category and objects
                // without an activated node in this transaction are skipped without any message.
                if (entity != null && _category == StyledObject.GetCategory(entity.DbEntity) && transaction.GetActivatedNodeOf(entity)!=null)
                {
                    var obj = new StyledObject(entity.DbEntity, transaction);
                    objects.Add(obj);
                }
            }

            return objects;
        }
    }
}
