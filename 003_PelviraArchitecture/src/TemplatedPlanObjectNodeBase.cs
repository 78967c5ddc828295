/*
 * Base for plan objects built from a template. The template id is stored per object, and setting
 * the id also copies the template's name when TemplateDbAdapter finds the template for this node's
 * style category.
 */
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Architecture.Persistance;
using System;

namespace Pelvira.Architecture
{
    internal abstract class TemplatedPlanObjectNodeBase : StoreyObjectNode
    {
        protected TemplatedPlanObjectNodeBase(IHierarchycalRepository nodeRepository)
            : base(nodeRepository)
        {
        }

        protected TemplatedPlanObjectNodeBase(FloorPlanNodeBase storeyPlan)
            : base(storeyPlan)
        {
        }

        #region Template

        public long TemplateId
        {
            get { return GetObjProperty("template_id", 0L); }
            set
            {
                SetObjProperty("template_id", value);
                // If no template matches, the new id is still stored, but the previously stored
                // template name stays.
                var template = TemplateDbAdapter.GetTemplate(StyleCategory, false, value);
                if (template != null)
                {
                    SetObjProperty("Template", template.Name);
                }
            }
        }

        public string TemplateName
        {
            get { return GetObjProperty("Template", String.Empty); }
        }

        #endregion
    }
}
