/*
 * Contract for a projection tree node with an override flag and spec type that reports its
 * top-level view model through an out parameter.
 */
namespace McKM.UI.ViewModels
{
    public interface IOverridableProjectionTreeNode
    {
        bool IsOverriden { get; set; }
        SpecTypeID SpecTypeID { get; }

        bool GetTopLevelTreeNode(out ProjectionParamsViewModel projectionVM);
    }
}
