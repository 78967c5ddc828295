/*
 * Holds the optional 3D solid state of a section object and switches it between 2D and 3D. The
 * section counts as 3D exactly while m_3dSolidExt holds an extension of the Mc3dSolid type:
 * OnCreate attaches one, read restores or drops it from a stream, and Make2D unbinds and discards
 * it. Each switch also sets the parent's overlay mode (UCS for 3D, View for 2D) and clears or sets
 * its layout-baked flag to match. write and read share one versioned record: a 3D flag, the
 * extension's own data when present, then the model ID.
 */
using System.Collections.Generic;



using Pelvira;
using Pelvira.DatabaseServices;



using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using Pelvira.Objects;

namespace McKM
{
    #region Km3dCommonImpl
    /// <summary>
    /// Helper owned by one parent object. ParentCustomBase is dereferenced without a null check in
    /// several methods, so the parent is expected to derive from McCustomBase.
    /// </summary>
    internal class Km3dCommonImpl
    {
        IKmGenericObjInst m_parent = null;
        Pelvira.Objects.McEntityExtension m_3dSolidExt = null; // Mc3dSolid object instance
        Pelvira.McObjectId m_modelID;

        public Km3dCommonImpl(IKmGenericObjInst Parent)
        {
            m_parent = Parent;
            // Each instance starts with a fresh GUID-type model ID; read replaces it with the
            // stored one for streams of subversion 1 or later.
            m_modelID = McObjectId.NewID();
            m_modelID.IsGuid = true;
        }

        private McCustomBase ParentCustomBase
        {
            get { return m_parent as McCustomBase; }
        }

        private McOverlappedBase ParentOverlappedBase
        {
            get { return m_parent as McOverlappedBase; }
        }

        public bool Is3d
        {
            get
            {
                try
                {
                    if (m_3dSolidExt != null)
                        return true;
                }
                catch
                {
                }
                return false;
            }
        }

        public McObjectId ModelID
        {
            get
            {
                return m_modelID;
            }
        }

        public McEntityExtension Extension3d
        {
            get { return m_3dSolidExt; }
        }

        /// <summary>
        /// With b3d false, or a parent that is not an McEntity, nothing changes and the object
        /// stays 2D.
        /// </summary>
        public void OnCreate(bool b3d)
        {
            McEntity ent = m_parent as McEntity;
            if (b3d && ent != null)
            {
                m_3dSolidExt = new McEntityExtension(ent, Pelvira.Mc3D.Mc3dSolid.TypeID);

                if (ent is McOverlappedBase)
                {
                    (ent as McOverlappedBase).OverlayMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.UCS;
                }

                ParentCustomBase.SysFlags &= ~McEntity.SysFlag.McEntityLayoutBakedFlag;
            }
        }

        /// <summary>
        /// Uses the parent's own Is3d, then sets the overlay mode and the baked flag the same way
        /// OnCreate does for 3D and Make2D does for 2D.
        /// </summary>
        public void OnEndRead()
        {
            McOverlappedBase occb = ParentOverlappedBase;
            if (m_parent.Is3d)
            {
                if (occb != null)
                {
                    occb.OverlayMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.UCS;
                }
                ParentCustomBase.SysFlags &= ~McEntity.SysFlag.McEntityLayoutBakedFlag;
            }
            else
            {
                if (occb != null)
                {
                    occb.OverlayMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.View;
                }
                ParentCustomBase.SysFlags |= McEntity.SysFlag.McEntityLayoutBakedFlag;
            }
        }

        /// <summary>
        /// Field order must match read: version 1.1, a bool for 3D, the extension's data only when
        /// that bool is true, then the model ID.
        /// </summary>
        public bool write(McStream S)
        {
            //Default write 
            S.PutVersion(1, 1);
            S.PutBool(m_3dSolidExt != null);
            if (m_3dSolidExt != null)
                m_3dSolidExt.write(S);
            S.PutId(m_modelID, McObjectId.TypeModifier.ForceNew); // 1.1
            S.WriteVersionBlockEnd();
            return true;
        }


        /// <summary>
        /// Write empty main image instead of Image3d (obsolete)
        /// </summary>
        /// <param name="S">McStream</param>
        public bool write_empty_Image3dID(McStream S)
        {
            S.PutInt(0);

            return true;
        }

        /// <summary>
        /// Skip reading main and secondary images (obsolete)
        /// </summary>
        /// <param name="S">McStream</param>
        public bool skip_read_Image3dID(McStream S)
        {
            S.SeekSkipTag();
            return true;
        }

        /// <summary>
        /// Mark history item as changed to force rebuild of 3D model geometry.
        /// </summary>
        public bool InitiateRebuild()
        {
            Pelvira.Mc3D.Mc3dSolid m3ds = this.Extension3d?.Cast<Pelvira.Mc3D.Mc3dSolid>();
            if (m3ds == null)
                return false;
            m3ds.GeomChanged = true;
            return true;
        }


