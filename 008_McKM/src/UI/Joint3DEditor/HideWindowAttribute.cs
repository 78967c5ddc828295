using System;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>Marks an operation of the joint service that asks the user in the drawing: the joint editor hides while it runs.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideWindowAttribute : Attribute
    {
    }
}
