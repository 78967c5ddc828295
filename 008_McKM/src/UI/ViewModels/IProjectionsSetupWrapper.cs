/*
 * Contract wrapping a projections setup: its ID, editable display name, proxy flag, template data
 * and access to an McStream.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace McKM.UI.ViewModels
{
    public interface IProjectionsSetupWrapper
    {
        McObjectId ID { get; }
        string DisplayName { get; set; }
        bool IsItProxy { get; }
        ProjectionsSetupTemplate TemplateData { get; }

        McStream GetStream();
    }
}
