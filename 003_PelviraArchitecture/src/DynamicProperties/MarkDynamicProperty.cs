/*
 * Keeps a label choice on an entity together with the id of the placed label object it refers to.
 * The choices are the database elements in one folder, which the constructor resolves once to a
 * folder id, and the offered list puts a not-specified entry first. Choosing a name asks
 * PlacingService to place a label from the matching element for the owner. Whenever the id
 * changes, the MarkId setter erases the previous label object. If the label object no longer
 * resolves, reading the value falls back to the not-specified text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renlelia.PlacingService;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Architecture.DynamicProperties
{
    internal sealed class MarkDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "Label";
        /// <summary>
        /// Stays null when the connection is closed or the folder is missing or invalid;
        /// GetMarkTemplates then yields nothing, so only the not-specified entry is offered.
        /// </summary>
        int? _dbFolderId;
        McObjectId _markId;

        public MarkDynamicProperty(McEntity owner, string itemsSourceDbDirectoryPath, string value, McObjectId markId)
            : base(owner, PropertyName, Pelvira.Architecture.Properties.Resources.MarkProperty_DisplayName, string.Empty, string.Empty, value)
        {
            _dbFolderId = null;
            _markId = markId;

            Connection connection = new Connection();

            if (connection.IsOpen)
            {
                Folder dbFolder = connection.GetRoot(itemsSourceDbDirectoryPath, false);

                if (dbFolder != null && dbFolder.IsValid())
                {
                    _dbFolderId = dbFolder.ID;
                }
            }
        }

        public static string NoMarkTemplateName
        {
            get { return Pelvira.Architecture.Properties.Resources.NotSpecified; }
        }

        public McObjectId MarkId
        {
            get
            {
                return _markId;
            }
            internal set
            {
                // An equal id skips the erase, so assigning the current label again keeps its
                // object.
                if (_markId != value)
                {
                    //Erasing the current label object:
                    McObject mobj = _markId.GetObject();
                    if (mobj != null)
                    {
                        // The old object is erased only when the id resolves and the cast gives a
                        // non-null entity; the id is replaced in either case.
                        McDbEntity mdbent = mobj.Cast<McDbEntity>();
                        if (mdbent != null)
                            mdbent.Erase();
                    }
                    _markId = value;
                }
            }
        }

        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                return ExAttributesProperties.CompositionField;
            }
        }

        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {
            return McDynamicProperty.StandardValueTypeEnum.valueStandartSmall;
        }

        public override ICollection GetStandardValues()
        {
            List<string> markNames = GetMarkTemplates().Select(t => t.Name).ToList();
            markNames.Insert(0, Pelvira.Architecture.Properties.Resources.NotSpecified);

            return markNames;
         
        }

        public override object GetValue()
        {
            // When MarkId no longer resolves to an object, the stored text is reset to the
            // not-specified name before it is returned.
            if (MarkId.GetObject() == null)
            {
                SetNoMarkValue();
            }

            return _Value;
        }

        public override bool SetValue(object val)
        {
            string stringValue = val as string;

            // Unchanged text returns false before TryModify, so choosing the current label again
            // neither starts a modification nor places a new label.
            if (stringValue == null || stringValue == _Value)
            {
                return false;
            }

            if (!Owner.TryModify())
            {
                return false;
            }

            // Template names are matched by exact ordinal string equality.
            Element markTemplate = GetMarkTemplates().FirstOrDefault(t => string.Equals(t.Name, stringValue));
            McObjectId newMarkId;

            if ((markTemplate != null) && TryPlaceMarkWith(markTemplate, out newMarkId))
            {
                _Value = markTemplate.Name;
                MarkId = newMarkId;
            }
            else
            {
                _Value = Pelvira.Architecture.Properties.Resources.NotSpecified;
                MarkId = McObjectId.Null;
            }

            return true;
        }

        public void SetFirstValidValue()
        {
            // Picks the first element with a non-empty name, in the order the connection returns
            // them; with no such element nothing changes.
            Element template = GetMarkTemplates()
                .FirstOrDefault(t => !string.IsNullOrEmpty(t.Name));

            if (template != null)
            {
                SetValue(template.Name);
            }
        }

        public void SetNoMarkValue()
        {
            _Value = NoMarkTemplateName;
        }

        bool TryPlaceMarkWith(Element template, out McObjectId newMarkId)
        {
            // The request maps the owner id to a single pair of template id and McObjectId.Null;
            // the reply is read as the first owner entry, then the first value of its inner map.
            var result = PlacingService.MarkObjects(new Dictionary<McObjectId, IEnumerable<KeyValuePair<long, McObjectId>>>
            {
                { Owner.ID, new List<KeyValuePair<long, McObjectId>> { new KeyValuePair<long, McObjectId>(template.ID, McObjectId.Null) } }
            });

            if (result.Any())
            {
                IDictionary<long, McObjectId> markTo_NewMarkId = result.First().Value;

                if (markTo_NewMarkId.Any())
                {
                    newMarkId = markTo_NewMarkId.First().Value;

                    // Success needs a non-null id; an empty reply or an empty inner map sets
                    // newMarkId to Null and returns false.
                    return !newMarkId.IsNull;
                }
            }

            newMarkId = McObjectId.Null;
            return false;
        }

        IEnumerable<Element> GetMarkTemplates()
        {
            if (_dbFolderId != null)
            {
                // A new Connection is made on each call, so the templates are read again every
                // time the list or a choice is needed.
                Connection connection = new Connection();
                ElementFilter filter = new ElementFilter();
                filter.FolderID = _dbFolderId.Value;

                return connection.GetElements(filter);
            }
            else
            {
                return Enumerable.Empty<Element>();
            }
        }
    }
}
