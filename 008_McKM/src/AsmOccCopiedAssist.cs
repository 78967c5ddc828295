/*
 * Keeps track of one assembly occurrence while it is copied. It records the source view and host
 * view that the occurrence came from. It then records the copies of those views and the id of the
 * new occurrence. Callers build a map from a group tree or a list, keyed by occurrence ID. They
 * search that map by source or host view to find every occurrence affected by a copied view. Next
 * they feed the view pairs to the TryAdd methods and set AsmOccIdTo. Finally they check
 * IsReadyToCopy before going on.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

#nullable enable

namespace McKM
{
    public class AsmOccCopiedAssist
    {
        /// <summary>
        /// Fields come in From/To pairs: the From side is read from the occurrence at construction,
        /// and the To side is filled in later as copies are matched.
        /// </summary>
        private KmAsmOccInst m_asmOccFrom;
        private McObjectId m_srcViewIdFrom;
        private McObjectId m_srcViewIdTo;

        private McObjectId m_hostViewFrom;
        private McObjectId m_hostViewTo;

        private McObjectId m_asmOccIdTo;

        public AsmOccCopiedAssist(KmAsmOccInst asmOcc)
        {
            m_asmOccFrom = asmOcc;
            OnCreate();
        }

        public KmAsmOccInst AsmOccFrom
        {
            get { return m_asmOccFrom; }
        }

        public McObjectId SrcViewIdFrom
        {
            get { return m_srcViewIdFrom; }
        }

        public McObjectId SrcViewIdTo
        {
            get { return m_srcViewIdTo; }
        }

        public McObjectId HostViewIdFrom
        {
            get { return m_hostViewFrom; }
        }

        public McObjectId HostViewIdTo
        {
            get { return m_hostViewTo; }
        }

        public McObjectId AsmOccIdTo
        {
            get { return m_asmOccIdTo; }
            set
            {
                m_asmOccIdTo = value;
            }
        }

        /// <summary>
        /// True only when the source occurrence exists and the host view it came from, both source
        /// view ids and the target occurrence id are all set.
        /// </summary>
        public bool IsReadyToCopy
        { 
            get
            {
                if (m_asmOccFrom == null)
                    return false;
                if (m_hostViewFrom.IsNull)
                    return false;
                if (m_srcViewIdFrom.IsNull)
                    return false;
                if (m_srcViewIdTo.IsNull)
                    return false;
                if (m_asmOccIdTo.IsNull)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// With a null occurrence the From ids are left unassigned, and IsReadyToCopy returns false
        /// at its first check anyway.
        /// </summary>
        private void OnCreate()
        { 
            if (m_asmOccFrom == null)
                return;

            m_hostViewFrom = m_asmOccFrom.HostViewInst.ID;
            m_srcViewIdFrom = m_asmOccFrom.SrcViewId;
        }

        /// <summary>
        /// Accepts the pair only when viewIdFrom is this occurrence's own source view. A later
        /// matching call overwrites the earlier target, so the last copy recorded wins.
        /// </summary>
        public bool TryAddSrcCopiedViewTo(McObjectId viewIdFrom, McObjectId viewIdTo)
        { 
            if (viewIdFrom.IsNull || viewIdTo.IsNull)
                return false;
            if (viewIdFrom != m_srcViewIdFrom)
                return false;
            m_srcViewIdTo = viewIdTo;
            return true;
        }

        /// <summary>
        /// Same rule as the source-view variant, but matched against the host view captured in
        /// OnCreate.
        /// </summary>
        public bool TryAddHostCopiedViewTo(McObjectId viewIdFrom, McObjectId viewIdTo)
        {
            if (viewIdFrom.IsNull || viewIdTo.IsNull)
                return false;
            if (viewIdFrom != m_hostViewFrom)
                return false;
            m_hostViewTo = viewIdTo;
            return true;
        }

        //---------------------------------------------------------------------------------
        // static
        public static Dictionary<McObjectId, AsmOccCopiedAssist> GetAsmOccCopiedAssist(KmGroup? topGroup)
        {
            // A null group yields an empty map rather than null, so callers can use
            // ContainsSrcView and ContainsHostView directly.
            if (topGroup == null)
                return new Dictionary<McObjectId, AsmOccCopiedAssist>();

            List<KmAsmOccInst> listAsmOccInst = new List<KmAsmOccInst>();

            // Получить объекты всех внутренних под-групп !!
            List<KmGroup> listAllGroup = new List<KmGroup>();
            listAllGroup.AddRange(KmGroup.GetSubGroups(topGroup.PrjNode, null, true));
            // The top group is added after its subgroups so that its own occurrences are collected
            // too.
            listAllGroup.Add(topGroup);

            foreach (var group in listAllGroup)
            { 
                var listAsmOcc = group.GetAsmOccInstances();
                // A group that returns null for its occurrences adds nothing, and the loop goes
                // on.
                if (listAsmOcc != null)
                    listAsmOccInst.AddRange(listAsmOcc);
            }

            return GetAsmOccCopiedAssist(listAsmOccInst);
        }

        //---------------------------------------------------------------------------------
        // static
        public static Dictionary<McObjectId, AsmOccCopiedAssist> GetAsmOccCopiedAssist(List<KmAsmOccInst>? asmOccsList)
        {
            Dictionary<McObjectId, AsmOccCopiedAssist> result = new Dictionary<McObjectId, AsmOccCopiedAssist>();

            if (asmOccsList == null)
                return result;

            foreach (var asmIns in asmOccsList)
            { 
                AsmOccCopiedAssist asmOccAdd = new AsmOccCopiedAssist(asmIns);
                // The indexer is used instead of Add, so an occurrence listed twice keeps only its
                // last assist and does not throw.
                result[asmIns.ID] = asmOccAdd;
            }

            return result;
        }

        /// <summary>
        /// Scans the whole map, because several occurrences can share one source view. The out list
        /// is always created, even for a null map, and the method returns true only when at least
        /// one match was added.
        /// </summary>
        public static bool ContainsSrcView(Dictionary<McObjectId, AsmOccCopiedAssist>? map, McObjectId srcViewId, out List<AsmOccCopiedAssist> listAsmOccAssist)
        {
            listAsmOccAssist = new List<AsmOccCopiedAssist>();
            if (map == null)
                return false;

            foreach (var keyCopy in map)
            {
                var copy = keyCopy.Value;
                if (copy.m_srcViewIdFrom == srcViewId)
                    listAsmOccAssist.Add(copy);
            }
            return listAsmOccAssist.Count > 0;
        }

        /// <summary>
        /// Host-view counterpart of ContainsSrcView, with the same scan, the same always-created
        /// out list and the same return rule.
        /// </summary>
        public static bool ContainsHostView(Dictionary<McObjectId, AsmOccCopiedAssist>? map, McObjectId hostViewId, out List<AsmOccCopiedAssist> listAsmOccAssist)
        {
            listAsmOccAssist = new List<AsmOccCopiedAssist>();
            if (map == null)
                return false;
            foreach (var keyCopy in map)
            {
                var copy = keyCopy.Value;
                if (copy.m_hostViewFrom == hostViewId)
                    listAsmOccAssist.Add(copy);
            }
            return listAsmOccAssist.Count > 0;
        }
    }
}
