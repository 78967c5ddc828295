/*
 * Creates a new, empty architectural entity of the kind named by a style's category and returns
 * its database entity. Windows, doors and columns also get a template whose id comes from the
 * style's "template_id" property. A null style, an unlisted category or a throwing constructor
 * each end in a null result.
 */
using System;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class DefaultDbEntityByStyleProvider.
    /// Implements the <see cref="Multicad.Architecture.Tools.IDbEntityProvider" />
    /// </summary>
    /// <seealso cref="Multicad.Architecture.Tools.IDbEntityProvider" />
    internal class DefaultDbEntityByStyleProvider : IDbEntityProvider
    {
        /// <summary>
        /// The _style
        /// </summary>
        private readonly StyleNode _style;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultDbEntityByStyleProvider" /> class.
        /// </summary>
        /// <param name="style">The style.</param>
        public DefaultDbEntityByStyleProvider(StyleNode style)
        {
            // May be null; GetDbEntity then returns null at once.
            this._style = style;
        }

        /// <summary>
        /// Gets the db entity.
        /// </summary>
        /// <returns>McDbEntity.</returns>
        public McDbEntity GetDbEntity()
        {
            if (this._style == null)
                return null;

            McEntity entity = null;
            string templatePropertyName = null;
            // Constructor exceptions are swallowed, so a failed creation takes the same path as an
            // unlisted category: entity stays null.
            try
            {
                switch (this._style.Category)
                {
                    case StyleCategory.Wall:
                        entity = new McPTWall();
                        break;

                    case StyleCategory.Slab:
                        entity = new McSlab();
                        break;

                    case StyleCategory.Roof:
                        entity = new McRoof();
                        break;

                    case StyleCategory.Window:
                        entity = new McPTWindow();
                        // Only these three categories set a property name, so only they get a
                        // template applied below.
                        templatePropertyName = "template_id";
                        break;

                    case StyleCategory.Door:
                        entity = new McPTDoor();
                        templatePropertyName = "template_id";
                        break;

                    case StyleCategory.Column:
                        entity = new McPTColumn();
                        templatePropertyName = "template_id";
                        break;
                }
            }
            catch (Exception)
            {
            }

            if (entity == null)
            {
                // The message goes out as an error, but execution continues: the template step is
                // skipped and null is returned.
                ErrorManager.OutputMessage(string.Format("Failed to create an entity for StyleCategory {0}", this._style.Category));
            }

            var ptObject = entity as McPtObject;
            if (ptObject != null && templatePropertyName != null)
            {
                var templateProp = this._style.StyleProperties.GetProperty(templatePropertyName);
                if (templateProp != null)
                {
                    // The cast gives null unless the stored value is boxed as a long; for example,
                    // a boxed int leaves the template unset.
                    var value = templateProp.GetValue() as long?;
                    if (value != null)
                    {
                        ptObject.SetTemplate(value.Value, true);
                    }
                }
            }

            return entity == null ? null : entity.DbEntity;
        }
    }
}
