/*
 * Plain data classes for a material record: names and standards as strings, physical properties as
 * doubles, and a nested identifier made of two object ids and two integer ids. Nothing here
 * validates or fills the values; callers set the public fields directly.
 */
namespace Pelvira
{
  public class McsDB_MaterialID
  {
    public McObjectId                guidStuff;
    public McObjectId                guidSortament;
    public int                       idCondition;
    public int                       idDimension;
  }

  public class McsDB_MaterialRecord
  {
    /// <summary>
    /// Allocates xId so a new record starts with a non-null identifier. Strings stay null and
    /// doubles zero, and both enum fields default to 0, which is kStuffOther and kSortOther.
    /// </summary>
    public McsDB_MaterialRecord()
    {
      xId = new McsDB_MaterialID();
    }

    public string                    msStuffName;
    public string                    msStuffStandard;
    public string                    msStuffAlias;
    public string                    msSortName;
    public string                    msSortStandard;

    public double                    rDensity;
    public double                    rE;
    public double                    rG;
    public double                    rMelting;
    public double                    rAlpha;
    public double                    rResistance;
    public double                    rSigmaB;
    public double                    rSigmaT;
    public double                    rNecking;
    public double                    rExtending;

    public string                    msCondition;
    public string                    msHardness;
    public string                    msDimension;
    /// <summary>
    /// Holds ids, while msCondition and msDimension hold text. The class keeps no link between a
    /// text field and its matching id.
    /// </summary>
    public McsDB_MaterialID          xId;
    public string                    msSelectivity;
    public string                    msWelding;
    public string                    msPunching;
    public McsDB_MaterialTypeEnum    MaterialType;
    public McsDB_SortamentTypeEnum   SortamentType;
  }
}
