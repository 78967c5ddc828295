/*
 * Creates a new drawing entity that matches a style's category. GetDbEntity picks the entity type
 * from the category and logs through ErrorManager when none could be made. For windows, doors and
 * columns it then applies the style's template id before returning the underlying McDbEntity.
 */
using System;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal class DefaultDbEntityByStyleProvider : IDbEntityProvider
    {
        private readonly StyleNode _style;

        public DefaultDbEntityByStyleProvider(StyleNode style)
        {
            _style = style;
        }

        public McDbEntity GetDbEntity()
        {
            // Without a style there is no category to choose from, so null is returned and nothing
            // is logged.
            if (_style == null)
            {
                return null;
            }

            McEntity mcEntity = null;
            string templatePropertyName = null;
            var propertyCategory = _style.Category;

            // Any exception from an entity constructor is swallowed; it leaves mcEntity null and
            // is reported only by the message below.
            try
            {
                if (StoreyObjectCategory.Wall == propertyCategory)
                {
                    mcEntity = new McPTWall();
                }
                else if (StoreyObjectCategory.Slab == propertyCategory)
                {
                    mcEntity = new McSlab();
                }
                else if (StoreyObjectCategory.Roof == propertyCategory)
                {
                    mcEntity = new McRoof();
                }
                else if (StoreyObjectCategory.Window == propertyCategory)
                {
                    mcEntity = new McPTWindow();
                    templatePropertyName = "template_id";
                }
                else if (StoreyObjectCategory.Door == propertyCategory)
                {
                    mcEntity = new McPTDoor();
                    templatePropertyName = "template_id";
                }
                else if (StoreyObjectCategory.Column == propertyCategory)
                {
                    mcEntity = new McPTColumn();
                    templatePropertyName = "template_id";
                }
            }
            catch (Exception)
            {
            }

            // Reached both when a constructor failed and when the category matches none of the six
            // branches.
            if (mcEntity == null)
            {
                ErrorManager.OutputMessage(string.Format("Failed to create an entity for StyleCategory {0}", propertyCategory));
            }

            // Called even when mcEntity is null or is not a McPtObject; the helper returns early
            // in those cases, and for walls, slabs and roofs templatePropertyName is still null.
            TryUpdateTemplate(mcEntity as McPtObject, templatePropertyName);

            return mcEntity != null ? mcEntity.DbEntity : null;
        }

        private void TryUpdateTemplate(McPtObject ptObject, string templatePropertyName)
        {
            if (ptObject == null || templatePropertyName == null)
            {
                return;
            }
            
            var prop = _style.StyleProperties.GetProperty(templatePropertyName);
            if (prop == null)
            {
                return;
            }

            // The as long? test accepts only a boxed long; a value of any other type, including a
            // boxed int, yields null and leaves the template unset.
            var templateId = prop.GetValue() as long?;
            if (templateId == null)
            {
                return;
            }

            ptObject.SetTemplate(templateId.Value, true);
        }
    }

}
