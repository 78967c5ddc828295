/*
 * Creates a style in an owning style collection. The collection is activated in the transaction,
 * and a creation dialog over the main window collects a name and an optional template. The new
 * style then gets extra properties, depending on the dialog's answers and on its category.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Ribbon;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal class AddStyleCommand : ProjectCommandItemBase
    {
        private readonly IStyleCollection _ownerStyleCollection;
        private readonly IDialogManager _dialogManager;

        public AddStyleCommand(
            IStyleCollection ownerStyleCollection,
            IDialogManager dialogManager,
            IPlatformCommandExecutor platformCommandExecutor
            )
            : base(Pelvira.Architecture.Properties.Resources.StylesCategoryViewModel_Commands_Add_Style, McContext.Images.NewEntityBtn, platformCommandExecutor)
        {
            _ownerStyleCollection = ownerStyleCollection;
            _dialogManager = dialogManager;
        }

        protected override void ActionBase(RepositoryTransaction transaction, object parameter)
        {
            // The collection is cast with "as" to ARUPI.ArchNodeBase for activation, so a
            // collection of another type reaches ActivateNode as null.
            if (transaction.ActivateNode(_ownerStyleCollection as ARUPI.ArchNodeBase))
            {
                var dialogViewModel = new CreateStyleDialogViewModel(_ownerStyleCollection);

                var result = this._dialogManager.ShowDialog<Controls.CreateStyleDialog>(AplicationServices.McContext.MainWindow().Handle, dialogViewModel);
                if (result)
                {
                    StyleNode style = _ownerStyleCollection.CreateStyle();
                    style.Name = dialogViewModel.StyleName;
                    if (dialogViewModel.NeedToSelectTemplate)
                    {
                        // Adds the template name as a new "Template" property, then sets the
                        // template id on the "template_id" property looked up from the same
                        // collection.
                        style.StyleProperties.Add("Template", dialogViewModel.TemplateName);
                        style.StyleProperties.GetProperty("template_id").SetValue(dialogViewModel.TemplateId);
                    }
                    // Only layered object categories get an empty material layer collection stored
                    // under "material_layers_id". Other categories get no such property.
                    if (StoreyObjectCategory.IsLayeredObjectCategory(style.Category))
                    {
                        style.StyleProperties.Add("material_layers_id", new EmptyMaterialLayerColleciton());
                    }
                }
            }
        }
    }
}
