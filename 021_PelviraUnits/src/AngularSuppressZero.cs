namespace Pelvira.Units
{
    /// <summary>
    /// SuppLeadAndTrail (3) is SuppLead (1) plus SuppTrail (2) combined.
    /// </summary>
    public enum AngularSuppressZero
    {
        Default = -1,
        DisplayAll = 0,   //=DisplayLeadingZeroes 
        SuppLead = 1,     //=Remove Leading Zeroes   
        SuppTrail = 2,    //=Remove Trailing Zeroes  
        SuppLeadAndTrail = 3   // Remove Leading and Trailing Zeroes  
    }

}
