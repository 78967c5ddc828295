/*
 * Collects search criteria for McObjectManager.SelectObjects, which GetObjects calls with the
 * filter itself. Each criterion is kept in a field and marked by a bit in m_Mask: 0x2 by Bound,
 * 0x4 by the document methods, 0x8 by the type methods, 0x10 by SetCurrentDocument, 0x20 by
 * SetCurrentSheet, 0x40 by the layer methods, 0x80 by SysFlags, and 0x100, 0x2000 and 0x4000 by
 * the three flag properties. The Add methods create their lists on first use and return the
 * filter, so calls can be chained. Reset restores the state a new filter starts in.
 */
using System;
using System.Collections.Generic;
namespace Pelvira.DatabaseServices
{
    public partial class ObjectFilter
    {
        /// <summary>
        /// SetCurrentDocument and SetCurrentSheet each clear the other's bit (0x20 or 0x10), and
        /// adding any document clears 0x20.
        /// </summary>
        internal int m_Mask;
        protected Pelvira.Geometry.BoundBlock m_Bound;
        protected List<System.Guid> m_Types;
        protected List<McObjectId> m_Documents;
        protected List<String> m_Layers;
        protected bool m_bExcludeIgnoredLayers;
        protected bool m_bExcludeInvisibleLayers;
        protected UInt32 m_sysFlags;
        public static ObjectFilter Create()
        {
            return new ObjectFilter();
        }
        public static ObjectFilter Create(bool SearchInCurrentSheet)
        {
            return new ObjectFilter(SearchInCurrentSheet);
        }
        public List<McObjectId> GetObjects()
        {
            return McObjectManager.SelectObjects(this);
        }

