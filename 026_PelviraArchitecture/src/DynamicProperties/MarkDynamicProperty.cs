/*
 * Offers a text property whose value names a mark template stored in a database folder. The
 * constructor resolves that folder once, and every lookup then lists the folder's elements again.
 * Choosing a template name places a new mark on the owner through PlacingService.MarkObjects and
 * keeps its id. The MarkId setter erases the previously placed mark entity. Any name that cannot
 * be matched or placed falls back to Resources.NotSpecified with a null mark id.
 */
namespace Pelvira.Architecture.DynamicProperties
{
    using Pelvira;
    using Pelvira.Architecture;
    using Pelvira.Architecture.Properties;
    using Pelvira.DatabaseServices;
    using Pelvira.DataServices;
    using Pelvira.Geometry;
    using Pelvira.Objects;
    using Pelvira.Projects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Renlelia.PlacingService;

    internal sealed class MarkDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "Label";
        /// <summary>
        /// Stays null when the connection is not open or the path does not resolve to a valid
        /// folder. In that case no templates are ever offered.
        /// </summary>
        private int? _dbFolderId;
        /// <summary>
        /// Id of the mark entity placed for the owner; replace it only through MarkId so the old
        /// entity gets erased.
        /// </summary>
        private McObjectId _markId;

        public MarkDynamicProperty(McEntity owner, string itemsSourceDbDirectoryPath, string value, McObjectId markId) : base(owner, PropertyName, Resources.MarkProperty_DisplayName, "", "", value)
        {
            this._dbFolderId = null;
            this._markId = markId;
            Connection connection = new Connection();
            if (connection.IsOpen)
            {
                Folder root = connection.GetRoot(itemsSourceDbDirectoryPath, false);
                if (((root != null) && root.IsValid()))
                {
                    this._dbFolderId = new int?(root.ID);
                }
            }
        }

        /// <summary>
        /// Queries the database on every call, so results follow the folder's current contents.
        /// Returns an empty array when no folder id was resolved.
        /// </summary>
        private IEnumerable<Element> GetMarkTemplates()
        {
            if (this._dbFolderId.HasValue)
            {
                Connection connection = new Connection();
                ElementFilter filter = new ElementFilter();
                filter.FolderID = this._dbFolderId.Value;
                return connection.GetElements(filter);
            }
            return new Element[0];
        }

        /// <summary>
        /// If the stored mark id no longer resolves to an object, the value is reset to
        /// NoMarkTemplateName before it is returned.
        /// </summary>
        protected override string GetValueBase()
        {
            McObject markObject = this.MarkId.GetObject();
            if (markObject == null)
            {
                this.SetNoMarkValue();
            }
            return this._Value;
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                return ExAttributesProperties.Writeable;
            }
        }

        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {
            return McDynamicProperty.StandardValueTypeEnum.NonExclusive;
        }

        /// <summary>
        /// The NotSpecified entry is inserted at index 0, ahead of the template names, so it heads
        /// the list.
        /// </summary>
        public override ICollection GetStandardValues()
        {
            List<string> list = (from template in this.GetMarkTemplates() select template.Name).ToList<string>();
            list.Insert(0, Resources.NotSpecified);
            return list;
        }

        public static string NoMarkTemplateName
        {
            get
            {
                return Resources.NotSpecified;
            }
        }

        public McObjectId MarkId
        {
            get
            {
                return this._markId;
            }
            // When the id changes, the entity behind the old id is erased before the new id is
            // stored; assigning the same id does nothing.
            internal set
            {
                if (this._markId != value)
                {
                    McObject markObject = this._markId.GetObject();
                    if (markObject != null)
                    {
                        McDbEntity entity = markObject.Cast<McDbEntity>();
                        if (entity != null)
                        {
                            entity.Erase();
                        }
                    }
                    this._markId = value;
                }
            }
        }

        /// <summary>
        /// Takes the first template with a non-empty name and goes through SetValue, so a mark is
        /// placed. Does nothing if there is no such template.
        /// </summary>
        public void SetFirstValidValue()
        {
            Element element = (from template in this.GetMarkTemplates()
                               where !string.IsNullOrEmpty(template.Name)
                               select template).FirstOrDefault<Element>();
            if (element != null)
            {
                this.SetValue(element.Name);
            }
        }

        public void SetNoMarkValue()
        {
            this._Value = NoMarkTemplateName;
        }

        /// <summary>
        /// Matches the template by exact, case-sensitive name. If the input is null, has no match,
        /// or placement fails, the value becomes NotSpecified and MarkId becomes Null, which erases
        /// any existing mark. The method returns true in every case.
        /// </summary>
        protected override bool SetValueBase(string stringValue)
        {
            McObjectId id;
            Element element;
            if (stringValue != null)
            {
                element = (from template in this.GetMarkTemplates()
                           where string.Equals(template.Name, stringValue)
                           select template).FirstOrDefault<Element>();
                if ((element != null) && this.TryPlaceMarkWith(element, out id))
                {
                    this._Value = element.Name;
                    // Assigned only after placement succeeds, so the setter erases the old mark
                    // and keeps the new one.
                    this.MarkId = id;
                    return true;
                }
            }
            this._Value = Resources.NotSpecified;
            this.MarkId = McObjectId.Null;
            return true;
        }

        /// <summary>
        /// Sends a one-entry map to MarkObjects: the owner ID maps to a single pair of
        /// (template.ID, Null). Only the first id of the first result entry is used. The method
        /// returns false when either level of the result is empty or that id is null.
        /// </summary>
        private bool TryPlaceMarkWith(Element template, out McObjectId newMarkId)
        {
            IDictionary<McObjectId, IDictionary<long, McObjectId>> dictionary = PlacingService.MarkObjects(new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>
            {
                { base.Owner.ID, new List<KeyValuePair<long, McObjectId>>(1) { new KeyValuePair<long, McObjectId>(template.ID, McObjectId.Null) } }
            });
            if (dictionary.Any())
            {
                IDictionary<long, McObjectId> dictionary2 = dictionary.First().Value;
                if (!dictionary2.Any())
                {
                    newMarkId = McObjectId.Null;
                    return false;
                }
                newMarkId = dictionary2.First().Value;
                return !newMarkId.IsNull;
            }
            newMarkId = McObjectId.Null;
            return false;
        }
    }
}
