namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    /// <summary>
    /// A level of the IFC tree's grouping: the key it groups by (a spatial IFC type, the IFC type or
    /// an IFC property's name; null for no grouping) and the name the dialog shows. Two keys are
    /// equal when their keys are.
    /// </summary>
    public class GroupingConfigurationKey
    {
        public GroupingConfigurationKey(string key, string displayName = null)
        {
            Key = key;
            DisplayName = displayName ?? key;
        }

        public string Key { get; private set; }

        public string DisplayName { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is GroupingConfigurationKey other && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }

        public static bool operator ==(GroupingConfigurationKey a, GroupingConfigurationKey b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(GroupingConfigurationKey a, GroupingConfigurationKey b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
