/*
 * Contract for a property whose value can be overridden, reporting whether it can be and is, and
 * clearing it.
 */
namespace McKM
{
    public interface IOverridableMcProperty
    {
        bool CanBeOverriden { get; }

        bool IsOverrided { get; }

        void ClearOverridedValue();
    }
}
