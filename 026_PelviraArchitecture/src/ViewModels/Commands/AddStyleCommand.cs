/*
 * Adds a new style to a style collection inside the project transaction and names it with the
 * group's next default name. It then seeds properties that depend on the style's category. A
 * template reference is attached only when the collection is a StyleGroupNode and the category is
 * templated. An empty material layer collection is attached for layered categories, and a style
 * can receive both.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Adds style to style collection.
    /// </summary>
    internal class AddStyleCommand : ProjectCommandItemBase
    {
        private readonly IStyleCollection _ownerStyleCollection;
        private readonly McEntityTypeNameProvider _entityTypeNameProvider;

        public AddStyleCommand(IStyleCollection ownerStyleCollection, McEntityTypeNameProvider entityTypeNameProvider, IPlatformCommandExecutor platformCommandExecutor)
            : base(Properties.Resources.StyleGroupViewModel_Commands_Add_Style, McContext.Images.New, platformCommandExecutor)
        {
            _ownerStyleCollection = ownerStyleCollection;
            _entityTypeNameProvider = entityTypeNameProvider;
        }

        protected override void ActionBase(Persistance.NodeStorageTransaction transaction, object parameter)
        {
            // If the collection cannot be activated, no style is created.
            if (transaction.ActivateNode(_ownerStyleCollection as ArchNodeBase))
            {
                var newStyle = _ownerStyleCollection.CreateStyle(); 
                newStyle.Name = _ownerStyleCollection.StyleGroup.GetNextDefaultName(_entityTypeNameProvider);

                //выбор шаблона 
                var mappedOwner = _ownerStyleCollection as StyleGroupNode;
                // Both conditions must hold, so a collection of another type skips template lookup
                // even for a templated category.
                if (mappedOwner != null && 
                    StyleCategoryTools.IsTemplated(newStyle.Category))
                {
                    var template = TemplateDbAdapter.GetTemplate(newStyle.Category, true);
                    // When no template is found, this step sets neither Template nor template_id.
                    if (template != null)
                    {
                        newStyle.StyleProperties.Add("Template", template.Name);
                        newStyle.StyleProperties.GetProperty("template_id").SetValue(template.ID);
                    }
                }

                //набор слоёв по умолчанию
                if (StyleCategoryTools.IsLayeredObjectCategory(newStyle.Category))
                {
                    // Only layered categories get this property, and it starts with no layers.
                    newStyle.StyleProperties.Add("material_layers_id", new EmptyMaterialLayerColleciton());
                }
            }
        }
    }
}
