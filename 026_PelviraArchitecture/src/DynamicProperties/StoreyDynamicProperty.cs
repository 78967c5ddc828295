/*
 * Holds the storey long name of an entity as an editable property. When the entity sits under a
 * project node, ArchApp supplies the allowed names. Otherwise the choices are an empty entry
 * followed by the FloorNamesCollector names. Setting a value through the checked path validates it
 * against the allowed list and registers the change with ArchApp by entity guid before storing it.
 */
using Pelvira.Architecture.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace Pelvira.Architecture.DynamicProperties
{
    internal class StoreyDynamicProperty : StringDynamicProperty
    {
        public const string PropertyName = "Floor";

        #region Constructors

        /// <summary>
        /// Starts with an empty value and uses the Resources.Storey display name.
        /// </summary>
        public StoreyDynamicProperty(McEntity owner) : base(owner, PropertyName, Resources.Storey, null, "", string.Empty)
        {
        }

        #endregion

        #region Overrides of DynamicProperty

        /// <summary>
        /// Adds Writeable to whatever flags the base class reports.
        /// </summary>
        public override ExAttributesProperties ExtendedAtributes => base.ExtendedAtributes | ExAttributesProperties.Writeable;

        /// <summary>
        /// A true flag takes the validating path that registers the move with ArchApp. A false flag
        /// stores the name directly through the base class.
        /// </summary>
        public bool SetValue(string storeyLongName, bool bRegisterForMovingIntoSpecifiedStorey)
        {
            if (bRegisterForMovingIntoSpecifiedStorey)
                return SetValueBase(storeyLongName);

            return base.SetValueBase(storeyLongName);
        }

        /// <summary>
        /// The name is checked only when it is non-null, a project node exists and ARRoot.App is
        /// set. A name missing from that entity's storey list returns false and is not stored. In
        /// every other case the name is stored unchecked.
        /// </summary>
        protected override bool SetValueBase(string newStoreyLongName)
        {
            if (newStoreyLongName != null)
                using (McDbEntity entity = base.Owner.DbEntity)
                {
                    using (McPrjNode prjNode = GetPrjNode())
                    {
                        if (prjNode != null)
                        {
                            ArchApp archApp = ARRoot.App;
                            if (archApp != null)
                            {
                                List<string> lst = archApp.GetStoreyLongNamesOf(entity, prjNode);
                                if (!lst.Contains(newStoreyLongName))
                                    return false;
                                archApp.RegisterStoreyPropertyChanged(entity.ID.ToGuid(), newStoreyLongName);
                            }
                        }
                    }
                }
            return base.SetValueBase(newStoreyLongName);
        }

        /// <summary>
        /// Returns NonExclusive when a project node is found, and Exclusive otherwise.
        /// </summary>
        public override McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {
            McPrjNode prjNode = GetPrjNode();
            if (prjNode != null)
                return StandardValueTypeEnum.NonExclusive;

            return StandardValueTypeEnum.Exclusive;
        }

        public override ICollection GetStandardValues()
        {
            // Without a project node, the first entry is string.Empty and the collected floor
            // names follow it.
            McPrjNode prjNode = GetPrjNode();
            if (prjNode == null)
            {
                List<string> list = new List<string>();
                list.Add(string.Empty);
                list.AddRange(new FloorNamesCollector().GetFloorNames());

                return list;
            }
            return ARRoot.App.GetStoreyLongNamesOf(base.Owner.DbEntity, prjNode);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Walks from the entity's ProjectNode to its Parent insertion node and returns that node's
        /// ContextParent. Returns null when either link is missing.
        /// </summary>
        private McPrjNode GetPrjNode()
        {
            using (McDbEntity entity = base.Owner.DbEntity)
            {
                using (McObjNode prjNode = entity.ProjectNode)
                {
                    if (prjNode != null)
                    {
                        using (McInsertionNode parent = prjNode.Parent)
                        {
                            if (parent != null)
                                return parent.ContextParent;
                        }
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
