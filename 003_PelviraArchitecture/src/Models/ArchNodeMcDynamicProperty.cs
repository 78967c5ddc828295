/*
 * Abstract base for architecture dynamic properties that serves Name, DisplayName and PropertyType
 * from private read-only fields.
 */
using Pelvira.Architecture.ClassicModels;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.ModelsObjectsConfiguration.Converters;
using Pelvira.Architecture.ModelsObjectsConfiguration.PropertiesBrowserClassicMode.Typed;
using Pelvira.DynamicProperties;
using System;

namespace Pelvira.Architecture.Models
{
  
    internal abstract class ArchNodeMcDynamicProperty : McDynamicProperty
    {
        public override string Name
        {
            get { return _name; }
        }

   
        public override string DisplayName
        {
            get { return _displayName; }
        }



        public override Type PropertyType
        {
            get { return _propertyType; }
        }


        /// <summary>
        /// Protected, so only derived classes can create instances. It takes no arguments.
        /// </summary>
        protected ArchNodeMcDynamicProperty() { }

        private readonly string _name;
        private readonly string _displayName;
        private readonly Type _propertyType;
    }
}
