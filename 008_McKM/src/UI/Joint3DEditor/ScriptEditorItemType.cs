namespace McKM.UI.Joint3DEditor
{
    /// <summary>The kind of an item that the script editor offers: an object, a parameter or a function.</summary>
    public enum ScriptEditorItemType
    {
        Object,
        Parameter,
        Function,
    }
}
