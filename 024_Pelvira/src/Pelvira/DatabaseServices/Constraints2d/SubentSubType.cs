/*
 * Packs a subtype (the bits under SubTypeMask) and an index (the bits under IdxMask) into one int.
 */
namespace Pelvira.DatabaseServices.Constraints2d
{
	public enum SubentSubType
	{
		Unknown = 0,
		Center = 0x06000000,
		Curve = 0x01000000,
		End = 0x05000000,
		Mid = 0x04000000,
		Point = 0x02000000,
		Start = 0x03000000,
		SubTypeMask = 0x0F000000,
		IdxMask = 0x00FFFFFF
	}
}
