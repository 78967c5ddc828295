using System.Collections.Generic;

namespace Pelvira.DataServices
{
    /// <summary>
    /// A page of a host dialog (a tab of an object's properties dialog): it is given the objects it
    /// shows, named parameters, and the dialog's events.
    /// </summary>
    public interface IMgdDialog : IMgdBaseDialog
    {
        bool SetObjects(List<McObjectId> objects);

        bool SetParameter(string name, object val);

        object GetParameter(string name);
    }
}
