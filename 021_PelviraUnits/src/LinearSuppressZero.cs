/*
 * NoSuppress and SuppFeetSuppInch are both 0 and compare equal, and SuppLeadAndTrail (12) equals
 * SuppLead | SuppTrail.
 */
namespace Pelvira.Units
{
    public enum LinearSuppressZero
    {
        Default = -1,
        SuppFeetSuppInch = 0,  //0
        InclFeetInclInch = 1,  //1
        InclFeetSuppInch = 2,  //2
        SuppFeetInclInch = 3,  //3
        NoSuppress = 0,     //0
        SuppLead = 4,      //4
        SuppTrail = 8,     //8
        SuppLeadAndTrail = 12    //12
    }
}
