using System;

namespace Renlelia.Scripting.Expressions
{
    /// <summary>Handles a request for a name that a context or an object does not hold.</summary>
    public delegate void UnknownEntityRequestEventHandler(object sender, UnknownEntityRequestEventArgs e);
}
