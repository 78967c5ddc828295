/*
 * Embedded object for an mcobj group that holds serialized geometry. The constructor rejects
 * groups of any other type. ClassGuid, Stream and Zoomed read the object's properties. On first
 * use, ExplodedData deserializes the entities from the class GUID and stream, and BoundBlock
 * derives an axis-aligned box around them; both cache their result in the base properties.
 */
using System;
using System.Linq;

namespace Renlelia.Formats.RTF.Embedding
{
    public class Geometry : EmbeddedObject
    {
        internal Geometry(Node fragment) : base(fragment)
        {
            Fragment[] frag = fragment.Fragments;
            // The type tag is expected at index 1, or at index 2 when index 1 is the mccmptbl
            // marker. For {\mcembed\mccmptbl\mcobj ...}, with the mcembed tag first, i is 2.
            int i = 1 + ((frag[1] is Tag && (frag[1] as Tag).Name == "mccmptbl") ? 1 : 0);
            if (!(frag[i] is Tag) || (frag[i] as Tag).Name != "mcobj")
            {
                throw new System.ArgumentException("Invlid embed type");
            }
        }

        new public Guid ClassGuid
        {
            // class takes precedence over guid. A stored value that is not a string becomes an
            // empty string, which the Guid constructor rejects with FormatException.
            get
            {
                object guid;
                if (Properties.TryGetValue("class", out guid))
                    return new Guid(guid as string ?? "");
                if (Properties.TryGetValue("guid", out guid))
                    return new Guid(guid as string ?? "");
                return Guid.Empty;
            }
        }

        public String Stream
        {
            get
            {
                object stream = "";
                // A missing key sets stream to null, so the property returns null, as it also does
                // for a value that is not a string.
                Properties.TryGetValue("stream", out stream);
                return stream as string;
            }
        }

        public bool Zoomed
        {
            get
            {
                object zoomed = "";
                Properties.TryGetValue("zoom", out zoomed);
                // True only for the string -1; a missing key or any other value gives false.
                return (zoomed as String == "-1");
            }
        }

        /// <summary>
        /// Deserialization runs once, and the result is cached in the base property and reused
        /// while it stays non-null.
        /// </summary>
        public override Pelvira.Geometry.EntityGeometry[] ExplodedData { get=>base.ExplodedData ?? (base.ExplodedData = Pelvira.GeometrySerializator.Deserialize(ClassGuid, Stream)); protected set => base.ExplodedData = value; }
        public override Pelvira.Geometry.BoundBlock BoundBlock
        {
            get
            {
                // The box is computed once, from the per-axis minima and maxima of entities whose
                // own block is valid. For example, x spans [0,2] and [1,5] give corner x 0 and an
                // x extent of 5.
                if (base.BoundBlock == null)
                {
                    var ed = this.ExplodedData;
                    double xmin = Double.MaxValue;
                    double xmax = Double.MinValue;
                    double ymin = Double.MaxValue;
                    double ymax = Double.MinValue;
                    double zmin = Double.MaxValue;
                    double zmax = Double.MinValue;
                    for (int i = 0; i < ed.Length; i++)
                    {
                        if (ed[i].BndBlock.IsValid())
                        {
                            var min = ed[i].BndBlock.GetMinimumPoint();
                            var max = ed[i].BndBlock.GetMaximumPoint();
                            xmin = Math.Min(xmin, min.X);
                            xmax = Math.Max(xmax, max.X);
                            ymin = Math.Min(ymin, min.Y);
                            ymax = Math.Max(ymax, max.Y);
                            zmin = Math.Min(zmin, min.Z);
                            zmax = Math.Max(zmax, max.Z);
                        }
                    }
                    // The box is stored as a corner plus three axis vectors holding the extents.
                    // If no entity is valid, the corner stays at Double.MaxValue and each extent
                    // evaluates to negative infinity.
                    base.BoundBlock = new Pelvira.Geometry.BoundBlock(new Pelvira.Geometry.Point3d(xmin, ymin, zmin), new Pelvira.Geometry.Vector3d(xmax - xmin, 0, 0), new Pelvira.Geometry.Vector3d(0, ymax - ymin, 0), new Pelvira.Geometry.Vector3d(0, 0, zmax - zmin));
                }
                return base.BoundBlock;
            }
            protected set => base.BoundBlock = value;
        }
    }
}
