namespace Pelvira.AplicationServices
{
  /// <summary>
  /// The common images (McContext.CommonImageList) under the names of the command buttons of the
  /// architecture's forms: the numbers of the McContext.Images they show.
  /// </summary>
  public enum CommonCommandImages
  {
    Insert = McContext.Images.IMG_INSERT_ITEM,
    Delete = McContext.Images.IMG_DELETE,
    MoveUp = McContext.Images.IMG_MOVE_UP,
    MoveDown = McContext.Images.IMG_MOVE_DOWN,
    Wall = McContext.Images.IMG_WALL,
    Save = McContext.Images.IMG_SAVE,
    GetParam = McContext.Images.IMG_SELECT_ENTS,
  }
}
