namespace Pelvira.AplicationServices
{
  /// <summary>
  /// The common images (McContext.CommonImageList) under the names of the tool and tree images of
  /// the property forms: the numbers of the McContext.Images they show.
  /// </summary>
  public enum CommonImages
  {
    IDX_COMMON_IMAGEHELP = McContext.Images.IMG_HELP,
    IDX_COMMON_IMAGEBACK = McContext.Images.IMG_DIRECTION_LEFT,
    IDX_COMMON_IMAGEFORWARD = McContext.Images.IMG_DIRECTION_RIGHT,
    IDX_COMMON_COMBIN = McContext.Images.IMG_FD_GROUPBOX,
    IDX_COMMON_CUSTOMUNITSETTINGS = McContext.Images.IMG_TABLE,
    IDX_COMMON_MTEXT = McContext.Images.IMG_FD_EDIT,
    IDX_COMMON_LVLEDT = McContext.Images.IMG_FD_CHECKBOX,
    IDX_COMMON_COMBOXITEM = McContext.Images.IMG_FD_LISTBOX,
    IDX_COMMON_COMBOXITEM_DISABLED = McContext.Images.IMG_FD_PUSHBUTTON,
    IDX_COMMON_RECTANGLESLANT = McContext.Images.IMG_SQUARE,
    IDX_COMMON_DELRESERV = McContext.Images.IMG_DELETE,
  }

  /// <summary>The common images under the names of the list tools: the numbers of the McContext.Images they show.</summary>
  public enum CommonImageListIndex
  {
    IL_COMMON_FILTER = McContext.Images.IMG_FILTER,
    IL_COMMON_MULTI_SEL = McContext.Images.IMG_SELECT_ENTS,
    IL_COMMON_REMOVE = McContext.Images.IMG_REMOVE_ITEM,
  }
}
