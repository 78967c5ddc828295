/*
 * Wraps an IFC object definition: it exposes the name, description and GlobalId through the
 * model's change tracking, and detaches the entity from its relations before deletion. Name and
 * Description go through the PropertyCollection entries "Name" and "Comment", each with a callback
 * that writes to the native entity. DeleteCore removes the object from relations it takes part in,
 * deletes the decomposition relations where it is the parent, and then hands on to BaseRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xbim.Common;
using Xbim.Ifc4;
using LorreVan.Tools;

namespace LorreVan
{
    public abstract class BaseObjectDefinition : BaseRoot
    {
        internal BaseObjectDefinition(Model model, Xbim.Ifc4.Interfaces.IIfcObjectDefinition ifc) : base(model, ifc) { }
        /// <summary>
        /// The creating constructor gives the new entity a fresh GlobalId right after the base
        /// constructor has made it; wrapping an existing entity keeps its id.
        /// </summary>
        internal BaseObjectDefinition(Model model) : base(model, true) 
        {
            this.InitGuid();
        }

        public Xbim.Ifc4.Interfaces.IIfcObjectDefinition IfcObject { get { return Native; } }
        internal new Xbim.Ifc4.Interfaces.IIfcObjectDefinition Native { get { return _NativeIfcObject as Xbim.Ifc4.Interfaces.IIfcObjectDefinition; } }
        public Project Project { get { return Model.Project; } }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return Properties["Name"].GetValue<string>(Native.Name);
            }
            set
            {
                Properties["Name"].SetValue(value, x =>
                    {
                        // Null and empty count as equal, so moving between them writes nothing.
                        // For example, a native null name set to "" returns without touching the
                        // entity.
                        if (string.IsNullOrEmpty(Native.Name) && string.IsNullOrEmpty(value)) return;
                        Native.Name = x;
                    });
            }
        }

        public virtual string Description
        {
            get
            {
                // The description is kept under the key "Comment", not "Description".
                return Properties["Comment"].GetValue<string>(Native.Description);
            }
            set
            {
                Properties["Comment"].SetValue(value, x =>
                {
                    if (string.IsNullOrEmpty(Native.Description) && string.IsNullOrEmpty(value)) return;
                    Native.Description = x;
                });
            }
        }
        /// <summary>
        /// This will set the guid of the furnishing element IFC instance. 
        /// Use only when you want to sync the ifc file with some other database
        /// </summary>
        public Guid Guid
        {
            get
            {
                // The IFC global id is cast to a Guid here.
                return (Guid)Native.GlobalId;
            }
            set
            {
                // An equal value returns before any change is opened, so setting the same Guid
                // records nothing.
                if (Guid == value) return;

                StartObjectChange("Guid");
                try
                {
                    Native.GlobalId = value;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        private void InitGuid()
        {
            this.Native.GlobalId = Guid.NewGuid();
        }

        /// <summary>
        /// This method handles all cleaning work that should be done before the object is removed from the parent collection.
        /// Also from this method should be called cleanup methods of related object.
        /// </summary>
        protected override void DeleteCore()
        {
            // disconnecting from the model
            List<IRelated<Xbim.Ifc4.Interfaces.IIfcObjectDefinition>> lstRelated = new();
            // The list is built before any removal, so the loop below does not enumerate inverse
            // collections that the removals may change.
            foreach (var r in Native.HasAssignments) lstRelated.Add(new RelAssignsAdapter(r));
            foreach (var r in Native.HasContext) lstRelated.Add(new RelDeclaresAdapter(r));
            foreach (var r in Native.HasAssociations) lstRelated.Add(new RelAssociatesAdapter(r));
            foreach (var r in Native.Decomposes) lstRelated.Add(new RelDecomposesAdapter(r));
            foreach (var r in Native.Nests) lstRelated.Add(new RelDecomposesAdapter(r));
            foreach (var r in Model.RelationHelper.IsDefinedByProperties(this.Native)) lstRelated.Add(new RelDefinesByPropertiesAdapter(r));

            foreach (var item in lstRelated)
                Model.RelationHelper.RemoveFromRel(item, this.Native);
           
            // Relations where this object is the parent, nesting or decomposing others, are
            // deleted whole. For a BaseObject, its DeleteCore has already deleted the children
            // before reaching this point.
            List<Xbim.Ifc4.Interfaces.IIfcRelationship> decomposition_rels = new List<Xbim.Ifc4.Interfaces.IIfcRelationship>();
            decomposition_rels.AddRange(Native.IsNestedBy);
            decomposition_rels.AddRange(Native.IsDecomposedBy);
            foreach (var rel in decomposition_rels) 
                Model.RelationHelper.Delete(rel);

            // BaseRoot.DeleteCore then removes the wrapper from the model.
            base.DeleteCore();
        }
    }
}
