namespace Renlelia.PlacingService
{
    /// <summary>
    /// The role of a placed object: a host that markers are placed on, or a marker. An object with
    /// no role (or one whose role is unknown) passes any role filter of the joint rules.
    /// </summary>
    public enum EntityRole
    {
        NoRole = 0,
        Unknown = NoRole,
        Host,
        Marker
    }
}
