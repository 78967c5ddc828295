using Pelvira.Mc3D;

namespace McKM
{
    /// <summary>A steel structure object with a solid body in the 3D model.</summary>
    public interface IKmObjectWithSolidBody
    {
        /// <summary>The body of the object, built first when asked and not built yet.</summary>
        SolidBody GetSolidBody(bool bAlsoBuildIt);

        /// <summary>Builds the object's body into the given one.</summary>
        bool BuildSolidBody(SolidBody solidBody);

        /// <summary>The object is drawn in a conditional (schematic) view, which has no true body.</summary>
        bool HasConditionalView { get; }
    }
}
