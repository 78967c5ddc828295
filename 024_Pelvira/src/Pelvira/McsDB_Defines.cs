/*
 * Enumerations used by material records to classify the material and its sortament. Values are
 * stored as plain integers.
 */
namespace Pelvira
{
  public enum McsDB_SortamentTypeEnum
  {
    kSortOther   = 0,
    kSortGroup   = 1
  }

  public enum McsDB_MaterialTypeEnum
  {
    /// <summary>
    /// From kFerrousMetall on, each value is a distinct bit, but the enum has no Flags attribute.
    /// </summary>
    kStuffOther       =  0,
    kStuffGroup       =  1,
    kFerrousMetall    =  2,
    kNonFerrousMetall =  4,
    kPlastic          =  8,
    kCoat             = 16,
    kLubricant        = 32
  }
}
