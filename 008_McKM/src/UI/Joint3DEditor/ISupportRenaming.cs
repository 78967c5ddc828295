namespace McKM.UI.Joint3DEditor
{
    /// <summary>A property of the joint editor whose shown name the user may change.</summary>
    public interface ISupportRenaming
    {
        bool CanBeRenamed { get; }

        /// <summary>Gives the property of the component its new shown name; false when it can't be renamed.</summary>
        bool SetDisplayName(object component, string displayName);
    }
}
