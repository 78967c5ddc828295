using Pelvira.DatabaseServices;

namespace McKM
{
    /// <summary>
    /// An instance of a reinforcement object on the drawing (bar, distribution, grid, area, frame):
    /// its element of the project, its group and view.
    /// </summary>
    public interface IRfGenericObjInst
    {
        /// <summary>The reinforcement element of the project that the instance shows.</summary>
        RfMetaObject GetRfMetaObj();

        KmGroup HostGroup { get; }

        KmViewInstance HostViewInst { get; }

        McDbEntity GetDbEntity();

        /// <summary>Moves the instance into another view.</summary>
        bool ChangeView(KmViewInstance viewInst);
    }
}
