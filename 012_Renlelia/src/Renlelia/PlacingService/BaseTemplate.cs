/*
 * A template handle made by Placer.LoadTemplate that keeps its owning Placer and a base id. Each
 * PlaceOn overload returns the same instance so that calls can be chained, and PlaceOnEach runs
 * PlaceOn for every id in array order.
 */
using Pelvira;
using Pelvira.Symbols;
using Pelvira.DataServices;
using Renlelia.PlacingService.Wrappers;

namespace Renlelia.PlacingService
{
    public sealed class BaseTemplate : PlaceDescriptionItem
    {
        public Placer Owner { get; private set; }
        public ulong BaseID { get; private set; }

        /// <summary>
        /// The constructor is internal, so code outside this assembly gets instances only through
        /// Placer.LoadTemplate.
        /// </summary>
        internal BaseTemplate(Placer owner, ulong baseId)
        {
            Owner = owner;
            BaseID = baseId;
        }

        public BaseTemplate PlaceOn(McObjectId objectId)
        {
            return this.PlaceOn(objectId.GetObject());
        }

        public BaseTemplate PlaceOn(McObject mcObject)
        {
            Connection con = new Connection();
            // The unsigned id is cast to long, so an id above long.MaxValue wraps to a negative
            // value.
            Element el = con.GetElement((long)BaseID);
            ObjectContainerManager.GetObject(el);

            return this;
        }

        /// <summary>
        /// An empty array places nothing and still returns this; a null array throws on the Length
        /// access.
        /// </summary>
        public BaseTemplate PlaceOnEach(McObjectId[] objects)
        {
            for (int i = 0; i < objects.Length; ++i)
            {
                this.PlaceOn(objects[i]);
            }
            return this;
        }
    }
}
