/*
 * Applies a style to the objects picked by a selector. When a selector exists and the style is
 * activated, every object the selector returns for the transaction gets SetStyle with this style.
 */
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices.StronglyTyped;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class SetStyleCommand : ProjectCommandItemBase
    {
        private readonly StyleNode _style;
        private readonly IObjectsSelector<IStyledObject> _objectSelector;

        public SetStyleCommand(StyleNode style, IObjectsSelector<IStyledObject> objectSelector, IPlatformCommandExecutor platformCommandExecutor)
            : base(Pelvira.Architecture.Properties.Resources.StyleViewModel_ApplyStyle_CommandCaption, McContext.Images.ApplyStyleToObject, platformCommandExecutor)
        {
            _style = style;
            _objectSelector = objectSelector;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // A null selector makes the command do nothing, and the style is not activated in that
            // case.
            if (_objectSelector != null)
            {
                if (transaction.ActivateNode(_style))
                {
                    StyledObject styledObject;
                    foreach (IStyledObject item in _objectSelector.SelectObjects(transaction))
                    {
                        // Items that are StyledObject are disposed by the using block right after
                        // SetStyle. Other IStyledObject implementations only receive the style.
                        styledObject = item as StyledObject;
                        if (styledObject != null)
                        {
                            using (styledObject)
                            {
                                styledObject.SetStyle(_style);
                            }
                        }
                        else
                        {
                            item.SetStyle(_style);
                        }
                    }
                }
            }
        }
    }
}