        /// <summary>
        /// This() runs Reset first, so passing false leaves the mask at 0 with no scope bit at all,
        /// while true keeps 0x20.
        /// </summary>
        public ObjectFilter(bool SearchInCurrentSheet)
            : this()
        {
            if (!SearchInCurrentSheet)
            { 
                this.m_Mask &= ~0x20;
            }
        }
        public ObjectFilter() { this.Reset(); }
        public void Reset()
        {
            // Only 0x20 is set; system layers are excluded by default and hidden layers are not.
            this.m_Mask = 0x20;
            m_bExcludeInvisibleLayers = false;
            m_bExcludeIgnoredLayers = true;
            this.m_Bound = null;
            this.m_Types = null;
            this.m_Documents = null;
            this.m_Layers = null;
            m_sysFlags = 0;
        }
        public Pelvira.Geometry.BoundBlock Bound
        {
            get { return this.m_Bound; }
            // Setting Bound raises bit 2 even when the value is null, and only Reset clears that
            // bit again.
            set { this.m_Mask |= 2; this.m_Bound = value; }
        }
        public bool ExcludeHiddenLayers
        {
            get { return this.m_bExcludeInvisibleLayers; }
            set { this.m_bExcludeInvisibleLayers = value; }
        }
        public bool ExcludeSystemLayers
        {
            get { return m_bExcludeIgnoredLayers; }
            set { this.m_bExcludeIgnoredLayers = value; }
        }
        /// <summary>
        /// Each of these flag properties sets or clears a single mask bit and touches no other
        /// field.
        /// </summary>
        public bool IncludeInvisible
        {
            get { return (this.m_Mask & 256) > 0; }
            set
            {
                if (value)
                    this.m_Mask |= 256;
                else
                    this.m_Mask &= ~256;
            }
        }
        public bool IncludeChildren
        {
            get { return (this.m_Mask & 0x4000) > 0; }
            set
            {
                if (value)
                    this.m_Mask |= 0x4000;
                else
                    this.m_Mask &= ~0x4000;
            }
        }
        public bool AllObjects
        {
            get { return (this.m_Mask & 0x2000) > 0; }
            set
            {
                if (value)
                    this.m_Mask |= 0x2000;
                else
                    this.m_Mask &= ~0x2000;
            }
        }
        public ObjectFilter AddType(Type type)
        {
            if (this.m_Types == null)
            {
                this.m_Types = new List<Guid>();
            }
            // Bit 0x8 is raised before the lookup, so it stays set even when no id is found.
            this.m_Mask |= 0x8;
            // An McImplementationAttribute, searched on base classes too, takes priority and its
            // ClassID is added. Otherwise the id comes from gMapTypeToGuid, and a type missing
            // from that map yields Guid.Empty and adds nothing.
            object[] attributes = type.GetCustomAttributes(typeof(Pelvira.Runtime.McImplementationAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                Pelvira.Runtime.McImplementationAttribute mcAttr = attributes[0] as Pelvira.Runtime.McImplementationAttribute;
                Guid classId = mcAttr.ClassID;
                this.m_Types.Add(classId);
            }
            else
            {
                Guid iid = McObjectManager.GetInterfaceID(type);
                if (Guid.Empty != iid)
                {
                    this.m_Types.Add(iid);
                }
            }
            return this;
        }
        public ObjectFilter AddType<type>()
        {
            return AddType(typeof(type));
        }
        public ObjectFilter AddType(System.Guid typeId)
        {
            if (this.m_Types == null)
            {
                this.m_Types = new List<Guid>();
            }
            this.m_Mask |= 0x8;
            // Adds the id as given, including Guid.Empty or a duplicate.
            this.m_Types.Add(typeId);
            return this;
        }
        public ObjectFilter AddTypes(IEnumerable<System.Guid> typeIds)
        {
            if (this.m_Types == null)
            {
                this.m_Types = new List<Guid>();
            }
            this.m_Mask |= 0x8;
            // Raises bit 0x8 even when the sequence is empty.
            this.m_Types.AddRange(typeIds);
            return this;
        }
        public ObjectFilter AddDocId(McObjectId documentId)
        {
            if (this.m_Documents == null)
            {
                this.m_Documents = new List<McObjectId>();
            }
            // Duplicates are kept. The document scope replaces the sheet bit 0x20 but leaves 0x10
            // as it was.
            this.m_Documents.Add(documentId);
            this.m_Mask &= ~0x20;
            this.m_Mask |= 0x4;
            return this;
        }
        public ObjectFilter AddDocIds(IEnumerable<McObjectId> documents)
        {
            if (this.m_Documents == null)
            {
                this.m_Documents = new List<McObjectId>();
            }
            // Changes the mask even for an empty sequence, unlike AddDocs, which changes it only
            // through each document it adds.
            this.m_Documents.AddRange(documents);
            this.m_Mask &= ~0x20;
            this.m_Mask |= 0x4;
            return this;
        }
        public ObjectFilter AddLayer(String layer)
        {
            if (this.m_Layers == null)
            {
                this.m_Layers = new List<string>();
            }
            this.m_Layers.Add(layer);
            this.m_Mask |= 0x40;
            return this;
        }
        public ObjectFilter AddLayers(IEnumerable<String> layers)
        {
            if (this.m_Layers == null)
            {
                this.m_Layers = new List<string>();
            }
            this.m_Layers.AddRange(layers);
            this.m_Mask |= 0x40;
            return this;
        }

        public ObjectFilter AddDoc(McDocument document)
        {
            // A null document fails here when its ID is read.
            McObjectId id = document.ID;
            return this.AddDocId(id);
        }
        public ObjectFilter AddDocs(IEnumerable<McDocument> documents)
        {
            foreach (McDocument document in documents)
            {
                McObjectId id = document.ID;
                this.AddDocId(id);
            }
            return this;
        }
        public ObjectFilter SetCurrentDocument()
        {
            // Switches the scope by dropping the sheet bit and raising the document bit.
            this.m_Mask &= ~0x20;
            this.m_Mask |= 0x10;
            return this;
        }
        public ObjectFilter SetCurrentSheet()
        {
            //выключаем признак "объекты текущего документа"
            this.m_Mask &= ~0x10;
            this.m_Mask |= 0x20;
            return this;
        }
        public ObjectFilter SetBound(Pelvira.Geometry.BoundBlock val)
        {
            this.Bound = val;
            this.m_Mask |= 2;
            return this;
        }
        public UInt32 SysFlags
        {
            get { return m_sysFlags; }
            set 
            { 
                // Only a change of value touches the mask: a nonzero value raises 0x80 and zero
                // clears it. For example, setting 4 and then 0 leaves 0x80 clear.
                if(m_sysFlags!=value)
                {
                    m_sysFlags = value;
                    if(value!=0) this.m_Mask |= 0x80;
                    else this.m_Mask &= ~0x80;
                }
            }
        }
    }
}
