using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM
{
    /// <summary>
    /// An instance of a steel structure object on the drawing (profile, plate, bolted connection,
    /// fence, pile, assembly occurrence, element): its object of the project, its group and view,
    /// its mark note and whether the specification counts it.
    /// </summary>
    public interface IKmGenericObjInst
    {
        /// <summary>The object of the project that the instance shows.</summary>
        IKmGenericObj KmO { get; }

        KmGroup HostGroup { get; }

        KmViewInstance HostViewInst { get; }

        McDbEntity GetDbEntity();

        bool Is3d { get; }

        bool InPlaceMode { get; }

        bool IncludeInSpecification { get; }

        void SetIncludeInSpecification(bool newVal);

        void SetIsPlaced(bool newVal);

        McObjectId MarkNoteID { get; }

        string PropNameForMarkNote { get; }

        void SetMarkNoteContent();

        /// <summary>Moves the instance into another view.</summary>
        bool ChangeView(KmViewInstance viewInst);

        /// <summary>Turns a 3D instance into its 2D one.</summary>
        bool Make2D();

        bool TryModify();

        /// <summary>The id of the instance's image in the 3D visualiser's cache (KmImage3dCache): 0 for none.</summary>
        int _3D_ImageID { get; }

        /// <summary>Gives the instance the image of an id of the 3D visualiser's cache.</summary>
        void _Set3dImage(int id, Pelvira.Graphics.McCxImage image);
    }
}
