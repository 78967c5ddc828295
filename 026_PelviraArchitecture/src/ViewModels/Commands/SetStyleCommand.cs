/*
 * Applies a style to drawing entities of the matching category. BeforeAction takes the current
 * selection, or prompts for one when it is empty, keeps only entities whose category equals the
 * style's, and fills an instance list. ActionBase then activates the style node, wraps the
 * entities whose node the transaction has activated, and sets the style on each. The list carries
 * state between the two calls and is cleared at the start of BeforeAction and, through finally, at
 * the end of ActionBase.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class SetStyleCommand : ProjectCommandItemBase
    {
        private readonly StyleNode _style;
        private readonly StyleCategory _category;
        /// <summary>
        /// Filled by BeforeAction and consumed by ActionBase, so the command depends on that call
        /// order.
        /// </summary>
        private readonly List<McDbEntity> _styledDbEntities = new List<McDbEntity>();

        public SetStyleCommand(StyleNode style, IPlatformCommandExecutor platformCommandExecutor)
            : base(Resources.StyleViewModel_ApplyStyle_CommandCaption, McContext.Images.Style, platformCommandExecutor)
        {
            _style = style;
            // The category is read once at construction, so later changes to the style's category
            // do not affect filtering.
            _category = style.Category;
        }

        protected override bool BeforeAction()
        {
            // Clearing first drops entities left over from a run whose ActionBase never executed.
            _styledDbEntities.Clear();

            var selectedObjectIds = McObjectManager.SelectionSet.CurrentSelection;
            if (!selectedObjectIds.Any())
            {
                // Prompts only when nothing is preselected, and ToList materialises the result
                // before filtering.
                selectedObjectIds = McObjectManager.SelectObjects(Resources.StyleableObjectsSelector_UserPrompt).ToList();
            }
            var styledDbEntities = FilterSelection(selectedObjectIds, _category);
            _styledDbEntities.AddRange(styledDbEntities);
            if (!_styledDbEntities.Any())
            {
                // With no matching entities it returns false and skips the base check; e.g.
                // selecting two walls while applying a door style leaves the list empty.
                return false;
            }
            return base.BeforeAction();
        }

        protected override void ActionBase(NodeStorageTransaction transaction, object parameter)
        {
            try
            {
                if (transaction.ActivateNode(_style))
                {
                    var wrappedObjects = Wrap(_styledDbEntities, transaction);
                    foreach (var wrappedObject in wrappedObjects)
                    {
                        var disposableWrappedObject = wrappedObject as StyledObject;
                        if (disposableWrappedObject != null)
                        {
                            // StyledObject instances are disposed right after SetStyle, while
                            // other IStyledObject implementations are used without disposal.
                            using (disposableWrappedObject)
                            {
                                disposableWrappedObject.SetStyle(_style);
                            }
                        }
                        else
                        {
                            wrappedObject.SetStyle(_style);
                        }
                    }
                }
            }
            finally
            {
                // Running in finally, the clear also happens when activation fails or SetStyle
                // throws, so no entities carry over to the next run.
                _styledDbEntities.Clear();
            }
        }

        /// <summary>
        /// Skips null ids and ids that do not resolve to an McEntity, then compares each entity's
        /// category with the requested one, keeping the selection order.
        /// </summary>
        private static List<McDbEntity> FilterSelection(IEnumerable<McObjectId> selectedObjectIds, StyleCategory category)
        {
            var dbEntities = new List<McDbEntity>();
            foreach (var mcObjectId in selectedObjectIds)
            {
                if (mcObjectId.IsNull) continue;
                var mcEntity = mcObjectId.GetObjectOfType<McEntity>();
                if (mcEntity == null) continue;
                var dbEntity = mcEntity.DbEntity;
                var styleCategory = StyleCategoryTools.GetCategory(dbEntity);
                if (category == styleCategory)
                {
                    dbEntities.Add(dbEntity);
                }
            }
            return dbEntities;
        }

        private List<IStyledObject> Wrap(IEnumerable<McDbEntity> selectedDbEntities, NodeStorageTransaction transaction)
        {
            var styledObjects = new List<IStyledObject>();
            foreach (var selectedDbEntity in selectedDbEntities)
            {
                // Entities for which the transaction reports no activated node are skipped
                // silently, so the rest of the batch still gets the style.
                if (transaction.GetActivatedNodeOf(selectedDbEntity) == null)
                    continue;

                var styledObject = new StyledObject(selectedDbEntity, transaction);
                styledObjects.Add(styledObject);
            }
            return styledObjects;
        }
    }
}
