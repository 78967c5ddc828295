/*
 * Adapts platform documents to IContainer in three ways. Document fixes one document's id when
 * constructed; CurrentDocument follows the active document and WorkingDocument follows the working
 * document, both re-read on each access. Removal and typed lookup are shared in the base class and
 * go by object id. Adding casts the item to McEntity and adds its database entity to the target
 * document.
 */
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
    internal abstract class McDocumentBase : IContainer
    {
        public abstract Guid Id { get; }

        public abstract void Add(object item);

        public void Remove(object item)
        {
            // Items that are not McObject are ignored without error.
            if (item is McObject mcObject)
                McObjectManager.RemoveFromDocument(mcObject.ID);
        }

        public virtual IEnumerable<object> Objects => throw new NotImplementedException();

        /// <summary>
        /// The object of the id if it is of the type; null otherwise.
        /// </summary>
        public virtual TMcObject GetMcEntity<TMcObject>(Guid id) where TMcObject: McObject
        {
            var mcId = new McObjectId(id);
            return mcId.GetObjectOfType<TMcObject>();
        }
    }


    internal class Document : McDocumentBase
    {
        private readonly Guid _id;

        public Document(McDocument doc)
        {
            if (doc != null)
                _id = doc.ID.ToGuid();
            else
                _id = Guid.Empty;
        }

        public override Guid Id => _id;

        public override void Add(object item)
        {
            // The document is looked up by id on each call; when the lookup returns null, the item
            // is not added.
            var document = McDocument.GetDocument(new McObjectId(_id));
            if (document != null)
            {
                // The cast throws InvalidCastException for items that are not McEntity.
                McObjectManager.Add2Document(((McEntity)item).DbEntity, document);
            }
        }
    }

    internal class CurrentDocument : McDocumentBase
    {
        public override Guid Id
        {
            get
            {
                // Read on each access, so the id follows whichever document is active at that
                // moment.
                var document = McDocument.ActiveDocument;

                if (document != null)
                    return document.ID.ToGuid();

                return Guid.Empty;
            }
        }

        public override void Add(object item)
        {
            McObjectManager.Add2Document(((McEntity)item).DbEntity, McDocument.ActiveDocument);
        }
    }

    internal class WorkingDocument : McDocumentBase
    {
        public override Guid Id
        {
            get
            {
                var document = McDocument.WorkingDocument;

                if (document != null)
                    return document.ID.ToGuid();

                return Guid.Empty;
            }
        }

        public override void Add(object item)
        {
            // Uses the document that is working at the time of the call, not the one that was
            // working when this object was created.
            McObjectManager.Add2Document(((McEntity)item).DbEntity, McDocument.WorkingDocument);
        }
    }
}
