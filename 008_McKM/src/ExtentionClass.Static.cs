/*
 * Moves a KM object into another view and keeps a string-keyed index of Guid sets. If the target
 * view is in another group, the entity is cloned into the current document, its data is copied
 * across with the source-to-destination id map, its mark note is rebuilt and the original is
 * erased. If the target is in the same group, the object is just re-hosted. The index helpers
 * create a set on first add and leave emptied sets in place.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;

namespace McKM
{
    public static class staticToolSet
    {
        /// <summary>
        /// Returns true only when the object ended up in destView. Any exception in the move or
        /// copy is swallowed and reported as false, so callers cannot tell which step failed.
        /// </summary>
        internal static bool ChangeViewForObject(this IKmGenericObjInst objOrigin, KmViewInstance destView, Dictionary<McObjectId, McObjectId> ids_src2dest)
        {

            if (destView == null) return false;

            KmGroup orgGroup = objOrigin.HostGroup;
            if (orgGroup == null) return false;

            KmViewInstance orgView = objOrigin.HostViewInst;

            KmGroup destGroup = destView.HostKmGroup;
            if (destGroup == null) return false;

            try
            {
                // A different group needs a full copy into that group, because re-hosting with
                // ChangeView is only used within one group.
                if (destGroup != orgGroup)
                {
                    var clone = objOrigin.GetDbEntity().Clone() as McDbEntity;             // копируем в группу объектов
                    if (clone == null)
                        return false;
                    // The clone must be in the document before it can be cast to a KM object and
                    // filled by the copy routine.
                    if (!clone.AddToCurrentDocument())
                        return false;
                    var newObj = clone.Entity as IKmGenericObjInst;
                    if (newObj == null) return false;
                    Matrix3d transform = Matrix3d.Identity;
                    Boolean setTransform = false;

                    // A null map is replaced by a new local dictionary, so the copy routine always
                    // has somewhere to record ids, but the caller never sees those mappings.
                    if (ids_src2dest == null)
                        ids_src2dest = new Dictionary<McObjectId, McObjectId>();
                    if (orgView._copyToAnotherGrp_copyKmGenericObjInst(destView, objOrigin, newObj, ids_src2dest, false, ref transform, ref setTransform))
                    {
                        // The mark note is rebuilt from the original's note according to the
                        // clone's concrete type. Types not listed here are copied without this
                        // step.
                        if (newObj is KmObjectInstance)
                        {
                            (newObj as KmObjectInstance).RebuildMarkNote(objOrigin as KmObjectInstance, -1d);
                        }
                        else if (newObj is KmPlateInstance)
                        {   // плита
                            (newObj as KmPlateInstance).RebuildMarkNote(objOrigin as KmPlateInstance);
                        }
                        else if (newObj is KmPileInst)
                        {
                            (newObj as KmPileInst).RebuildMarkNote(objOrigin as KmPileInst);
                        }
                        else if (newObj is KmFenceInst)
                        {
                            (newObj as KmFenceInst).RebuildMarkNote(objOrigin as KmFenceInst);
                        }


                        // The original is erased only after a successful copy, so the object
                        // exists once at the end of either branch.
                        objOrigin.GetDbEntity().Erase();        // Erase Object
                    }
                    else
                    {
                        // If the copy fails, the half-built clone is erased, leaving the document
                        // as it was and the original in place.
                        newObj.GetDbEntity().Erase();
                        return false;
                    }
                }
                else
                {   // On same KmView - only relocate view
                    if (!objOrigin.ChangeView(destView))
                        return false;
                }

                // Redraw original view
                orgView.Redraw(false);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Creates the set on first use of a key. Adding a Guid that is already present changes
        /// nothing.
        /// </summary>
        public static void AddNodeId(this Dictionary<string, HashSet<Guid>> DH, string str, Guid guid)
        {
            HashSet<Guid> HS = null;

            if (!DH.TryGetValue(str, out HS))
            {
                DH.Add(str, new HashSet<Guid>());
                HS = DH[str];
            }

            HS.Add(guid);
        }

        /// <summary>
        /// An unknown key is a no-op. A set emptied by removal stays in the dictionary.
        /// </summary>
        public static void RemoveNodeId(this Dictionary<string, HashSet<Guid>> DH, string str, Guid guid)
        {
            HashSet<Guid> HS = null;
            if (DH.TryGetValue(str, out HS))
            {
                HS.Remove(guid);
            }
        }

    }
}
