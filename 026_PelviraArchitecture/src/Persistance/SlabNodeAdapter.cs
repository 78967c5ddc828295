namespace Pelvira.Architecture.Persistance
{
    using Pelvira.Architecture.Tools;
    using Pelvira.DatabaseServices;
    using Pelvira.Symbols;
    using System.Linq;    

    /// <summary>
    /// Приспособленец конструктива перекрытия
    /// </summary>
    internal class SlabNodeAdapter : SlabBaseNodeAdapter
    {
        public SlabNodeAdapter(SlabNode slab)
            : base(slab)
        {
        }

        /// <summary>
        /// Setting value to the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to set property to.</param>
        /// <param name="propertyName">The name of the property to set, identifies the property.</param>
        /// <param name="nodeValue">New value of the property.</param>
        /// <returns>True if value been set succesfully.</returns>
        protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
        {
            var o = entity as McSlab;

            if (o != null)
            {
                switch (propertyName)
                {
                    case "SlabType":
                        {
                            SlabType type;
                            if (TryCastValue(nodeValue, out type))
                            {
                                // A value that cannot be cast is ignored, but the case still
                                // returns true.
                                o.Type = type;
                            }
                        }

                        break;

                    default:
                        return base.SetObjectProperty(entity, propertyName, nodeValue);
                }

                return true;
            }

            return base.SetObjectProperty(entity, propertyName, nodeValue);
        }

        /// <summary>
        /// Getting value of the object property identified by the <see cref="propertyName"/>.
        /// </summary>
        /// <param name="entity">The object to get property from.</param>
        /// <param name="propertyName">The name of the property to get, identifies the property.</param>
        /// <param name="objectValue">Retrieved property value.</param>
        /// <returns>True if value retrieved succesfully.</returns>
        protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
        {
            var o = entity as McSlab;

            if (o != null)
            {
                switch (propertyName)
                {
                    // Other names fall through to the slab-base getter.
                    case "SlabType": objectValue = o.Type; return true;
                }
            }

            return base.GetObjectProperty(entity, propertyName, out objectValue);
        }
    }
}