        //Default read
        public bool read(McStream S)
        {
            // The major version must be 1. Subversion 0 streams hold no model ID, so the ID
            // created in the constructor is kept.
            short ver, subver;
            if (!S.GetVersion(out ver, out subver))
                return false;
            if (ver != 1) //Если версия не та что надо
            {
                return false;//Произошла ошибка
            }

            bool b_3d;
            if (!S.GetBool(out b_3d))
                return false;
            if (b_3d)
            {
                // An existing extension is reused and refilled from the stream; otherwise a new
                // one is created on the parent first.
                if (m_3dSolidExt == null)
                    m_3dSolidExt = new McEntityExtension(ParentCustomBase, Pelvira.Mc3D.Mc3dSolid.TypeID);
                if (m_3dSolidExt.read(S).IsFailure())
                    return false;
            }
            else
            {
                // The stream says 2D but a 3D extension exists. If that extension is bound and the
                // object is already in a document, the read fails; otherwise the extension is
                // simply dropped.
                if (m_3dSolidExt != null)
                {
                    if (m_3dSolidExt.IsBound)
                    {
                        if (!ParentCustomBase.DbEntity.DocumentID.IsNull)
                            return false;//Wrong section type readed                
                    }
                    m_3dSolidExt = null;
                }
            }

            if (subver >= 1)
            {
                if (!S.GetId(ref m_modelID))
                    return false;
            }

            if (!S.ReadVersionBlockEnd())
                return false;

            return true;
        }

        /// <summary>
        /// Write empty main image instead of Image3d (obsolete)
        /// </summary>
        /// <param name="S">McStream</param>
        public bool write_empty_Image3d(McStream S)
        {
            S.PutBool(false);

            return true;
        }

        /// <summary>
        /// Skip reading main and secondary images (obsolete)
        /// </summary>
        /// <param name="S">McStream</param>
        public bool skip_read_Image3d(McStream S)
        {
            bool b2d;
            if (!S.GetBool(out b2d))
                return false;

            // Only the empty form written by write_empty_Image3d, a single false flag, is
            // accepted; a true flag fails the read.
            if (b2d)
            {
                return false;
            }
            return true;
        }

        //Сервисные функции для обраб. 3d секции

        public Pelvira.Mc3D.SolidBody GetSolidBody()
        {
            if (m_3dSolidExt != null)
            {
                var bd = m_3dSolidExt.Cast<Pelvira.Mc3D.Mc3dSolid>().GetSolidBody();
                return bd;
            }
            return null;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// A parent not yet in a document can always change type; one already in a document can
        /// change only while some command mode is active.
        /// </summary>
        public bool CanChange3dType
        {
            get
            {
                if (m_parent == null)
                    return false;

                if (ParentCustomBase.DbEntity.DocumentID.IsNull)
                    return true;

                if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.None)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// An object that is already 2D returns true before the permission check. A failed unbind
        /// returns false with the extension still attached.
        /// </summary>
        public bool Make2D()
        {
            if (Is3d == false)
                return true;
            if (!CanChange3dType)
                return false;


            ParentCustomBase.TryModify(Pelvira.Constants.ObjectModificationRights.NonSystemChanges);
            if (m_3dSolidExt != null)
            {
                if (m_3dSolidExt.IsBound)
                {
                    if (!m_3dSolidExt.Unbind())
                        return false;
                }
                m_3dSolidExt = null;
            }
            McEntity.SysFlag oFlagsMask = McEntity.SysFlag.McEntityLayoutSectionSysFlag | McEntity.SysFlag.McEntity3dDummySectionFlag;
            // HasFlag with a combined mask is true only when both flags are set.
            if (ParentCustomBase.SysFlags.HasFlag(oFlagsMask))
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage("3D fags have been left after unbinding with Mc3dSolid!");
                ParentCustomBase.SysFlags &= ~oFlagsMask;
            }

            ParentCustomBase.SysFlags = ParentCustomBase.SysFlags | McEntity.SysFlag.McEntityLayoutBakedFlag;

            McOverlappedBase occb = ParentOverlappedBase;
            if (occb != null)
            {
                occb.OverlayMode = Pelvira.Constants.ObjectOverlays.OverlayModeEnum.View;
                // Back in 2D, the scale is reset to that of the current style.
                occb.DbEntity.Scale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.Scale;
            }

            return true;
        }

        /// <summary>
        /// If the list is null, it is replaced by the extension's own list rather than a copy;
        /// otherwise the IDs are appended without removing duplicates. A 2D object adds nothing.
        /// </summary>
        public void AppendDependsOn(ref List<McObjectId> IdsDepOn, bool AutoReplaceSubentIdByParentId, bool RigidDependsOnly)
        {
            if (Is3d && (m_3dSolidExt != null))
            {
                var ids = m_3dSolidExt.GetDependsOn(AutoReplaceSubentIdByParentId, RigidDependsOnly);
                if (ids != null)
                {
                    if (IdsDepOn == null)
                        IdsDepOn = ids;
                    else
                        IdsDepOn.AddRange(ids);
                }
            }
        }

        /// <summary>
        /// Follows the same merge rule as AppendDependsOn, for the objects that depend on this one.
        /// </summary>
        public void AppendDependent(ref List<McObjectId> IdsDependent)
        {
            if (Is3d && (m_3dSolidExt != null))
            {
                var ids = m_3dSolidExt.GetDependent();
                if (ids != null)
                {
                    if (IdsDependent == null)
                        IdsDependent = ids;
                    else
                        IdsDependent.AddRange(ids);
                }
            }
        }
    };
    #endregion
}
