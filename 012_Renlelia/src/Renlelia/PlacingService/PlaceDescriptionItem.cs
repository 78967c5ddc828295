/*
 * Abstract base for placement descriptions; only derived types can construct it.
 */
namespace Renlelia.PlacingService
{
    public abstract class PlaceDescriptionItem
    {
        protected PlaceDescriptionItem()
        { }
    }
}
