/*
 * Wraps a MultiCAD document as an IContainer in three variants: one fixed to a document id, one
 * following the active document and one following the working document. The shared base removes
 * McObject items from their document and looks up IFC entities by Guid. Each variant adds an item
 * by casting it to McEntity and placing its DbEntity in its own target document. None of the three
 * enumerates contents, since Objects is empty in each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira.Architecture.Ifc;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DatabaseServices.TF;
using Multicad.DynamicBlocks;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Простая обертка для объектов МультиКАД без дочерних объектов
    /// </summary>
    internal abstract class McDocumentBase : IContainer
    {
        public abstract void Add(object item);
        /// <summary>
        /// Items that aren't McObject are ignored without error.
        /// </summary>
        public void Remove(object item)
        {
            McObject obj = item as McObject;
            if (obj != null)
            {
                McObjectManager.RemoveFromDocument(obj);
            }
        }

#region IPtObjectBase Members

        public abstract Guid Id { get; }
        public abstract IEnumerable<object> Objects { get; }

        /// <summary>
        /// The Guid is wrapped as an McObjectId and the object is requested as McIfcEntity. The
        /// container's own document isn't used for this lookup.
        /// </summary>
        public Ifc.IMcIfcEntity GetMcIfcEntity(Guid id)
        {
            McObjectId objId = new McObjectId(id);
            return objId.GetObjectOfType<McIfcEntity>();
        }

#endregion
    }

    /// <summary>
    /// Документ МультиКАД по id
    /// </summary>
    internal class Document : McDocumentBase
    {
        private readonly Guid _id;
        public Document(Guid id)
        {
            _id = id;
        }

        /// <summary>
        /// A null McDocument gives Guid.Empty as the id.
        /// </summary>
        public Document(McDocument doc)
        {
            if (doc != null)
            {
                _id = doc.ID.ToGuid();
            }
            else
            {
                _id = Guid.Empty;
            }
        }
        /// <summary>
        /// The document is looked up by id on every call, so if the id doesn't resolve, nothing is
        /// added. An item that isn't an McEntity throws InvalidCastException.
        /// </summary>
        public override void Add(object item)
        {
            McDocument document = McDocument.GetDocument(new McObjectId(_id));
            if (document != null)
            {
                McObjectManager.Add2Document(((McEntity)item).DbEntity, document);
            }
        }

#region IPtObjectBase Members

        public override Guid Id
        {
            get { return _id; }
        }

        public override IEnumerable<object> Objects
        {
            get { return Enumerable.Empty<object>(); }
        }

#endregion
    }

    /// <summary>
    /// Текущий документ МультиКАД
    /// </summary>
    internal class CurrentDocument : McDocumentBase
    {
        public override void Add(object item)
        {
            McObjectManager.Add2Document(((McEntity)item).DbEntity, McDocument.ActiveDocument);
        }

#region IPtObjectBase Members

        /// <summary>
        /// Read on every access, so the id follows whichever document is active at that moment, or
        /// is Guid.Empty when none is.
        /// </summary>
        public override Guid Id
        {
            get
            {
                McDocument doc = McDocument.ActiveDocument;
                return doc != null ? doc.ID.ToGuid() : Guid.Empty;
            }
        }

        public override IEnumerable<object> Objects
        {
            get { return Enumerable.Empty<object>(); }
        }

#endregion
    }

    /// <summary>
    /// Документ в котором происходит обработка ИФЦ
    /// </summary>
    internal class WorkingDocument : McDocumentBase
    {
        public override void Add(object item)
        {
            McObjectManager.Add2Document(((McEntity)item).DbEntity, McDocument.WorkingDocument);
        }

#region IPtObjectBase Members

        /// <summary>
        /// Works like CurrentDocument.Id but reads McDocument.WorkingDocument, the same document
        /// that Add targets.
        /// </summary>
        public override Guid Id
        {
            get
            {
                McDocument doc = McDocument.WorkingDocument;
                return doc != null ? doc.ID.ToGuid() : Guid.Empty;
            }
        }

        public override IEnumerable<object> Objects
        {
            get { return Enumerable.Empty<object>(); }
        }

#endregion
    }
}
