using System.Collections.Generic;

using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Text
{
    /// <summary>
    /// The member of McEmbedHelper that stands on the drawing's geometry (moved from
    /// McEmbedHelper.Symbols.cs).
    /// </summary>
    public static partial class McEmbedHelper
    {
        /// <summary>
        /// Make geometry reference. Used in {@link McMText#InsertGeometry McMText.InsertGeometry()}
        /// </summary>
        public static McEmbed MakeGeometryRef(McObjectId objID)
        {
            McObject obj = objID.GetObject();
            McEmbed embd = new McEmbed();
            embd.Type = "obj";
            string v = Pelvira.WinForms.Controls.RichEditResources.Geometry;
            // Uses the class name as the display text only for entities whose explosion yields
            // geometry. Otherwise the generic resource caption is kept.
            if (obj is McEntity)
            {
                List<EntityGeometry> geoms = (obj as McEntity).DbEntity.Explode();
                if (geoms != null && geoms.Count > 0)
                    v = McObjectManager.GetClassName(obj.ClassID);
            }
            embd.Value = v;
            embd.Fields["zoom"] = "-1";
            // The serialized geometry is stored in the field so that the reference can be drawn
            // without the source object.
            embd.Fields["stream"] = GeometrySerializator.Serialize(obj.Cast<McEntity>());
            embd.Fields["obj"] = Util.ObjectToString(objID);
            return embd;
        }
    }
}
