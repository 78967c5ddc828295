using System;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary> 
    /// <para> Provides a base for a dynamic property that <see cref="Owner">owner</see> type is already known.</para>
    /// <para> Each dynamic property is a getter/setter pair and doesn't store a value by itself.</para>
    /// </summary>
    /// <typeparam name="TOwnerType">
    /// <para> Dynamic property owner.</para>
    /// <para> Type parameter must be a <see cref="McEntity">DWG entity</see>.</para>
    /// </typeparam>
    internal abstract class TypedDynamicProperty<TOwnerType> : McDynamicProperty
        where TOwnerType : McEntity
    {
        private readonly string _name;
        private readonly string _displayName;
        private readonly string _description;
        private readonly string _category;

        /// <summary>Constructor.</summary>
        /// <param name="owner">Dynamic property owner.</param>
        /// <param name="name">Dynamic proeprty name.</param>
        /// <param name="displayName">Dynamic property display name.</param>
        /// <param name="description">Dynamic property description.</param>
        /// <param name="category">Category of the dynamic property.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is <c>null</c>.</exception>
        protected TypedDynamicProperty(TOwnerType owner, string name, string displayName, string description, string category)
        {
            // Only the owner is checked; name, display name, description and category may be null
            // and are returned as given.
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            _name = name;
            _displayName = displayName;
            _description = description;
            _category = category;
            // Owner is set once here and never changes, so the property stays bound to this one
            // entity.
            Owner = owner;
        }

        /// <summary>
        /// Gets a dynamic property owner.
        /// </summary>
        public TOwnerType Owner { get; private set; }

        /// <summary> Gets the name of the dynamic property.</summary>
        /// <value>The name of the dynamic property.</value>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary> Gets the description of the dynamic property.</summary>
        /// <value>The description of the dynamic property.</value>
        public override string Description
        {
            get { return _description; }
        }

        /// <summary> Gets the category of the dynamic property.</summary>
        /// <value>The category of the dynamic property.</value>
        public override string Category
        {
            get { return _category; }
        }

        /// <summary> Gets the display name of the dynamic property.</summary>
        /// <value>The display name of a dynamic property.</value>
        public override string DisplayName
        {
            get { return _displayName; }
        }
    }
}
