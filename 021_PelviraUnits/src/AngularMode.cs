/*
 * Angular unit modes; the DocumentDefaults base returns Default, valued -1.
 */
namespace Pelvira.Units
{
    public enum AngularMode
    {
        Default = -1,
        DecimalDegrees = 0,
        DegMinSec = 1,
        Gradians = 2,
        Radians = 3,
        Surveyors = 4
    }
}
